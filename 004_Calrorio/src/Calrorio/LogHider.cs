/*
 * Hides the log object at start, then toggles it each time a touch or the left mouse button has
 * been held for waitSec seconds; releasing resets the countdown.
 */
using UnityEngine;

namespace Calrorio
{
	public class LogHider : MonoBehaviour
	{
		public float waitSec = 5.0f;
		public GameObject log;
		float timeLeft;

		void Start()
		{
			timeLeft = waitSec;
			log.SetActive(false);
		}

		// Update is called once per frame
		void Update()
		{
			if(Input.touchCount > 0 || Input.GetMouseButton(0))
			{
				timeLeft -= Time.deltaTime;
				if(timeLeft < 0)
				{
					log.SetActive (!log.activeSelf);
					timeLeft = waitSec;
				}
			}
			else
				timeLeft = waitSec;
		}
	}
}
