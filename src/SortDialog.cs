/*
 * Passes the name of the clicked child button to the sort callback and then closes the dialog.
 */
using System;
using UnityEngine;

public class SortDialog : MonoBehaviour
{
    internal System.Action<string> m_acCBSort;

    // Use this for initialization
    void Start()
    {
        HudInput[] arrBT = transform.GetComponentsInChildren<HudInput>();
        for (int i = 0; i < arrBT.Length; i++)
        {
            arrBT[i].SetMouseUpCallback(OnBTCkick);
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnBTCkick(GameObject go)
    {
        // A child named "fade", in any letter case, closes the dialog without sorting.
        if ((go.name.ToLower() != "fade") && (m_acCBSort != null))
        {
            m_acCBSort(go.name);
        }

        gameObject.SetActive(false);
    }
}
