/*
 * Extends the game result panel with cleanup, score visibility and automatic page turning. Reset
 * hides each emoji object in the bad, average and good lists and clears its exit trigger. Load
 * shows either the header or the score root, depending on whether the game keeps a score, and
 * leaves Quiz games untouched. Update watches for the hidden animator state and, when page turning
 * is enabled, moves the book on.
 */
using UnityEngine;
using UnityEngine.UI;
using Calrorio.DataConnection.Presenter;

namespace Calrorio.App.UI
{
    public class GameResultEx : GameResult
    {
        public override void Reset()
        {
            base.Reset();

            foreach (GameObject objResultEmoji in mObjectsBad)
            {
                if (objResultEmoji == null)
                    continue;

                var animator = objResultEmoji.GetComponent<Animator>();
                if (animator != null)
                    animator.ResetTrigger("exit");

                if (objResultEmoji.activeSelf)
                    objResultEmoji.SetActive(false);
            }

            foreach (GameObject objResultEmoji in mObjectsAverage)
            {
                if (objResultEmoji == null)
                    continue;

                var animator = objResultEmoji.GetComponent<Animator>();
                if (animator != null)
                    animator.ResetTrigger("exit");

                if (objResultEmoji.activeSelf)
                    objResultEmoji.SetActive(false);
            }
            foreach (GameObject objResultEmoji in mObjectsGood)
            {
                if (objResultEmoji == null)
                    continue;

                var animator = objResultEmoji.GetComponent<Animator>();
                if (animator != null)
                    animator.ResetTrigger("exit");

                if (objResultEmoji.activeSelf)
                    objResultEmoji.SetActive(false);
            }
        }

        public override void Load(Page aPage)
        {
            base.Load(aPage);

            // This is an exact type comparison, so only Quiz itself is skipped, not types derived
            // from it.
            if (mPage.Game.GetType() != typeof(Quiz))
            {
                if (mTextHeader != null)
                    mTextHeader.gameObject.SetActive(!mPage.mGame.HasScore());

                if (mScoreRoot != null)
                    mScoreRoot.SetActive(mPage.mGame.HasScore());
            }
        }

        protected override void Update()
        {
            bool exitTrigger = false;

            // The state is read before base.Update, so the check sees where the animator stood at
            // the start of this frame.
            if (mAnimator.GetCurrentAnimatorStateInfo(0).IsName("hidden"))
            {
                exitTrigger = true;
            }

            base.Update();

            if (exitTrigger && BookSettings.TurnPage)
            {
                if (Book.Instance == null)
                    return;

                Book.Instance.ShowNextPage();
            }
        }
    }

}
