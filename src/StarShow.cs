/*
 * Turns star children of this object on and off to show a rating, using at most the first seven
 * children.
 */
using UnityEngine;

public class StarShow : MonoBehaviour {
	internal System.Action onMouseDown;
	// Use this for initialization
	void Awake () {
	
	}

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

	}

	/// <summary>
	/// Activates only the child at index nNum - 1; e.g. 3 shows the third child and hides the
	/// others, and 0 hides all of them.
	/// </summary>
	internal void ShowStar (int nNum) {

		int nTotal = this.transform.childCount;
		if (nTotal > 7) {
			nTotal = 7;
		}
		for (int i = 0; i < nTotal; i ++) {
			GameObject go = this.transform.GetChild(i).gameObject;
			if (i == (nNum - 1)) {
				go.SetActive(true);	
			}
			else {
				go.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Activates the first nNum children, e.g. 3 shows children 0 to 2.
	/// </summary>
	internal void ShowStarEachStar (int nNum) {
		
		int nTotal = this.transform.childCount;
		if (nTotal > 7) {
			nTotal = 7;
		}
		for (int i = 0; i < nTotal; i ++) {
			GameObject go = this.transform.GetChild(i).gameObject;
			if (i < (nNum)) {
				go.SetActive(true);	
			}
			else {
				go.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Same single-star rule as ShowStar, using the slot's Star value.
	/// </summary>
	internal void UpdateChar (CharacterSlot cs) {
		
		int nTotal = this.transform.childCount;
		if (nTotal > 7) {
			nTotal = 7;
		}
		for (int i = 0; i < nTotal; i ++) {
			GameObject go = this.transform.GetChild(i).gameObject;
			if (i == (cs.Star - 1)) {
				go.SetActive(true);	
			}
			else {
				go.SetActive(false);
			}
		}
	}

	internal void SetColor (Color cl) {
		SpriteRenderer[] srs = GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer sr in srs) {
			sr.color = cl;
		}
	}

	/// <summary>
	/// Fires on every frame while the pointer is over this object's collider.
	/// </summary>
	void OnMouseOver () {
		if (onMouseDown != null) {
			onMouseDown();
		}
	}
}
