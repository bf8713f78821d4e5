/*
 * Component with empty Awake, Start and Update callbacks.
 */
using UnityEngine;

public class CameraFovControl : MonoBehaviour {
	void Awake()
	{

	}
	void Start()
	{
	}

	void Update()
	{
	}
}
