/*
 * Game result that counts elements plus correct and wrong attempts. Copy builds a new object of
 * this type holding the fields of GamePlayResult.Copy plus all three counters.
 */
namespace Calrorio.DataConnection.Model
{
	public class CorrectAndWrongResult : GamePlayResult
	{
		public int numberOfElements;
		public int numberOfCorrectAttempts;
		public int numberOfWrongAttempts;

		public override GamePlayResult Copy()
		{
			var result = new CorrectAndWrongResult
			{
				beginsAt = beginsAt,
				duration = duration,
				gameTypeId = gameTypeId,
				readerId = readerId,
				pageNumber = pageNumber,
				status = status,
				bookId = bookId,
				numberOfCorrectAttempts = numberOfCorrectAttempts,
				numberOfElements= numberOfElements,
				numberOfWrongAttempts = numberOfWrongAttempts
			};

			return result;
		}
	}
}
