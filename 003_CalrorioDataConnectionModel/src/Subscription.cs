/*
 * Database item linking one subscription package to its expiration time.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Calrorio.DataConnection.Model
{
	[Serializable]
	public class Subscription : DatabaseItem
	{
		public SubscriptionPackage subscriptionPackage;
		public DateTime expirationTime;
	}
}
