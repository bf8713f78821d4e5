using UnityEngine;

/// <summary>
/// Holds no behaviour; every Unity message here is empty.
/// </summary>
public class CameraFovControl : MonoBehaviour
{
    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
