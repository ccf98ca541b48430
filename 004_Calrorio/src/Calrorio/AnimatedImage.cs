/*
 * Flip-book animation for a UI Image on the same GameObject. Play resets to the first sprite and
 * stamps the time, and Update then advances one sprite each time more than 1/mAnimFrameRate
 * seconds have passed. At the last sprite it either wraps to the first when looping, or stops and,
 * if mDestroyOnEnd is set, destroys the GameObject. With mPlayOnAwake it restarts from the first
 * frame on Awake and again on every enable.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Calrorio
{
    public class AnimatedImage : MonoBehaviour
    {
        public List<Sprite> mFrames = new List<Sprite>();
        public int mAnimFrameRate = 5;
        public bool mPlayOnAwake = true;

        public bool mAnimLoop = false;
        public bool mDestroyOnEnd = false;

        private Image mImage = null;

        private bool mIsPlaying = false;
        private int mFrameIndex = 0;
        private float mLastFrameTime = 0.0f;
        private float mFrameDuration;

        void Awake()
        {
            mImage = this.GetComponent<Image>();

            // Seconds per sprite are computed once here, so later changes to mAnimFrameRate have
            // no effect; the default of 5 gives 0.2 s.
            mFrameDuration = 1.0f / (float)mAnimFrameRate;

            if (mPlayOnAwake)
            {
                this.Play();
            }
        }

        void OnEnable()
        {
            if (mPlayOnAwake)
            {
                this.Play();
            }
        }

        void Update()
        {
            if (mImage == null) return;
            if (!mIsPlaying) return;

            if (mLastFrameTime + mFrameDuration < Time.time)
            {
                mImage.sprite = mFrames[mFrameIndex];
                mLastFrameTime = Time.time;

                //Looping
                if (mFrameIndex >= mFrames.Count - 1)
                {
                    if (mAnimLoop)
                    {
                        mFrameIndex = 0;
                    }
                    else
                    {
                        mIsPlaying = false;
                    }

                    // Destruction happens in the same update that shows the last sprite, so a
                    // non-looping clip ends by being removed rather than on a held frame.
                    if (!mAnimLoop && mDestroyOnEnd)
                    {
                        GameObject.Destroy(gameObject);
                    }
                }
                else
                {
                    mFrameIndex++;
                }
            }
        }

        public void Play()
        {
            if (mFrames.Count == 0) return;

            mIsPlaying = true;
            mFrameIndex = 0;

            mImage.sprite = mFrames[mFrameIndex];
            mLastFrameTime = Time.time;
        }

        public void Stop()
        {
            mIsPlaying = false;
            mFrameIndex = 0;

            mImage.sprite = mFrames[mFrameIndex];
        }
    }
}
