/*
 * Plays the "summon" animation on this object's Animator when PlaySummon is called.
 */
using UnityEngine;

public partial class SummonStone : MonoBehaviour
{
	void Start ()
    {
        m_ani = GetComponent<Animator>();
	}
	
	void Update () {
		
	}

    public void PlaySummon()
    {
        m_ani.Play("summon");
    }
}
