/*
 * Ends a dialog by destroying its object, or marks it ready.
 */
using UnityEngine;

public partial class DialogAnimation : MonoBehaviour 
{
	
	public virtual void EndDialog()
	{
		Destroy(gameObject);
	}
	public virtual void dlgReady()
	{
		bReady = true;
	}

}
