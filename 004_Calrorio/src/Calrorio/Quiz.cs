/*
 * Runs a multiple-choice quiz with one question layer, a read-aloud button and up to four answer
 * layers, all named in the JSON data. Load resolves the layers and one audio effect per question;
 * Play hooks the button and the answers and shows question 0. A click on an answer is checked
 * against validanswer, colors the chosen layer, locks the buttons, records an Answer and schedules
 * ShowNextQuestion 1.5 seconds later. That call either ends the game or starts a fade driven by
 * Update: the layers fade out, the next question is loaded, the layers fade back in and the
 * buttons unlock. GameOver turns the share of correct answers into a rating.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Calrorio
{

    //----------------------------------------------------------------------
    //----------------------------------------------------------------------
    public class Quiz : Game
    {
        /// <summary>
        /// JsonUtility reads this from the game's JSON; the layer and effect fields hold names that
        /// are looked up on the page.
        /// </summary>
        [System.Serializable]
        public class Data
        {
            public string questionlayer = "";
            public string readbuttonlayer = "";
            public string answerlayer1 = "";
            public string answerlayer2 = "";
            public string answerlayer3 = "";
            public string answerlayer4 = "";

            public string animgoodanswer = "";
            public string animbadanswer = "";

            /// <summary>
            /// These tints go on the chosen answer: green when it is right and red when it is
            /// wrong, unless the JSON overrides them.
            /// </summary>
            public Color colorgoodanswer = Color.green;
            public Color colorwronganswer = Color.red;

            public string effectGoodAnswer = "";
            public string effectBadAnswer = "";

            public List<Question> questions = new List<Question>();
        }

        [System.Serializable]
        public class Question
        {
            public string question = "";
            public string audio = "";
            /// <summary>
            /// Only the first four answers are shown, one per answer layer.
            /// </summary>
            public List<string> answers = new List<string>();
            /// <summary>
            /// This is a zero-based index into answers and into answer slots 1 to 4; for example, 2
            /// means the third layer is correct.
            /// </summary>
            public int validanswer = -1;
        }

        /// <summary>
        /// Records one response; OnAnswerClick fills it in.
        /// </summary>
        [System.Serializable]
        public class Answer
        {
            public bool iscorrect = false;
            public int answerindex = -1;

            public string question = "";
            public string useranswer = "";
            public string correctanswer = "";
        }


        public Quiz.Data mData = null;

        public Layer mQuestionLayer = null;
        public Layer mReadButtonLayer = null;
        public Layer mAnswer1Layer = null;
        public Layer mAnswer2Layer = null;
        public Layer mAnswer3Layer = null;
        public Layer mAnswer4Layer = null;
        /// <summary>
        /// The answer layer clicked last; LoadQuestion restores its color before it shows the next
        /// question.
        /// </summary>
        private Layer mLastSelectedLayer = null;

        /// <summary>
        /// Gets one entry per click, in order, and GameOver counts the correct ones.
        /// </summary>
        public List<Answer> mAnswers = new List<Answer>();
        public int mQuestionIndex = 0;

        public AudioEffect mAudioGoodAnswer = null;
        public AudioEffect mAudioBadAnswer = null;
        /// <summary>
        /// Runs parallel to mData.questions: entry i is question i's audio, possibly null.
        /// </summary>
        public List<AudioEffect> mAudioQuestions = new List<AudioEffect>();

        /// <summary>
        /// mIsFading marks an active transition, and mIsFadingOut tells which half is running: the
        /// fade-out comes before the question changes and the fade-in after it.
        /// </summary>
        public bool mIsFading = false;
        public bool mIsFadingOut = false;
        /// <summary>
        /// Page time at which the current half began; each half lasts mFadeTime seconds.
        /// </summary>
        public float mFadeStart = 0.0f;
        public float mFadeTime = 0.5f;

        /// <summary>
        /// These are counted per click and reported through mGamePlayResult.
        /// </summary>
        private int mNumberOfWrongAttempts = 0;
        private int mNumberOfCorrectAttempts = 0;

        public override GamePlayResult mGamePlayResult
        {
            get {
                // Builds a fresh QuizResult on each read; it reads mData.questions, so the data
                // must already be loaded.
                return new QuizResult(base.mGamePlayResult)
                {
                    mNumberOfWrongAttempts = mNumberOfWrongAttempts,
                    mNumberOfCorrectAttempts = mNumberOfCorrectAttempts,
                    mNumberOfElements = mData.questions.Count
                };
            }
        }

        //----------------------------------------------------------------------
        protected override void Awake()
        {
            base.Awake();
        }

        //----------------------------------------------------------------------
        protected override void Start()
        {
            base.Start();
        }

        //----------------------------------------------------------------------
        protected override void Update()
        {
            // base.Update is not called; this method checks for finished loading itself and calls
            // OnLoaded.
            if(mIsLoading && IsLoadingFinished())
            {
                OnLoaded();
            }

            if (mIsFading == false)
                return;

            // No alpha is written while the game is stopped or paused.
            if (mIsPlaying == false || mIsPaused == true)
                return;

            if (mIsFadingOut == true)
            {
                // Lerp clamps its fraction to the range 0 to 1: with mFadeTime 0.5 and a start at
                // page time 10.0, alpha is 0.6 at 10.2 and 0 from 10.5 on.
                float a = Mathf.Lerp(1.0f, 0.0f, (mPage.Time - mFadeStart) / mFadeTime);

                if (mQuestionLayer != null)
                    mQuestionLayer.CanvasGroup.alpha = a;
                if (mReadButtonLayer != null)
                    mReadButtonLayer.CanvasGroup.alpha = a;
                if (mAnswer1Layer != null)
                    mAnswer1Layer.CanvasGroup.alpha = a;
                if (mAnswer2Layer != null)
                    mAnswer2Layer.CanvasGroup.alpha = a;
                if (mAnswer3Layer != null)
                    mAnswer3Layer.CanvasGroup.alpha = a;
                if (mAnswer4Layer != null)
                    mAnswer4Layer.CanvasGroup.alpha = a;

                // Once the layers are transparent, the next question is loaded while nothing is
                // visible, and the fade-in starts timing from this moment.
                if (a < Mathf.Epsilon || mPage.Time > mFadeStart + mFadeTime)
                {
                    mIsFadingOut = false;
                    LoadQuestion(mQuestionIndex + 1);
                    mFadeStart = mPage.Time;
                }
            }
            else
            {
                // Uses the same timing as the fade-out, rising from 0 to 1.
                float a = Mathf.Lerp(0.0f, 1.0f, (mPage.Time - mFadeStart) / mFadeTime);

                if (mQuestionLayer != null)
                    mQuestionLayer.CanvasGroup.alpha = a;
                if (mReadButtonLayer != null)
                    mReadButtonLayer.CanvasGroup.alpha = a;
                if (mAnswer1Layer != null)
                    mAnswer1Layer.CanvasGroup.alpha = a;
                if (mAnswer2Layer != null)
                    mAnswer2Layer.CanvasGroup.alpha = a;
                if (mAnswer3Layer != null)
                    mAnswer3Layer.CanvasGroup.alpha = a;
                if (mAnswer4Layer != null)
                    mAnswer4Layer.CanvasGroup.alpha = a;

                // The buttons unlock when the fade-in ends; they stay locked through the whole
                // transition that follows a click.
                if (a < Mathf.Epsilon || mPage.Time > mFadeStart + mFadeTime)
                {
                    mIsFading = false;
                    SetButtonsInteractable(true);
                }
            }
        }

        //----------------------------------------------------------------------
        private void SetButtonsInteractable(bool aInteractable)
        {
            // Switches the read button and each answer layer; the question layer is not touched.
            if (mReadButtonLayer != null)
                mReadButtonLayer.InteractionEnabled = aInteractable;
            if (mAnswer1Layer != null)
                mAnswer1Layer.InteractionEnabled = aInteractable;
            if (mAnswer2Layer != null)
                mAnswer2Layer.InteractionEnabled = aInteractable;
            if (mAnswer3Layer != null)
                mAnswer3Layer.InteractionEnabled = aInteractable;
            if (mAnswer4Layer != null)
                mAnswer4Layer.InteractionEnabled = aInteractable;
        }

        //----------------------------------------------------------------------
        public override void Reset()
        {
            base.Reset();

            // Cancels a pending transition so that an earlier click cannot advance the quiz after
            // the reset.
            CancelInvoke("ShowNextQuestion");

            mQuestionIndex = 0;
            mAnswers.Clear();

            // A reset during a fade stops it and returns the question and answer layers to full
            // opacity.
            if (mIsFading == true)
            {
                mIsFading = false;
                if (mQuestionLayer != null)
                    mQuestionLayer.CanvasGroup.alpha = 1.0f;
                if (mAnswer1Layer != null)
                    mAnswer1Layer.CanvasGroup.alpha = 1.0f;
                if (mAnswer2Layer != null)
                    mAnswer2Layer.CanvasGroup.alpha = 1.0f;
                if (mAnswer3Layer != null)
                    mAnswer3Layer.CanvasGroup.alpha = 1.0f;
                if (mAnswer4Layer != null)
                    mAnswer4Layer.CanvasGroup.alpha = 1.0f;
            }

            SetButtonsInteractable(true);

            // Shows question 0 without playing its audio.
            LoadQuestion(mQuestionIndex, false);
        }

        //----------------------------------------------------------------------
        public override void Load(Page aPage, string aData, string aTypeId)
        {
            base.Load(aPage, aData, aTypeId);

            // Everything below depends on the parsed data; without it, no layers are resolved.
            mData = JsonUtility.FromJson<Quiz.Data>(mJsonData);
            if (mData == null)
                return;

            mQuestionLayer = mPage.GetLayer(mData.questionlayer);
            mReadButtonLayer = mPage.GetLayer(mData.readbuttonlayer);
            mAnswer1Layer = mPage.GetLayer(mData.answerlayer1);
            mAnswer2Layer = mPage.GetLayer(mData.answerlayer2);
            mAnswer3Layer = mPage.GetLayer(mData.answerlayer3);
            mAnswer4Layer = mPage.GetLayer(mData.answerlayer4);

            // The read button gets the same press setup as the answers.
            if(mReadButtonLayer)
            {
                mReadButtonLayer.InteractionType = Layer.InteractType.Press;
                mReadButtonLayer.InteractionLimit = 0;
            }

            if (mAnswer1Layer != null)
            {
                SetupAnswer(mAnswer1Layer);
            }

            if (mAnswer2Layer != null)
            {
                SetupAnswer(mAnswer2Layer);
            }

            if (mAnswer3Layer != null)
            {
                SetupAnswer(mAnswer3Layer);
            }

            if (mAnswer4Layer != null)
            {
                SetupAnswer(mAnswer4Layer);
            }

            mAudioGoodAnswer = mPage.GetAudioEffect(mData.effectGoodAnswer);
            mAudioBadAnswer = mPage.GetAudioEffect(mData.effectBadAnswer);

            // Adds one entry per question, possibly null, so that the indices stay aligned with
            // questions.
            for(int i = 0; i < mData.questions.Count; i++)
            {
                mAudioQuestions.Add(mPage.GetAudioEffect(mData.questions[i].audio));
            }

            // The first question's text is on screen before Play, but its audio does not play.
            LoadQuestion(0, false);
        }

        //----------------------------------------------------------------------
        private void SetupAnswer(Layer aLayer)
        {
            aLayer.InteractionType = Layer.InteractType.Press;
            aLayer.InteractionLimit = 0;
        }

        //----------------------------------------------------------------------
        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        //----------------------------------------------------------------------
        public void LoadQuestion(int aIndex, bool aRead = true)
        {
            // Out-of-range indices are ignored and leave the current question in place;
            // ShowNextQuestion checks the range before it starts a fade.
            if (aIndex < 0 || aIndex >= mData.questions.Count)
                return;

            mQuestionIndex = aIndex;

            OnScoreChanged(); //so question and score would be in sync for stories

            // Undoes the tint from the previous click: an image layer gets its "color" variable
            // back, a text layer with a visible background gets its background color variable
            // back, and a button gets white on its background, or on its foreground if there is no
            // background.
            if(mLastSelectedLayer != null)
            {
                switch(mLastSelectedLayer.Type)
                {
                    case Layer.LayerType.Image:
                        ImageLayer il = (ImageLayer)mLastSelectedLayer;
                        il.Color = il.GetVariableValue<Color>("color");
                        break;
                    case Layer.LayerType.Text:
                        TextLayer tl = (TextLayer)mLastSelectedLayer;
                        if(tl.IsBackgroundVisible)
                        {
                            tl.mImageBackground.color = tl.mData.GetVariable<Color>("textbackgroundcolor");
                        }
                        break;
                    case Layer.LayerType.Button:
                        ButtonLayer bl = (ButtonLayer)mLastSelectedLayer;
                        if(bl.Background != null)
                        {
                            bl.Background.color = Color.white;
                        }else if(bl.Foreground != null)
                        {
                            bl.Foreground.color = Color.white;
                        }
                        break;
                }
            }

            Quiz.Question vQuestion = mData.questions[mQuestionIndex];

            // The question text is written only when the question layer is a text layer.
            if (mQuestionLayer != null && mQuestionLayer.Type == Layer.LayerType.Text)
                ((TextLayer)mQuestionLayer).TextComponent.text = vQuestion.question;

            for (int i = 0; i < vQuestion.answers.Count; i++)
            {
                Layer l = null;

                // Answer i goes to slot i+1; answers past the fourth get no layer and are skipped.
                switch (i)
                {
                    case 0:
                        l = mAnswer1Layer;
                        break;
                    case 1:
                        l = mAnswer2Layer;
                        break;
                    case 2:
                        l = mAnswer3Layer;
                        break;
                    case 3:
                        l = mAnswer4Layer;
                        break;
                }

                // A missing layer skips its answer; with fewer than four answers, the remaining
                // layers keep their earlier text.
                if (l == null)
                    continue;

                l.Text = vQuestion.answers[i];
            }

            // Play leaves the default of true, while Load and Reset pass false.
            if (aRead == true)
                ReadQuestion();

        }

        //----------------------------------------------------------------------
        public override void Play()
        {
            // Handlers are attached on every Play and removed in Stop.
            if(mReadButtonLayer != null)
            {
                mReadButtonLayer.EventPressed += OnReadButtonClick;
            }

            if (mAnswer1Layer != null)
            {
                mAnswer1Layer.EventPressed += OnAnswerClick;
            }

            if (mAnswer2Layer != null)
            {
                mAnswer2Layer.EventPressed += OnAnswerClick;
            }

            if (mAnswer3Layer != null)
            {
                mAnswer3Layer.EventPressed += OnAnswerClick;
            }

            if (mAnswer4Layer != null)
            {
                mAnswer4Layer.EventPressed += OnAnswerClick;
            }

            // ReadQuestion does nothing while mIsPlaying is false, so it is called again at the
            // end, after base.Play.
            LoadQuestion(0);

            // The answer log starts empty on each play.
            mAnswers.Clear();

            base.Play();

            ReadQuestion();
        }

        //----------------------------------------------------------------------
        public void OnReadButtonClick(Layer aLayer)
        {
            ReadQuestion();
        }

        //----------------------------------------------------------------------
        private void ReadQuestion()
        {
            if (mIsPlaying == false)
                return;

            // Plays the current question's audio when one exists for that index.
            if (mQuestionIndex < mAudioQuestions.Count && mAudioQuestions[mQuestionIndex] != null)
                mAudioQuestions[mQuestionIndex].Play();
        }

        //----------------------------------------------------------------------
        public void OnAnswerClick(Layer aAnswer)
        {
            if (mIsPlaying == false)
                return;

            mLastSelectedLayer = aAnswer;

            // Maps the clicked layer to its slot, 0 to 3.
            int vIndex = 0;
            if (aAnswer == mAnswer1Layer)
                vIndex = 0;
            else if (aAnswer == mAnswer2Layer)
                vIndex = 1;
            else if (aAnswer == mAnswer3Layer)
                vIndex = 2;
            else if (aAnswer == mAnswer4Layer)
                vIndex = 3;

            Question q = mData.questions[mQuestionIndex];

            // The answer is correct only when the slot equals validanswer, for example
            // mAnswer2Layer with validanswer 1.
            bool vIsCorrect = (q.validanswer == vIndex);

            if (vIsCorrect == true)
            {
                mNumberOfCorrectAttempts++;

                if (mAudioGoodAnswer != null)
                    mAudioGoodAnswer.Play();

               // The animation plays on the clicked layer only when an animation name is set.
               if (string.IsNullOrEmpty(mData.animgoodanswer) == false)
                    mLastSelectedLayer.PlayAnimation(mData.animgoodanswer, 0.0f, 1.0f, false);
            }
            else
            {
                mNumberOfWrongAttempts++;

                if (mAudioBadAnswer != null)
                    mAudioBadAnswer.Play();

               if (string.IsNullOrEmpty(mData.animbadanswer) == false)
                    mLastSelectedLayer.PlayAnimation(mData.animbadanswer, 0.0f, 1.0f, false);
            }

            //change layer visuals
            switch (aAnswer.Type)
            {
                // Tints the clicked layer in the good or the wrong color, using the same target
                // that LoadQuestion later restores.
                case Layer.LayerType.Image:
                    ((ImageLayer)aAnswer).Color = (q.validanswer == vIndex) ? mData.colorgoodanswer : mData.colorwronganswer;
                    break;
                case Layer.LayerType.Text:
                    TextLayer tl = (TextLayer)aAnswer;
                    if(tl.IsBackgroundVisible)
                    {
                        tl.mImageBackground.color = (q.validanswer == vIndex) ? mData.colorgoodanswer : mData.colorwronganswer;
                    }
                    break;
                case Layer.LayerType.Button:
                    ButtonLayer bl = (ButtonLayer)aAnswer;
                    if (bl.Background != null)
                    {
                        bl.Background.color = (q.validanswer == vIndex) ? mData.colorgoodanswer : mData.colorwronganswer;
                    }
                    else if (bl.Foreground != null)
                    {
                        bl.Foreground.color = (q.validanswer == vIndex) ? mData.colorgoodanswer : mData.colorwronganswer;
                    }
                    break;
                default:
                    Debug.Log("Can't color the selected answer, wrong layer type!");
                    break;
            }

            // Locks all the buttons so that each question gets one answer; they unlock after the
            // next question's fade-in.
            SetButtonsInteractable(false);

            Answer vAnswer = new Answer();
            vAnswer.iscorrect = vIsCorrect;
            vAnswer.answerindex = vIndex;
            vAnswer.question = q.question;
            // Stores the texts of both the chosen answer and the correct answer, not only their
            // indices.
            vAnswer.useranswer = q.answers[vIndex];
            vAnswer.correctanswer = q.answers[q.validanswer];
            mAnswers.Add(vAnswer);

            // Invoke calls ShowNextQuestion by name after 1.5 seconds, and Reset and Stop cancel
            // it by the same name, so renaming the method means changing all three.
            Invoke("ShowNextQuestion", 1.5f);
        }

        //----------------------------------------------------------------------
        private void ShowNextQuestion()
        {
            // At the last question, for example index 4 of 5, the game ends with victory set
            // whatever the answers were; the rating carries the result.
            if (mQuestionIndex + 1 >= mData.questions.Count)
            {
                GameOver(true);
                return;
            }
            
            // Otherwise a fade-out begins, and Update turns it into loading the next question.
            mIsFading = true;
            mIsFadingOut = true;
            mFadeStart = mPage.Time;
        }

        //----------------------------------------------------------------------
        public override void Stop()
        {
            base.Stop();

            // Keeps a scheduled transition from firing after the game has stopped.
            CancelInvoke("ShowNextQuestion");

            if(mReadButtonLayer != null)
            {
                mReadButtonLayer.EventPressed -= OnReadButtonClick;
            }

            // The question layer gets back its own Text in place of the question that LoadQuestion
            // wrote.
            if (mQuestionLayer != null && mQuestionLayer.Type == Layer.LayerType.Text)
            {
                TextLayer l = (TextLayer)mQuestionLayer;
                l.TextComponent.text = l.Text;
            }

            if (mAnswer1Layer != null)
            {
                mAnswer1Layer.EventPressed -= OnAnswerClick;
                mAnswer1Layer.ResetResources();
            }
            if (mAnswer2Layer != null)
            {
                mAnswer2Layer.EventPressed -= OnAnswerClick;
                mAnswer2Layer.ResetResources();
            }
            if (mAnswer3Layer != null)
            {
                mAnswer3Layer.EventPressed -= OnAnswerClick;
                mAnswer3Layer.ResetResources();
            }
            if (mAnswer4Layer != null)
            {
                mAnswer4Layer.EventPressed -= OnAnswerClick;
                mAnswer4Layer.ResetResources();
            }
        }

        //----------------------------------------------------------------------
        public override bool HasScore()
        {
            return true;
        }

        //----------------------------------------------------------------------
        public override float GetScoreNormalized()
        {
            // Measures progress, not correctness: on the second of four questions this returns
            // 0.5.
            return (float)(mQuestionIndex+1) / (float)mData.questions.Count;
        }

        //----------------------------------------------------------------------
        public override string GetScoreText()
        {
            // Shows which question is being answered, for example "2/4".
            return (mQuestionIndex + 1) + "/" + mData.questions.Count;
        }

        //----------------------------------------------------------------------
        public override void GameOver(bool aVictory = false)
        {
            int vGood = 0;
            for(int i = 0; i < mAnswers.Count; i++)
            {
                if (mAnswers[i].iscorrect == true)
                    vGood++;
            }

            // Divides by all questions, not by the answers given: 2 correct out of 5 gives 0.4.
            float vRate = (float)vGood / (float)mData.questions.Count;

            // Below 0.33 is Bad, below 0.66 is Average and anything higher is Good; so 0.4 is
            // Average, 1 of 3 (0.333…) is Average and 4 of 5 is Good.
            if (vRate < 0.33f)
                UserRating = Game.Rating.Bad;
            else if (vRate >= 0.33f && vRate < 0.66f)
                UserRating = Game.Rating.Average;
            else
                UserRating = Game.Rating.Good;

            base.GameOver(aVictory);
        }

    }
}
