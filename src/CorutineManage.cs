/*
 * An empty MonoBehaviour: Start and Update do nothing.
 */
using UnityEngine;

public class CorutineManage : MonoBehaviour
{
   
    void Start()
    {
    }

    void Update()
    {
    }
}
