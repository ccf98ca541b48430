/*
 * Per-user state for one book. A merge overlays another record's non-null values onto a new
 * object, and Copy is that merge with nothing to overlay.
 */
using System;
using UnityEngine;

namespace Calrorio.DataConnection.Model
{
	public class BookUserData : UserSpecificData
	{
		public string bookId;
		/// <summary>
		/// Serializers that honour NonSerialized skip this loaded Book reference.
		/// </summary>
		[NonSerialized]
		public Book book;
		public bool? favourite;
		public bool? assignedByTeachers;
		public bool? parentRecommended;
		public int[] pagesVisited;
		public float? timeSpent;
		public bool? downloaded;
		public int? lastPageVisited;
		public bool? readLater;

		/// <summary>
		/// Each field takes other's value when that value is non-null, else this one's, so a null
		/// favourite in other keeps this favourite. Arrays and book are shared, not cloned.
		/// </summary>
		public BookUserData MergeValues(BookUserData other)
		{
			var bud = new BookUserData
			{
				id = other?.id ?? id,
				userId = other?.userId ?? userId,
				bookId = other?.bookId ?? bookId,

				favourite = other?.favourite ?? favourite,
				assignedByTeachers = other?.assignedByTeachers ?? assignedByTeachers,
				parentRecommended = other?.parentRecommended ?? parentRecommended,

				pagesVisited = other?.pagesVisited ?? pagesVisited,
				timeSpent = other?.timeSpent ?? timeSpent,

				downloaded = other?.downloaded ?? downloaded,
				lastPageVisited = other?.lastPageVisited ?? lastPageVisited,
				readLater = other?.readLater ?? readLater,

				book = other?.book ?? book
			};

			return bud;
		}

		public BookUserData Copy()
		{
			return MergeValues(null);
		}
	}
}
