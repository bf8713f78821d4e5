/*
 * A tool scene for checking hero shadows. It steps through heroes by index or searches by prefab
 * name and loads each model asynchronously from an asset bundle. It shows and edits the shadow
 * size and lets the user drag to rotate the model and move the camera. All buttons are disabled
 * while a model loads and are re-enabled on success or error.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class SceneShadowCheck : MonoBehaviour
{
	private void Start()
	{
		ipId = GameObject.Find("InputField_id").GetComponent<InputField>();
		ipHeroName = GameObject.Find("InputField").GetComponent<InputField>();
		TextNohero = GameObject.Find("TextNohero").GetComponent<Text>();
		TextData = GameObject.Find("TextData").GetComponent<Text>();
		ipShadow = GameObject.Find("InputField_shadow").GetComponent<InputField>();
		gCamera = GameObject.Find("Main Camera");
		posCam = gCamera.transform.position;
		TextNohero.gameObject.SetActive(false);
		m_bts = FindObjectsOfType<Button>();
		ipShadow.onEndEdit.AddListener(ChangeShadow);
		ChangeHero();
		SceneManage.m_bMainSceneInit = true;
	}

	/// <summary>
	/// The input is a percentage, so "80" becomes 0.8. Non-numbers, zero, negative values, and
	/// input with no model loaded are ignored.
	/// </summary>
	private void ChangeShadow(string ip)
	{
		int result = 1;
		if (int.TryParse(ip, out result) && result > 0 && gameC != null)
		{
			gameC.ChangeShadowSize((float)result / 100f);
		}
	}

	private void Update()
	{
		if (!(gameC != null))
		{
			return;
		}
		// State 1 waits for more than 15 pixels of horizontal drag before rotating. State 2
		// rotates 1.3 degrees per pixel, so a 20 pixel move to the left turns the model 26
		// degrees. Steps of 5 pixels or less are skipped, but the reference position still
		// updates.
		switch (nState)
		{
		case 0:
			if (Input.GetMouseButton(0))
			{
				nState = 1;
				vOldMouse = Input.mousePosition;
			}
			break;
		case 1:
			if (Input.GetMouseButton(0))
			{
				if (Mathf.Abs((vOldMouse - Input.mousePosition).x) > 15f)
				{
					nState = 2;
					vOldMouse = Input.mousePosition;
				}
			}
			else
			{
				nState = 0;
			}
			break;
		case 2:
			if (Input.GetMouseButton(0))
			{
				Vector3 vector = vOldMouse - Input.mousePosition;
				if (Mathf.Abs(vector.x) > 5f)
				{
					gameC.transform.Rotate(0f, 1.3f * vector.x, 0f);
				}
				vOldMouse = Input.mousePosition;
			}
			else
			{
				nState = 0;
			}
			break;
		}
	}

	/// <summary>
	/// Destroys the current model before loading the next one. An unknown index shows the no-hero
	/// text and re-enables the buttons right away.
	/// </summary>
	public void ChangeHero()
	{
		EenableUIBt(false);
		if (gameC != null)
		{
			Object.Destroy(gameC.gameObject);
		}
		gChar = HeroDataBase.CharData(m_nHeroId);
		if (gChar != null)
		{
			StartCoroutine(ABLoader.InstFromAssetBundleAsync(gChar.Prefab, gChar.Prefab, OnGetModelGameObjectDone, 0, OnGetModelGameObjectError));
			ipHeroName.text = gChar.Prefab;
			// Next and Prev read the id back from this field, so a typed id becomes their starting
			// point.
			ipId.text = string.Empty + m_nHeroId;
		}
		else
		{
			ipShadow.text = "???";
			TextData.text = "?????????????";
			TextNohero.gameObject.SetActive(true);
			EenableUIBt(true);
		}
	}

	/// <summary>
	/// Case 0 restores the initial camera position. Cases 1 and 2 move the camera along its forward
	/// vector, and cases 4 and 5 move it 0.2 units up or down.
	/// </summary>
	public void OnBtCam(int n)
	{
		switch (n)
		{
		case 0:
			gCamera.transform.position = posCam;
			break;
		case 1:
			gCamera.transform.Translate(gCamera.transform.forward);
			break;
		case 2:
			gCamera.transform.Translate(-gCamera.transform.forward);
			break;
		case 4:
			gCamera.transform.Translate(Vector3.up * 0.2f);
			break;
		case 5:
			gCamera.transform.Translate(Vector3.down * 0.2f);
			break;
		}
	}

	public void OnNextBtn()
	{
		// Wraps around the ends of the hero list. With 10 heroes, id 9 becomes 0. A non-numeric id
		// field makes int.Parse throw.
		m_nHeroId = int.Parse(ipId.text);
		m_nHeroId++;
		if (m_nHeroId >= HeroDataBase.NumCharacter())
		{
			m_nHeroId = 0;
		}
		ChangeHero();
	}

	public void OnPrevBtn()
	{
		m_nHeroId = int.Parse(ipId.text);
		m_nHeroId--;
		if (m_nHeroId < 0)
		{
			m_nHeroId = HeroDataBase.NumCharacter() - 1;
		}
		ChangeHero();
	}

	public void OnSearch()
	{
		// A result of -1 means no match, and nothing changes.
		int heroIndex = HeroDataBase.CharDataId(ipHeroName.text);
		if (heroIndex > -1)
		{
			m_nHeroId = heroIndex;
			ChangeHero();
		}
	}

	private void EenableUIBt(bool bVal)
	{
		for (int i = 0; i < m_bts.Length; i++)
		{
			m_bts[i].interactable = bVal;
		}
	}

	private void OnGetModelGameObjectError(string strFileError)
	{
		ipShadow.text = "???";
		TextData.text = "?????????????";
		TextNohero.gameObject.SetActive(true);
		EenableUIBt(true);
	}

	private void OnGetModelGameObjectDone(GameObject go, int n)
	{
		if (null != go)
		{
			TextNohero.gameObject.SetActive(false);
			gameC = go.GetComponent<GameCharacter>();
			gameC.SetCharacterData(gChar);
			gameC.m_bModelOnly = true;
			gameC.m_bShadow = true;
			// The shadow value is shown as a whole percentage, so 0.75 displays as "75".
			int num = (int)(gameC.SHADOW * 100f);
			ipShadow.text = string.Empty + num;
			TextData.text = "Shadow : " + gameC.SHADOW + " Size : " + gameC.SIZE;
		}
		else
		{
			ipShadow.text = "???";
			TextData.text = "?????????????";
		}
		EenableUIBt(true);
	}
}
