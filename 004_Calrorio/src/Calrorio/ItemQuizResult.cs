/*
 * Fills one row of a quiz summary: the right or wrong marker, the question, the correct answer
 * and, for wrong answers only, the user's answer. Any text over its length limit is shortened.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio
{
	public class ItemQuizResult : MonoBehaviour
	{
		public int 		   mMaxLengthQuestion = 64;
		public int 		   mMaxLengthAnswer   = 40;

		public GameObject  mImageGoodAnswer;
		public GameObject  mImageBadAnswer;

		public Text		   mTextQuestion;
		public Text		   mTextAnswerGood;
		public Text		   mTextAnswerBad;

		//-----------------------------------------------------------------------------
		public void Setup(bool aGoodAnswer, string aQuestion, string aUserAnswer, string aCorrectAnswer="")
		{
			// A text over its limit keeps its first characters plus an ellipsis; with the default
			// of 64, a 70-character question shows as 64 characters followed by "...".
			if(aQuestion.Length > mMaxLengthQuestion)
			{
				aQuestion = aQuestion.Substring(0, mMaxLengthQuestion) + "...";
			}

			if(aUserAnswer.Length > mMaxLengthAnswer)
			{
				aUserAnswer = aUserAnswer.Substring(0, mMaxLengthAnswer) + "...";
			}

			if(aCorrectAnswer.Length > mMaxLengthAnswer)
			{
				aCorrectAnswer = aCorrectAnswer.Substring(0, mMaxLengthAnswer) + "...";
			}

			mImageGoodAnswer.SetActive(aGoodAnswer);
			mImageBadAnswer.SetActive(!aGoodAnswer);

			mTextQuestion.text  = aQuestion;
			mTextAnswerGood.text = aCorrectAnswer;

			if(!aGoodAnswer)
			{
				mTextAnswerBad.text = aUserAnswer;
				mTextAnswerBad.gameObject.SetActive(true);
			}
			else
			{
				mTextAnswerBad.gameObject.SetActive(false);
			}
		}
	}
}
