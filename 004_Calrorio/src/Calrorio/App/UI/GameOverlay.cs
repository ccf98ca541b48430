/*
 * Binds the overlay UI to one page's game. Load unhooks the previous page and game, subscribes to
 * the page's play and stop events, the game's score and finish events and any flashcard speech
 * events, then fills in the description and score. On play it shows the info window and keeps the
 * page paused until that window closes. When the game finishes, it blocks input and, after a
 * delay, pauses the page and shows either the quiz result window or the general one. Closing a
 * result window unblocks input and raises OnResultWindowClosed. A coloring-book sub-overlay
 * follows activation, play and stop only on coloring_book pages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App.UI
{
	public class GameOverlay : MonoBehaviour
	{
		protected Page mPage;
		protected Game mGame;

		public GameObject mInteractBlocker;

		public RectTransform mOverlayRect;

		public GameObject mInfoClosed;

		public GameObject mInfoOpen;

		public Text mTextInfo;

		public GameObject mRootScore;
		public Text mTextScore;

		public GameInfo mWindowInfo;

		public GameResult mWindowResult;

		public GameResultQuiz mWindowResultQuiz;

		public FlashCardInfo mWindowFlashCard;

		public ColoringBookOverlay mColoringBookOverlay;

		/// <summary>
		/// Handle to the pending ShowResultDelayed coroutine, kept so that Reset and OnStop can
		/// stop it before a stale result appears.
		/// </summary>
		private Coroutine mResultRoutine;


		public bool HasGame
		{
			get { return mGame != null; }

		}

		public event Action OnResultWindowClosed;


		/// <summary>
		/// These subscriptions last for the overlay's lifetime, unlike the page and game
		/// subscriptions, which Load and Reset swap.
		/// </summary>
		protected virtual void Start()
		{
			if (mWindowInfo != null)
			{
				mWindowInfo.EventClosed += OnInfoClosed;
			}

			if (mWindowResult != null)
			{
				mWindowResult.EventClosed += OnResultClosed;
			}

			if (mWindowResultQuiz != null)
			{
				mWindowResultQuiz.EventClosed += OnResultClosed;
			}
		}

		/// <summary>
		/// Removes exactly the handlers that Load added, so loading a new page leaves no old page
		/// or game calling into this overlay.
		/// </summary>
		public virtual void Reset(){
			if (mPage != null) {
				mPage.EventPagePlay -= OnPlay;
				mPage.EventPageStop -= OnStop;
			}

			if (mGame != null) {
				mGame.EventScoreChanged -= OnGameScoreChanged;
				mGame.EventGameFinished -= OnGameFinished;

				var FC = mGame as FlashCards;
				if (FC != null) {
					FC.EventAnalyzingStarted -= OnSpeechAnalysisStarted;
					FC.EventSpeechAnalyzed -= OnSpeechAnalysisFinished;
				}
			}
				

			if (mTextInfo != null) {
				mTextInfo.text = "";
			}

			if (mInteractBlocker != null) {
				mInteractBlocker.SetActive (false);
			}

			if (mWindowInfo != null) {
				mWindowInfo.gameObject.SetActive (false);
			}

			if (mWindowResult != null) {
				mWindowResult.gameObject.SetActive (false);
			}

			if (mWindowResultQuiz != null) {
				mWindowResultQuiz.gameObject.SetActive (false);
			}

			if (mWindowFlashCard != null) {
				mWindowFlashCard.gameObject.SetActive (false);
			}
				
			// Only string-named Invoke calls are cancelled here; the result is shown by a
			// coroutine, which is stopped separately.
			CancelInvoke("ShowResultDelayed");
			StopResultRoutine();
		}

		public void SetActive(bool aActive){
			gameObject.SetActive (aActive);

		    if (mColoringBookOverlay != null) {
				// The sub-overlay is shown only when this overlay is being activated and the
				// loaded page is a coloring book; deactivating always hides it.
				mColoringBookOverlay.SetActive (aActive ? mPage != null && mPage.GameType == "coloring_book" : false);
			}
		}

		public void SetOverlayScale(float aScale){
			mOverlayRect.localScale = Vector3.one * aScale;
		}
			

		public virtual void Load(Page aPage){
			// Reset must run before mPage is replaced, because it needs the old page and game to
			// unsubscribe from them.
			Reset ();
		
			mPage = aPage;

			mGame = mPage.Game;

			if (mGame == null) {
				SetActive (false);
				return;
			}

			var FC = mGame as FlashCards;
			if (FC != null) {
				FC.EventAnalyzingStarted += OnSpeechAnalysisStarted;
				FC.EventSpeechAnalyzed += OnSpeechAnalysisFinished;
			}
				
			if (mColoringBookOverlay != null) {
				if (mPage.GameType == "coloring_book") {
					mColoringBookOverlay.Load ((ColoringBook)mGame);
				} else {
					mColoringBookOverlay.SetActive (false);
				}
			}

			mPage.EventPagePlay += OnPlay;
			mPage.EventPageStop += OnStop;

			mGame.EventScoreChanged += OnGameScoreChanged;
			mGame.EventGameFinished += OnGameFinished;

			mTextInfo.text = mPage.mData.gamedescription;


			// The score is shown only when the game keeps a score and the page data enables the
			// overlay.
			mRootScore.SetActive (mGame.HasScore () && mPage.mData.gameoverlay);
			if (mRootScore.activeSelf) {
				mTextScore.text = mGame.GetScoreText ();
			}
				
			mInteractBlocker.SetActive (false);

			// If the page is already playing when it is loaded, the play handling runs at once
			// instead of waiting for EventPagePlay.
			if (mPage.IsPlaying && !mPage.IsPaused) {
				OnPlay ();
			}
		}

		public virtual void OnPlay(){
			Debug.Log ("OnPlay!");

			if (!string.IsNullOrEmpty (mPage.mData.gamedescription)) {
				mWindowInfo.Load (mPage);
				mWindowInfo.gameObject.SetActive (true);
				// The page stays paused until the info window raises EventClosed, which calls
				// OnInfoClosed to resume it.
				mPage.Pause ();
			}

			if (mColoringBookOverlay != null) {
				mColoringBookOverlay.OnPlay ();
			}
		}

		private void OnInfoClosed(){
			mPage.Resume ();
		}

		public virtual void OnStop(){
			if (mColoringBookOverlay != null) {
				mColoringBookOverlay.OnStop ();
			}

			mInfoClosed.SetActive (true);
			mInfoOpen.SetActive (false);

			if (mWindowInfo != null) {
				mWindowInfo.gameObject.SetActive (false);
			}

			if (mWindowResult != null) {
				mWindowResult.gameObject.SetActive (false);
			}

			if (mWindowResultQuiz != null) {
				mWindowResultQuiz.gameObject.SetActive (false);
			}

			if (mWindowFlashCard != null) {
				mWindowFlashCard.gameObject.SetActive (false);
			}
				
			CancelInvoke("ShowResultDelayed");
			StopResultRoutine();
				
		}

		public virtual void OnGameScoreChanged(){
			if (!mGame.HasScore ())
				return;

			if (!mPage.mData.gameoverlay)
				return;

			if (!mRootScore.activeSelf) {
				mRootScore.SetActive (true);
			}

			mTextScore.text = mGame.GetScoreText ();
		}

		public void OnGameFinished(){
			// Unity cannot start a coroutine on an inactive object, so a finish event is ignored
			// while the overlay is hidden.
			if (!gameObject.activeSelf)
				return;

			// Input stays blocked from here until a result window closes and OnResultClosed runs.
			mInteractBlocker.SetActive (true);

			float lDelay = Config.Instance != null ? Config.Instance.mGameEndDelay : 1.5f;

			mResultRoutine = StartCoroutine(ShowResultDelayed(lDelay));
		}

		protected void StopResultRoutine(){
			if (mResultRoutine != null) {
				StopCoroutine (mResultRoutine);
				mResultRoutine = null;
			}
		}

		IEnumerator ShowResultDelayed(float lDelay){
			// Captured before the wait, so the check after it can tell whether the game's result
			// now belongs to another page.
			int originalPageNumber = mPage.Game.mGamePlayResult.mPageNumber;

			yield return new WaitForSeconds (lDelay);
			
			if (mPage.Game == null) {
				yield break;
			}

			if (mPage.Game.mGamePlayResult.mPageNumber != originalPageNumber) { // The user has moved from the page in the intervening period
				yield break;
			}

			mPage.Pause ();

			// Only the exact Quiz type gets the quiz window; any subclass of Quiz falls through to
			// the general result window.
			if (mGame.GetType () == typeof(Quiz)) {
				ShowQuizResult ();
			} else {
				ShowResult ();
			}
		}

		protected virtual void ShowResult(){
			if (mWindowResult != null) {
				mWindowResult.Load (mPage);
				mWindowResult.gameObject.SetActive (true);
			}
		}

		protected virtual void ShowQuizResult(){
			if (mWindowResultQuiz != null) {
				mWindowResultQuiz.Load (mPage);
				mWindowResultQuiz.gameObject.SetActive (true);
			}
		}

		public void OnResultClosed(){
			mInteractBlocker.SetActive (false);

			if (OnResultWindowClosed != null) {
				OnResultWindowClosed ();
			}

		}

		public virtual void OnSpeechAnalysisStarted(){
			if (mWindowFlashCard == null)
				return;

			mWindowFlashCard.ShowWorking ();
			mWindowFlashCard.gameObject.SetActive (true);
		}

		public virtual void OnSpeechAnalysisFinished(FlashCards.SpeachaceResponse aResponse = null){
			if (mWindowFlashCard == null)
				return;

			// A missing response or a missing text score shows the no-response error. Otherwise
			// the fidelity class picks what to show: CORRECT shows the result, three known classes
			// show their own errors, and any other class shows the unknown error.
			if (aResponse != null && aResponse.text_score != null) {
				switch (aResponse.text_score.fidelity_class) {
				case "CORRECT":
					mWindowFlashCard.ShowResult (aResponse);
					mWindowFlashCard.gameObject.SetActive (true);
					break;
				case "NO_SPEECH":
					mWindowFlashCard.ShowError (FlashCardInfo.ErrorType.NoSpeech);
					mWindowFlashCard.gameObject.SetActive (true);
					break;
				case "INCOMPLETE":
					mWindowFlashCard.ShowError (FlashCardInfo.ErrorType.Incomplete);
					mWindowFlashCard.gameObject.SetActive (true);
					break;
				case "FREE_SPEAK":
					mWindowFlashCard.ShowError (FlashCardInfo.ErrorType.FreeSpeech);
					mWindowFlashCard.gameObject.SetActive (true);
					break;
				default:
					mWindowFlashCard.ShowError (FlashCardInfo.ErrorType.Unknown);
					mWindowFlashCard.gameObject.SetActive (true);
					break;
				}
			} else {
				mWindowFlashCard.ShowError (FlashCardInfo.ErrorType.NoResponse);
				mWindowFlashCard.gameObject.SetActive (true);
			}

		}


	}
			

}
