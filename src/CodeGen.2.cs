using UnityEngine;

/// <summary>
/// Empty behaviour; it has no effect beyond being attached.
/// </summary>
public class CodeGen : MonoBehaviour
{
    void Start()
    {
        
    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
