/*
 * Plays the open or close animator state only when the opened flag allows it, and only the private
 * SetOpened and SetClosed change that flag.
 */
using UnityEngine;

namespace Calrorio.App.UI{
	public class SimilarBooksMobileAnim : MonoBehaviour {
		private Animator animator;
		public bool opened { get; private set; }
		private void Start(){
			animator = GetComponent<Animator>();
		}
		private void SetOpened() {
			opened = true;
		}
		private void SetClosed() {
			opened = false;
		}
		public void Open(){
			// Before Start runs, animator is null, so an early Open call does nothing.
			if(animator == null){
				return;
			}
			if(!opened){
				animator.Play("SimilarBooksMobileOpen");
			}
		}
		public void Close(){
			if(animator == null){
				return;
			}
		
			if(opened){
				animator.Play("SimilarBooksMobileClose");
			}
		}
	}
}
