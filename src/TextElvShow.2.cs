/*
 * Shows a number as "+N" on this object's TypogenicText, or leaves it blank when the number is 0;
 * for example, 3 becomes "+3".
 */
using UnityEngine;

public class TextElvShow : MonoBehaviour
{

    private void Start()
    {
        
    }

    private void Update()
    {
        
    }

    public void SetELV(int nELV)
    {
        GetComponent<TypogenicText>().Text = string.Empty;

        if (nELV != 0)
        {
            GetComponent<TypogenicText>().Text = "+" + nELV;
        }
    }
}
