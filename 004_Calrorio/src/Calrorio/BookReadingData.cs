/*
 * Holds one reading session's ids, start time, duration and visited pages.
 */
namespace Calrorio
{
	public class BookReadingData
	{
		public string bookId;
		public string startedAt;
		public float duration;
		public int[] pagesVisited;	
		public int lastPageVisited;		
		public string userId;
	}

}
