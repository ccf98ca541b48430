/*
 * Reading session for one book; Copy returns a new object whose pagesVisited still refers to the
 * same array as the source.
 */
using System;

namespace Calrorio.DataConnection.Model
{
	public class BookReadingData : BooksUserSpecificData
	{
		public DateTime startedAt;
		public float duration;
		public int[] pagesVisited;
		public int lastPageVisited;

		public BookReadingData Copy()
		{
			BookReadingData data = new BookReadingData
			{
				startedAt = startedAt,
				duration = duration,
				pagesVisited = pagesVisited,
				lastPageVisited = lastPageVisited,
				bookId = bookId
			};
            return data;
        }
    }
}
