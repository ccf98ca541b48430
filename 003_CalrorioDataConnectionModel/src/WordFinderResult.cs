/*
 * Game result counting elements and correct attempts. Copy returns a new WordFinderResult with the
 * GamePlayResult.Copy fields and both counters, so a copy keeps this type.
 */
namespace Calrorio.DataConnection.Model
{
	public class WordFinderResult : GamePlayResult
	{
		public int numberOfCorrectAttempts;
		public int numberOfElements;

		public override GamePlayResult Copy()
		{
			var result = new WordFinderResult
			{
				beginsAt = beginsAt,
				duration = duration,
				gameTypeId = gameTypeId,
				readerId = readerId,
				pageNumber = pageNumber,
				status = status,
				bookId = bookId,
				numberOfCorrectAttempts = numberOfCorrectAttempts,
				numberOfElements = numberOfElements
			};

			return result;
		}
	}
}
