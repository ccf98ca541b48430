/*
 * Extends GameOverlay with a score progress marker, hides and shows the coloring-book overlay on
 * page pause and resume, and opens and closes the info, result, quiz-result and flash-card
 * windows. Load subscribes OnPause and OnResume to the page's events, and Reset removes them from
 * the current page. Result windows are loaded with the page, registered with PresenterNavigator
 * under their transform name, and then activated.
 */
namespace Calrorio.App.UI
{
	using UnityEngine;
	using UnityEngine.UI;
	using Calrorio.DataConnection;
    using Calrorio.DataConnection.Presenter;
    using Calrorio.DataConnection.Model;
    using Calrorio.App;
    public class GameOverlayExtended : GameOverlay
    {
        /// <summary>
        /// Progress marker whose horizontal anchors are moved to the normalized score.
        /// </summary>
        public RectTransform mRectProgressFill;

        /// <summary>
        /// The collapsed info toggle is shown only when there is info text, and the expanded one
        /// always starts hidden.
        /// </summary>
        void OnEnable()
        {
            if (mTextInfo.text == "")
            {
                mInfoClosed.SetActive(false);
                mInfoOpen.SetActive(false);
            }
            else
            {
                mInfoClosed.SetActive(true);
                mInfoOpen.SetActive(false);
            }
        }
        public override void Reset()
        {
            base.Reset();
            // Removes the handlers added in Load from whatever page is current, then moves the
            // marker back to 0.
            if (mPage != null)
            {
                mPage.EventPagePause -= OnPause;
                mPage.EventPageResume -= OnResume;
            }
            SetScoreFill(0);
        }
        public override void Load(Page aPage)
        {
            base.Load(aPage);
            if (mPage != null)
            {
                mPage.EventPagePause += OnPause;
                mPage.EventPageResume += OnResume;
            }
            // The marker starts at the game's current normalized score, or at 0 when no game is
            // loaded.
            SetScoreFill(mGame != null ? mGame.GetScoreNormalized() : 0);
        }
        public override void OnPlay()
        {
            base.OnPlay();
            // A non-empty game description opens the info window as soon as play starts.
            if (!string.IsNullOrEmpty(mPage.mData.gamedescription))
            {
                PresenterNavigator._OpenScreen(mWindowInfo.transform.name);
                if (!mWindowInfo.gameObject.activeSelf)
                    mWindowInfo.gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// Only a ColoringBook game has an overlay to hide while paused. Other games, and a missing
        /// game, are ignored here and in OnResume.
        /// </summary>
        public virtual void OnPause()
        {
            if (mGame == null)
                return;
            if (mGame is ColoringBook)
            {
                mColoringBookOverlay.SetActive(false);
            }
        }
        public virtual void OnResume()
        {
            if (mGame == null)
                return;
            if (mGame is ColoringBook)
            {
                mColoringBookOverlay.SetActive(true);
            }
        }
        public override void OnStop()
        {
            if (mColoringBookOverlay != null)
            {
                mColoringBookOverlay.OnStop();
            }
            // While the flash card window is showing and there is info text, the info toggle goes
            // back to its collapsed state.
            if (mWindowFlashCard.isActiveAndEnabled && mTextInfo.text != null && mTextInfo.text != "")
            {
                mInfoClosed.SetActive(true);
                mInfoOpen.SetActive(false);
            }
            if (mWindowInfo != null)
                mWindowInfo.gameObject.SetActive(false);
            if (mWindowResult != null)
                mWindowResult.gameObject.SetActive(false);
            if (mWindowResultQuiz != null)
                mWindowResultQuiz.gameObject.SetActive(false);
            if (mWindowFlashCard != null)
                mWindowFlashCard.gameObject.SetActive(false);
            // Cancels any pending Invoke of ShowResultDelayed, then calls StopResultRoutine.
            CancelInvoke("ShowResultDelayed");
            StopResultRoutine();
            if (mWindowInfo.gameObject.activeSelf)
                mWindowInfo.gameObject.SetActive(false);
            if (mWindowResult.gameObject.activeSelf)
                mWindowResult.gameObject.SetActive(false);
            if (mWindowResultQuiz.gameObject.activeSelf)
                mWindowResultQuiz.gameObject.SetActive(false);
        }
        protected override void ShowResult()
        {
            mWindowResult.Load(mPage);
            PresenterNavigator._OpenScreen(mWindowResult.transform.name);
            if (!mWindowResult.gameObject.activeSelf)
                mWindowResult.gameObject.SetActive(true);
        }
        protected override void ShowQuizResult()
        {
            mWindowResultQuiz.Load(mPage);
            PresenterNavigator._OpenScreen(mWindowResultQuiz.transform.name);
            if (!mWindowResultQuiz.gameObject.activeSelf)
                mWindowResultQuiz.gameObject.SetActive(true);
        }
        public override void OnGameScoreChanged()
        {
            base.OnGameScoreChanged();
            SetScoreFill(mGame.GetScoreNormalized());
        }

        /// <summary>
        /// Moves both horizontal anchors to avalue and sets the x offset to 0, which places the
        /// marker at that fraction of its parent's width. For example, 0.25 puts it a quarter of
        /// the way across. Nothing happens when no marker is assigned.
        /// </summary>
        void SetScoreFill(float avalue)
        {
            if (mRectProgressFill == null)
                return;
            mRectProgressFill.anchorMin = new Vector2(avalue, mRectProgressFill.anchorMin.y);
            mRectProgressFill.anchorMax = new Vector2(avalue, mRectProgressFill.anchorMax.y);
            mRectProgressFill.anchoredPosition = new Vector2(0, mRectProgressFill.anchoredPosition.y);
        }
    }
}
