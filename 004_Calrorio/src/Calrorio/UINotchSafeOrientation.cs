/*
 * Polls Screen.orientation each frame and calls EventOrientationChanged when it differs from the
 * last reading; the first instance to wake becomes mInstance.
 */
using UnityEngine;

namespace Calrorio
{
	public class UINotchSafeOrientation : MonoBehaviour
	{
		public delegate void Callback();

		public static UINotchSafeOrientation mInstance;
		public Callback EventOrientationChanged;

		ScreenOrientation orientation;

		void Awake()
		{
			if(mInstance == null)
				mInstance = this;
		}
		
		// Use this for initialization
		void Start()
		{
			// Recording the starting orientation means no callback fires on the first frame.
			orientation = Screen.orientation;
		}
		
		// Update is called once per frame
		void Update () 
		{
			if(Screen.orientation == orientation)
				return;
			
			orientation = Screen.orientation;
			
			if(EventOrientationChanged != null)
				EventOrientationChanged();
		}
	}
}
