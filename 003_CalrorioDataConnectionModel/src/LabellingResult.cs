/*
 * Game result with element and attempt counts. Copy builds a new LabellingResult holding the
 * GamePlayResult.Copy fields plus both counts, so the copy keeps this type.
 */
namespace Calrorio.DataConnection.Model
{
	public class LabellingResult : GamePlayResult
	{
		public int numberOfElements;
		public int numberOfAttempts;

		public override GamePlayResult Copy()
		{
			var result = new LabellingResult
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
