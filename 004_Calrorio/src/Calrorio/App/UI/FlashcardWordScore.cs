/*
 * Shows one word with its percentage score beside it, with or without brackets, and colours the
 * score using fixed thresholds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App.UI
{
	public class FlashCardWordScore : MonoBehaviour
	{	
		public Text mTextWord;
		public Text mTextScore;

		public bool mScoreUsesBrackets = true;

		public Color mColorGood = Color.green;
		public Color mColorAverage = Color.gray;
		public Color mColorBad = Color.red;
	

		public void Setup(string aText, int aScore)
		{
			mTextWord.text = aText;

			if (mScoreUsesBrackets) 
			{
				mTextScore.text = "(" + aScore.ToString ("f0") + "%)";
			}
			else
			{
				mTextScore.text = aScore.ToString ("f0") + "%";
			}
				
			
			// The thresholds are exclusive upper bounds: 32 counts as bad, 33 through 65 as
			// average, and 66 or more as good.
			if (aScore < 33) {
				mTextScore.color = mColorBad;
			} else if (aScore < 66) {
				mTextScore.color = mColorAverage;
			} else {
				mTextScore.color = mColorGood;
			}
		}

	}

}
