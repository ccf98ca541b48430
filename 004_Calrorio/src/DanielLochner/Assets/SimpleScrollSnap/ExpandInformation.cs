/*
 * Each Expand call flips an expanded flag and passes it to the Animator's expanded parameter.
 */
using UnityEngine;

namespace DanielLochner.Assets.SimpleScrollSnap
{
    public class ExpandInformation : MonoBehaviour
    {
        private bool expanded;

        public void Expand()
        {
            expanded = !expanded;
            GetComponent<Animator>().SetBool("expanded", expanded);
        }
    }
}
