/*
 * Quiz result panel that places its result items under a mobile or desktop root and turns the page
 * after hiding. Load and OnEnable move each item under mItemRootMobile on mobile or mItemRoot
 * otherwise, reset its scale and rebuild the mItemRoot layout. Reset rewinds the mobile scroll
 * snap and hides the bad, average and good emoji objects. Update mirrors GameResultEx, calling
 * ShowNextPage when the animator is hidden and TurnPage is on.
 */
using UnityEngine;
using UnityEngine.UI;
using DanielLochner.Assets.SimpleScrollSnap;
using Calrorio.DataConnection.Presenter;

namespace Calrorio.App.UI
{
	public class GameResultQuizEx : GameResultQuiz
	{
		public Transform mItemRootMobile;
		public SimpleScrollSnap mMobileScrollSnap;

		public override void Load(Page aPage)
		{
			base.Load(aPage);

			//ensure to stay in its parent
			foreach (var go in mItems)
			{
				if (go == null)
					continue;

				go.transform.SetParent(Mobile.IsMobile() ? mItemRootMobile : mItemRoot);
				// SetParent keeps the world transform by default, which can change the local scale
				// under a differently scaled root, so the scale is put back to one.
				go.transform.localScale = Vector3.one;
			}
			LayoutRebuilder.ForceRebuildLayoutImmediate(mItemRoot);
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			// Returns the mobile snap to its starting state each time the panel is shown.
			if (mMobileScrollSnap != null)
				mMobileScrollSnap.ResetSimpleScrollSnap();

			if (mItems.Count > 0)
			{
				//ensure to stay in its parent
				foreach (var go in mItems)
				{
					go.transform.SetParent(Mobile.IsMobile() ? mItemRootMobile : mItemRoot);
					go.transform.localScale = Vector3.one;
				}
			}

			LayoutRebuilder.ForceRebuildLayoutImmediate(mItemRoot);
		}

		public override void Reset()
		{
			base.Reset();

			if (mMobileScrollSnap != null)
				mMobileScrollSnap.ResetSimpleScrollSnap();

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

		protected override void Update()
		{
			bool exitTrigger = false;

			if (mAnimator.GetCurrentAnimatorStateInfo(0).IsName("hidden"))
			{
				exitTrigger = true;
			}

			// base.Update runs after the hidden check, so the page turn decision uses the state
			// sampled before it.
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
