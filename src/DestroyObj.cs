/*
 * Counts timer down by frame time and destroys its own GameObject when it reaches zero.
 */
using System;
using UnityEngine;

public class DestroyObj : MonoBehaviour
{
	public float timer = 0.5f;

	private void Start()
	{
	}

	private void Update()
	{
		this.timer -= Time.deltaTime;
		if (this.timer <= 0f)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
