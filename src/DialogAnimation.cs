/*
 * Base dialog behaviour: EndDialog destroys the object, and dlgReady sets bReady for subclasses.
 */
using UnityEngine;

//the special dialog script
public class DialogAnimation : MonoBehaviour
{

	protected bool bReady = false;

	public virtual void EndDialog () {
		Destroy (this.gameObject);
	}
	public virtual void dlgReady(){
		bReady = true;
	}
}
