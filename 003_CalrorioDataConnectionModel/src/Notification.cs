/*
 * Per-user notification record. mDefault returns a new sample on each access, with type null and
 * createdAt left at DateTime's default, DateTime.MinValue.
 */
using System;
using UnityEngine;

namespace Calrorio.DataConnection.Model
{
	public class Notification : UserSpecificData
	{

		public string from;

		public string message;

		public string link;

		public string type;

		public bool read;

		public DateTime createdAt;

		public static Notification mDefault
		{
			get
			{
				var n = new Notification
				{
					id = "01",
					userId = "01",
					from = "Example From",
					link = "",
					message = "example message",
					read = false

				};
				return n;
			}
		}
	}
}
