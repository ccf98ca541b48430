/*
 * Extends the result window for quizzes. After the base load, it builds one row per quiz answer
 * from a prefab under a layout root and shows how many answers were correct out of the total. Rows
 * are destroyed when the window is disabled or loaded again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App.UI
{
    public class GameResultQuiz : GameResult
    {
        public GameObject mItemPrefab;
        public RectTransform mItemRoot;
        public List<GameObject> mItems;

        protected override void OnDisable()
        {
            base.OnDisable();
            ClearItems();
        }

        protected virtual void ClearItems()
        {
            if (mItems.Count == 0)
                return;

            foreach (GameObject item in mItems)
            {
                Destroy(item);
            }

            mItems.Clear();
        }

        public override void Load(Page aPage)
        {
            base.Load(aPage);

            ClearItems();

            var lQuiz = (Quiz)mPage.Game;

            if (lQuiz == null)
                return;

            // Loops over a copy of the quiz's answer list.
            var lAnswers = new List<Quiz.Answer>(lQuiz.mAnswers);

            int lCorrectAnaswers = 0;

            for (int i = 0; i < lAnswers.Count; i++)
            {
                var lNewItem = Instantiate(mItemPrefab, mItemRoot, false);

                lNewItem.SetActive(true);

                lNewItem.GetComponent<ItemQuizResult>().Setup(lAnswers[i].iscorrect, lAnswers[i].question, lAnswers[i].useranswer, lAnswers[i].correctanswer);

                if (lAnswers[i].iscorrect)
                    lCorrectAnaswers++;

                mItems.Add(lNewItem);
            }

            // For example, 3 correct out of 5 answers shows 3/5.
            mTextResult.text = lCorrectAnaswers + "/" + lAnswers.Count;

            // Forces the layout to rebuild now, so the new rows are positioned in this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(mItemRoot);

        }
    }

}
