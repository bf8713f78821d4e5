/*
 * Component whose Start and Update are empty; ExecuteInEditMode makes them also run in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpriteReplace : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
