/*
 * Moves a pointer horizontally to a target in three timed phases: a short step away from the
 * target, a long move that overshoots it, then a short settle onto it. Update advances the active
 * phase and starts the next one from wherever the pointer ended.
 */
using System;
using UnityEngine;

namespace Calrorio.App.UI
{
    public class TabPointerAnim : MonoBehaviour
    {
        public float lerpDuration = 0.5f;
        public float movement = 20f;
        /// <summary>
        /// Share of lerpDuration spent on each short phase; the upper limit keeps the middle phase
        /// at least 0.2 of lerpDuration.
        /// </summary>
        [Range(0.0f, 0.4f)]
        public float movementDuration = 0.1f;

        private float lerpTime;
        private float lerpStartPosX;
        private float lerpEndPosX;

        private float lerpPhaseEndPosX;
        private float lerpPhaseDuration;
        private int lerpPhase;
        public bool lerpActive { get; private set; }
        private int direction;

        public void MoveToPos(float posX)
        {
            lerpEndPosX = posX;
            lerpPhase = 0;
            direction = -1;

            // When the positions are equal, direction stays -1.
            if (lerpEndPosX > GetComponent<RectTransform>().anchoredPosition.x)
                direction = 1;

            StartLerp();
        }

        void StartLerp()
        {
            lerpTime = 0f;
            lerpStartPosX = GetComponent<RectTransform>().anchoredPosition.x;

            // Example: moving from 0 to 100 with movement 20, lerpDuration 0.5 and
            // movementDuration 0.1, the phases end at -20, 120 and 100 and last 0.05, 0.4 and 0.05
            // seconds.
            switch (lerpPhase)
            {
                case 0:
                    lerpPhaseEndPosX = lerpStartPosX - direction * movement;
                    lerpPhaseDuration = movementDuration * lerpDuration;
                    break;
                case 1:
                    lerpPhaseEndPosX = lerpEndPosX + direction * movement;
                    lerpPhaseDuration = lerpDuration - 2 * movementDuration * lerpDuration;
                    break;
                case 2:
                    lerpPhaseEndPosX = lerpEndPosX;
                    lerpPhaseDuration = movementDuration * lerpDuration;
                    break;
            }

            lerpActive = true;
        }


        void Update()
        {
            if (!lerpActive)
                return;

            lerpTime += Time.deltaTime;

            var pointerRect = GetComponent<RectTransform>();
            float posX = lerpPhaseEndPosX;
            // Once the phase time has elapsed, the pointer snaps to the phase end instead of
            // lerping past it.
            if (lerpTime < lerpPhaseDuration)
            {
                posX = Mathf.Lerp(lerpStartPosX, lerpPhaseEndPosX, lerpTime / lerpPhaseDuration);
            }
            pointerRect.anchoredPosition = new Vector2(posX, pointerRect.anchoredPosition.y);

            if (lerpTime >= lerpPhaseDuration)
            {
                lerpActive = false;
                if (lerpPhase < 2)
                {
                    lerpPhase++;
                    StartLerp();
                }
            }
        }
    }
}
