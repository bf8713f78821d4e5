/*
 * Component with empty Start and Update callbacks.
 */
using UnityEngine;

public class CorutineManage : MonoBehaviour {
	void Start()
	{
	}

	void Update()
	{
	}
}
