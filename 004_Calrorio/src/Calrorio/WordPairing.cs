/*
 * Reports the pairing game's outcome by extending the base play result with the wrong-attempt
 * count, element count and correct-attempt count kept by DragAndDrop.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

namespace Calrorio
{
	public class WordPairing : DragAndDrop
	{
		//-------------------------------------------------------------------------
		public override GamePlayResult mGamePlayResult
		{
			get
			{
				WordPairingResult aResult = new WordPairingResult(base.mGamePlayResult);

				aResult.mNumberOfWrongAttempts = mFailedCount;
				aResult.mNumberOfElements      = mData.items.Count;
				aResult.mNumberOfCorrectAttempts = mSuccessCount;
				return aResult;
			}
		}
	}
}
