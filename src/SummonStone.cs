using UnityEngine;

/// <summary>
/// Stone object that plays its summon animation on request.
/// </summary>
public class SummonStone : MonoBehaviour
{
    Animator m_ani;
    
    // Use this for initialization
    void Start()
    {
        m_ani = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {        
    }

    public void PlaySummon()
    {
        m_ani.Play( "summon" );
    }
}
