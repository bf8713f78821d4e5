using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SpriteReplace : MonoBehaviour
{

	/// <summary>
	/// Holds a sprite assigned in the editor. The component runs in edit mode.
	/// </summary>
	public Sprite m_sprReplace;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
