/*
 * Database item for one slide, with a title, a description and image URLs.
 */
using System;
using UnityEngine;
namespace Calrorio.DataConnection.Model
{
	[Serializable]
	public class TutorialSlide : DatabaseItem
	{
		public string title;
		public string description;
		public ImageUrl imageUrls;
	}
}
