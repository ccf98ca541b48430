/*
 * Each frame, this text turns white while its parent Toggle is on and black otherwise, so the
 * label follows the selection.
 */
using UnityEngine;
using Calrorio.DataConnection.Presenter;

namespace DanielLochner.Assets.SimpleScrollSnap
{
	public class FileSelected : MonoBehaviour {
		void Update(){
            if (transform.parent.GetComponent<UnityEngine.UI.Toggle>().isOn == true)
            {
                GetComponent<UnityEngine.UI.Text>().color = Color.white;
            }
            else
            {
                GetComponent<UnityEngine.UI.Text>().color = Color.black;
            }
		}
	}

}
