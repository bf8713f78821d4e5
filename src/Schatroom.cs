/*
 * Serializable chat room range for test data: ToJson writes min, max and a names array, left empty
 * when names is null, matching the fields the login_success handler reads.
 */
using System;
using System.Collections.Generic;
using SocketIO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
//模拟的聊天室json
[System.Serializable]
public class Schatroom : Jsonobjectbase
{
	public int min;
	public int max;
	public List<string> names;

	public Schatroom() { }

	public override JSONObject ToJson()
	{
		JSONObject jo = new JSONObject();

		jo.AddField("min", min);
		jo.AddField("max", max);
		var ll = new JSONObject(JSONObject.Type.ARRAY);
		jo.AddField("names", ll);

		if (names != null)
		{
			for (var i = 0; i < names.Count; ++i)
			{
				ll.Add(names[i]);
			}
		}
		return jo;
	}
}
