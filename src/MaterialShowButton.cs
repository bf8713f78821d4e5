using UnityEngine;

/// <summary>
/// Holds an id. The mouse handlers do nothing.
/// </summary>
public class MaterialShowButton : MonoBehaviour
{
    public int m_nId = 0;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
    void OnMouseOver()
    {
    }
    void OnMouseExit()
    {
    }
}
