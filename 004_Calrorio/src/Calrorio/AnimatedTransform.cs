/*
 * Shows and hides a UI object through its Animation component. Show puts mTransform at the hidden
 * position, activates the object and plays the show clip. Hide plays the hide clip. Update checks
 * the opening and hiding flags each frame and, once the clip stops, raises EventOpened, or
 * deactivates the object and raises EventClosed. If a clip is not assigned, Show or Hide finishes
 * at once and raises its event immediately.
 */
using UnityEngine;
using UnityEngine.UI;
using Animation = UnityEngine.Animation;

namespace Calrorio
{
	[RequireComponent( typeof( Animation ) )]
	public class AnimatedTransform : MonoBehaviour
	{
		public delegate void Callback();
		/// <summary>
		/// Anchored position given to mTransform before the show clip plays; with the default it
		/// sits 1200 units above the anchor.
		/// </summary>
		public Vector2 mPositionHidden = new Vector2( 0, 1200 );
		public RectTransform mTransform = null;

		//animation
		private Animation mAnimation = null;
		public AnimationClip mAnimShow = null;
		public AnimationClip mAnimHide = null;
		private bool mIsOpening = false;
		private bool mIsHiding = false;

		public event Callback EventOpened;
		public event Callback EventClosed;

		public bool activeSelf
		{ 
			get { return gameObject.activeSelf; }
		}

		public bool IsOpening
		{
			get { return mIsOpening; }
		}

		public bool IsHiding
		{
			get { return mIsHiding; }
		}

		private void Awake()
		{
			mAnimation = GetComponent<Animation>();
		}

		private void Start()
		{
			// An object that is already active when it starts plays its show animation straight
			// away.
			if ( gameObject.activeSelf == true ) { Show(); }
		}

		private void Update()
		{
			if ( mIsOpening == true )
			{
				// If mAnimShow is null, the opening also counts as complete here.
				if ( mAnimShow == null || mAnimation.IsPlaying( mAnimShow.name ) == false )
				{
					mIsOpening = false;
					EventOpened?.Invoke();
				}
			}
			else if ( mIsHiding == true )
			{
				if ( mAnimation.IsPlaying( mAnimHide.name ) == false )
				{
					mIsHiding = false;
					// The object is deactivated before EventClosed fires, so listeners already see
					// it inactive.
					gameObject.SetActive( false );
					EventClosed?.Invoke();
				}
			}
		}

		public void SetActive( bool aActive ) 
		{ 
			gameObject.SetActive( aActive );
		}

		public void Show()
		{
			//initial position
			if ( mTransform != null ) { mTransform.anchoredPosition = mPositionHidden; }

			//validate
			if ( mAnimation == null ) { mAnimation = GetComponent<Animation>(); }

			//start
			mIsOpening = true;
			// Clearing the hiding flag cancels a pending hide, so Update will not deactivate the
			// object after the show has started.
			mIsHiding = false;
			gameObject.SetActive( true );

			//animation
			if ( mAnimShow != null ) { mAnimation.Play( mAnimShow.name ); }
			else { mIsOpening = false; EventOpened?.Invoke(); }
		}

		public void Hide()
		{
			//validate
			if ( mAnimation == null ) { mAnimation = GetComponent<Animation>(); }

			//animation
			if ( mAnimHide != null ) 
			{
				mAnimation.Play( mAnimHide.name ); 
				mIsHiding = true;
			}
			else 
			{ 
				gameObject.SetActive( false );
				EventClosed?.Invoke(); 
			}
		}
	}
}
