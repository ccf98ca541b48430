/*
 * Scrubs the first clip of the Animation component according to how far the item's centre sits
 * horizontally from the viewport position. Playback speed is set to zero in Start, and every frame
 * the clip time is placed by that distance instead.
 */
using UnityEngine;
using Calrorio.DataConnection.Presenter;

namespace Calrorio.App.UI
{
	[RequireComponent(typeof(Animation))]
	public class SlideshowItem : MonoBehaviour
	{
		public Vector2 mAnimDistanceMinMax = Vector2.zero;
		private Animation mAnimation;
		private AnimationClip mAnimationClip;
		public RectTransform mViewport;
		public RectTransform mCenter;

		// Use this for initialization
		void Start()
		{
			mAnimation = GetComponent<Animation>();
			if (mAnimation == null)
				return;

			foreach (AnimationState animState in mAnimation)
			{
				if (animState.clip == null)
					break;

				mAnimationClip = animState.clip;
				break;
			}

			if (mAnimation != null && mAnimationClip != null)
				mAnimation[mAnimationClip.name].speed = 0.0f;

			UpdateItem();
		}

		void OnEnable()
		{
			UpdateItem();
		}

		void Update()
		{
			UpdateItem();
		}

		private void UpdateItem()
		{
			if (mAnimation == null || mCenter == null || mViewport == null)
				return;

			Vector2 dist;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(mCenter, mViewport.position, null, out dist);

			float distX = Mathf.Abs(dist.x);
			// Maps the distance onto 0–1 across mAnimDistanceMinMax; with 0 and 400, a distance of
			// 100 gives 0.25, and 600 clamps to 1.
			float distAnim = (Mathf.Clamp(distX, mAnimDistanceMinMax.x, mAnimDistanceMinMax.y) - mAnimDistanceMinMax.x) / (mAnimDistanceMinMax.y - mAnimDistanceMinMax.x);

			if (mAnimation != null && mAnimationClip != null)
			{
				if (!mAnimation.IsPlaying(mAnimationClip.name))
				{
					mAnimation.Play(mAnimationClip.name);
				}

				// A 2 second clip at 0.25 is shown at its 0.5 second frame.
				mAnimation[mAnimationClip.name].time = mAnimationClip.length * distAnim;
			}
		}

		public void SetViewport(RectTransform aTransform)
		{
			mViewport = aTransform;
		}
	}


}
