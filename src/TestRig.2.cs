/*
 * On start, launches the attached Rigidbody along the object's forward direction at speed 3.
 */
using UnityEngine;

public class TestRig : MonoBehaviour
{
	private void Start()
	{
		base.GetComponent<Rigidbody>().velocity = base.gameObject.transform.forward * 3f;
	}

	private void Update()
	{
	}
}
