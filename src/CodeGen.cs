using UnityEngine;

/// <summary>
/// Holds no state, and both Unity callbacks are empty.
/// </summary>
public class CodeGen : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
