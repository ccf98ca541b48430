/*
 * Game result with element and attempt counts. Its Copy repeats the GamePlayResult.Copy fields,
 * adds both counts and returns a WordOrderingResult.
 */
namespace Calrorio.DataConnection.Model
{
	public class WordOrderingResult : GamePlayResult
	{
		public int numberOfElements;
		public int numberOfAttempts;

		public override GamePlayResult Copy()
		{
			var result = new WordOrderingResult
			{
				beginsAt = beginsAt,
				duration = duration,
				gameTypeId = gameTypeId,
				readerId = readerId,
				pageNumber = pageNumber,
				status = status,
				bookId = bookId,
				numberOfAttempts = numberOfAttempts,
				numberOfElements = numberOfElements
			};

			return result;
		}
	}
}
