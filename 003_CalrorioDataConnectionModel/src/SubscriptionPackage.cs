/*
 * Package record with per-store ids, text fields and image URLs; userCount and duration are held
 * as strings, not numbers.
 */
using Newtonsoft.Json;
using System;

namespace Calrorio.DataConnection.Model
{
	[Serializable]
	public class SubscriptionPackage : DatabaseItem
	{
		public string appStoreId;
		public string googlePlayId;
		public string userCount;

		public string duration;
		public string description;
		public ImageUrl imageUrls;

		public string title;
	}
}
