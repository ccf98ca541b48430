/*
 * Adult check built on a random addition question. Each enable shows a fresh question and hides
 * the keyboard window. Submit compares the typed sum and Close gives up, and both can end in Hide.
 * Once the hide animation finishes, the static EventFinished event reports whether the answer was
 * correct.
 */
using UnityEngine;
using UnityEngine.UI;
using Calrorio.DataConnection.Presenter;

namespace Calrorio.App.UI.Screens
{
	public class ParentalGate : AnimatedScreen
    {
		public delegate void Callback(bool aSuccess);
		public static event Callback EventFinished;

		public Button mButtonClose;
		public Button mButtonSubmit;
		public Text mTextQuestion;
		public InputField mInputAnswer;
		protected int mAnswer;
		protected bool mSuccess;
		public GameObject mWindowActiveKeyboard;

		public Text mTextQuestionAlt;
		public GameObject mModalError;

		protected override void Start()
		{
			base.Start();

			mButtonClose?.onClick.AddListener(OnClose);
			mButtonSubmit?.onClick.AddListener(OnSubmitClicked);
		}

		void OnEnable()
        {
			GenerateQuestion();

			if (mWindowActiveKeyboard != null)
				mWindowActiveKeyboard.SetActive(false);

		}

		protected override void Update()
		{
			base.Update();
		}

		void GenerateQuestion()
		{
			mSuccess = false;
			mInputAnswer.text = "";

			// Integer Random.Range excludes its upper bound, so the addends are 5–49 and 5–50 and
			// the sum lies between 10 and 99.
			int firstAddend = Random.Range(5, 50);
			int secondAddend = Random.Range(5, 51);

			mAnswer = firstAddend + secondAddend;
			mTextQuestion.text = firstAddend.ToString() + " + " + secondAddend.ToString() + " = ?";
			if(mTextQuestionAlt != null)
				mTextQuestionAlt.text = mTextQuestion.text;
		}

		void OnSubmitClicked()
		{
			int textAnswer;
			// Text that fails to parse leaves 0, which never matches a sum of at least 10.
			int.TryParse(mInputAnswer.text, out textAnswer);

			mSuccess = (textAnswer == mAnswer);

			// Without an error modal, a wrong answer still hides the gate and reports false.
			if (!mSuccess && mModalError != null)
            {
				PresenterNavigator._OpenScreen(mModalError.transform.name, null);

				GenerateQuestion();
				return;
			}

			Hide();
		}

		private void OnClose()
        {
			mSuccess = false;
			Hide();
		}

		protected override void OnHideAnimationFinished()
		{
			base.OnHideAnimationFinished();

			if (EventFinished != null)
				EventFinished(mSuccess);
		}

		public static void AddEventFinished(Callback callback)
		{
			EventFinished += callback;
		}

		public static void ClearEventFinished()
		{
			EventFinished = null;
		}
	}
}
