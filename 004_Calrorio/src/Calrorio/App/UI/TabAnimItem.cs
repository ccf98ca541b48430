/*
 * Holds a public opened flag and the object's Animator, which is fetched in Start, for other
 * scripts to use.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calrorio.App.UI {
    public class TabAnimItem : MonoBehaviour {

        public bool opened=false;

        [HideInInspector]
        public Animator animator;
        private void Start() {
            animator = GetComponent<Animator>();
    }
    }
}
