/*
 * Lets a user browse heroes by id and tune each model's shadow size. Start finds the UI elements
 * and calls ChangeHero, which disables every button, destroys the previous model, looks up the
 * hero data and loads its prefab from an asset bundle asynchronously. The done and error callbacks
 * fill the shadow and size texts and re-enable the buttons. Next, Prev and Search change the id,
 * the shadow field applies a percentage, Update spins the model on a horizontal mouse drag, and
 * OnBtCam moves the camera.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SceneShadowCheck : MonoBehaviour
{
	private GameCharacterData gChar;

	private GameCharacter gameC;

	private int m_nHeroId;

	private Text TextNohero;

	private Text TextData;

	/// <summary>
	/// Every Button found at Start; they are disabled while a model loads and re-enabled by either
	/// callback.
	/// </summary>
	private Button[] m_bts;

	private InputField ipId;

	private InputField ipHeroName;

	private InputField ipShadow;

	private GameObject gCamera;

	private Vector3 posCam;

	/// <summary>
	/// Drag state: 0 idle, 1 pressed but not yet dragged, 2 rotating.
	/// </summary>
	private int nState;

	private Vector3 vOldMouse = Vector3.zero;

	private void Start()
	{
		this.ipId = GameObject.Find("InputField_id").GetComponent<InputField>();
		this.ipHeroName = GameObject.Find("InputField").GetComponent<InputField>();
		this.TextNohero = GameObject.Find("TextNohero").GetComponent<Text>();
		this.TextData = GameObject.Find("TextData").GetComponent<Text>();
		this.ipShadow = GameObject.Find("InputField_shadow").GetComponent<InputField>();
		this.gCamera = GameObject.Find("Main Camera");
		this.posCam = this.gCamera.transform.position;
		this.TextNohero.gameObject.SetActive(false);
		this.m_bts = UnityEngine.Object.FindObjectsOfType<Button>();
		this.ipShadow.onEndEdit.AddListener(new UnityEngine.Events.UnityAction<string>(this.ChangeShadow));
		this.ChangeHero();
		SceneManage.m_bMainSceneInit = true;
	}

	private void ChangeShadow(string ip)
	{
		// Text "50" gives a size of 0.5; zero, negative or non-numeric text is ignored, as is any
		// input while no model is loaded.
		int nPercent = 1;
		if (int.TryParse(ip, out nPercent) && nPercent > 0 && this.gameC != null)
		{
			this.gameC.ChangeShadowSize(nPercent / 100f);
		}
	}

	private void Update()
	{
		if (this.gameC != null)
		{
			if (this.nState == 0)
			{
				if (Input.GetMouseButton(0))
				{
					this.nState = 1;
					this.vOldMouse = Input.mousePosition;
				}
			}
			else if (this.nState == 1)
			{
				if (Input.GetMouseButton(0))
				{
					// A 15 pixel horizontal dead zone must be crossed before rotation starts, so a
					// plain click does not turn the model.
					if (Mathf.Abs((this.vOldMouse - Input.mousePosition).x) > 15f)
					{
						this.nState = 2;
						this.vOldMouse = Input.mousePosition;
					}
				}
				else
				{
					this.nState = 0;
				}
			}
			else if (this.nState == 2)
			{
				if (Input.GetMouseButton(0))
				{
					Vector3 vDrag = this.vOldMouse - Input.mousePosition;
					// Horizontal moves over 5 pixels in one frame rotate the model 1.3 degrees per
					// pixel, e.g. 10 pixels gives 13 degrees. The reference point updates every
					// frame, so slower movement does not rotate.
					if (Mathf.Abs(vDrag.x) > 5f)
					{
						this.gameC.transform.Rotate(0f, 1.3f * vDrag.x, 0f);
					}
					this.vOldMouse = Input.mousePosition;
				}
				else
				{
					this.nState = 0;
				}
			}
		}
	}

	public void ChangeHero()
	{
		this.EenableUIBt(false);
		if (this.gameC != null)
		{
			UnityEngine.Object.Destroy(this.gameC.gameObject);
		}
		this.gChar = HeroDataBase.CharData(this.m_nHeroId);
		if (this.gChar != null)
		{
			// Uses the prefab name as both bundle and asset name; the result arrives through
			// OnGetModelGameObjectDone or OnGetModelGameObjectError.
			base.StartCoroutine(ABLoader.InstFromAssetBundleAsync(this.gChar.Prefab, this.gChar.Prefab, new Action<GameObject, int>(this.OnGetModelGameObjectDone), 0, new Action<string>(this.OnGetModelGameObjectError)));
			this.ipHeroName.text = this.gChar.Prefab;
			this.ipId.text = string.Empty + this.m_nHeroId;
		}
		else
		{
			// No data for this id: placeholder texts are shown, the no-hero label appears and the
			// buttons are re-enabled.
			this.ipShadow.text = "???";
			this.TextData.text = "?????????????";
			this.TextNohero.gameObject.SetActive(true);
			this.EenableUIBt(true);
		}
	}

	public void OnBtCam(int n)
	{
		// 0 restores the starting camera position, 1 and 2 step along the forward vector, 4 and 5
		// move 0.2 up or down; other values do nothing.
		if (n == 0)
		{
			this.gCamera.transform.position = this.posCam;
		}
		else if (n == 1)
		{
			this.gCamera.transform.Translate(this.gCamera.transform.forward);
		}
		else if (n == 2)
		{
			this.gCamera.transform.Translate(-this.gCamera.transform.forward);
		}
		else if (n == 4)
		{
			this.gCamera.transform.Translate(Vector3.up * 0.2f);
		}
		else if (n == 5)
		{
			this.gCamera.transform.Translate(Vector3.down * 0.2f);
		}
	}

	public void OnNextBtn()
	{
		// Starts from the id field's text, so a typed id is respected; non-numeric text makes
		// int.Parse throw.
		this.m_nHeroId = int.Parse(this.ipId.text);
		this.m_nHeroId++;
		// Wraps around, e.g. with 10 heroes id 9 becomes 0.
		if (this.m_nHeroId >= HeroDataBase.NumCharacter())
		{
			this.m_nHeroId = 0;
		}
		this.ChangeHero();
	}

	public void OnPrevBtn()
	{
		this.m_nHeroId = int.Parse(this.ipId.text);
		this.m_nHeroId--;
		if (this.m_nHeroId < 0)
		{
			this.m_nHeroId = HeroDataBase.NumCharacter() - 1;
		}
		this.ChangeHero();
	}

	public void OnSearch()
	{
		int nHeroId = HeroDataBase.CharDataId(this.ipHeroName.text);
		// A result of -1 means no hero matches the name, so nothing changes.
		if (nHeroId > -1)
		{
			this.m_nHeroId = nHeroId;
			this.ChangeHero();
		}
	}

	private void EenableUIBt(bool bVal)
	{
		for (int i = 0; i < this.m_bts.Length; i++)
		{
			this.m_bts[i].interactable = bVal;
		}
	}

	private void OnGetModelGameObjectError(string strFileError)
	{
		this.ipShadow.text = "???";
		this.TextData.text = "?????????????";
		this.TextNohero.gameObject.SetActive(true);
		this.EenableUIBt(true);
	}

	private void OnGetModelGameObjectDone(GameObject go, int n)
	{
		if (go != null)
		{
			this.TextNohero.gameObject.SetActive(false);
			this.gameC = go.GetComponent<GameCharacter>();
			this.gameC.SetCharacterData(this.gChar);
			this.gameC.m_bModelOnly = true;
			this.gameC.m_bShadow = true;
			// Converts the shadow fraction to a truncated percent, e.g. 0.756 becomes 75.
			int nShadowPercent = (int)(this.gameC.SHADOW * 100f);
			this.ipShadow.text = string.Empty + nShadowPercent;
			this.TextData.text = string.Concat(new object[]
			{
				"Shadow : ",
				this.gameC.SHADOW,
				" Size : ",
				this.gameC.SIZE
			});
		}
		else
		{
			this.ipShadow.text = "???";
			this.TextData.text = "?????????????";
		}
		this.EenableUIBt(true);
	}
}
