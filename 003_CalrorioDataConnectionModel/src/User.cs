/*
 * Base user record whose copy and merge build new users; subclasses override both to keep their
 * extra fields.
 */
using System;
using UnityEngine;

namespace Calrorio.DataConnection.Model
{
	public class User : DatabaseItem
	{
		public string username;
		public string name;
		public Avatar avatar;
		public Subscription subscription;
		public string type;

		/// <summary>
		/// Removes only leading spaces, so "  Ann " gives "Ann "; name must be non-null or
		/// TrimStart throws.
		/// </summary>
		public string GetName()
		{
			return name.TrimStart(' ');
		}

		public virtual User Copy()
		{
			return MergeValues(null);
		}

		/// <summary>
		/// Non-null fields of change win, including type, while subscription always comes from this
		/// object; a null change gives a copy.
		/// </summary>
		public virtual User MergeValues(User change)
		{
			var u = new User
			{
				id = change?.id ?? id,
				username = change?.username ?? username,
				name = change?.name ?? name,
				avatar = change?.avatar ?? avatar,
				type = change?.type ?? type,
				
				subscription = subscription

			};
			return u;
		}

		public override string ToString()
		{
			return id + " " + name;
		}

		public virtual void Clean(bool usernameChanged = false)
		{
			username = null;
		}
	}
}
