/*
 * Shows a dialog with one button per buff type. The owner sets the callbacks and the slot number,
 * then Show clears the selection and starts SetBuffIconInfo, which waits for Start and the icon
 * bundle before filling in icons and texts. Picking a type reports (slot, type index) through
 * m_CBChangeBuffDone and moves the highlight. The close button runs m_CBSaveChangeBuff and then
 * hides the dialog.
 */
using System.Collections;
using UnityEngine;

public partial class GuildChangeBuffDialog : MonoBehaviour
{
	private void Start ()
	{
		m_btCloseDialogChangeBuff = transform.Find ("bt_close").GetComponent<HudInput> ();
		m_btCloseDialogChangeBuff.SetMouseUpCallback (OnClickCloseBuffSlot);

		// There is one type button per child of buff_type, and the index is later reported as the
		// buff type.
		int nBuffType = transform.Find ("buff_type").childCount;
		m_btBuffType = new HudInput[nBuffType];
		m_sprBuffType = new SpriteRenderer[nBuffType];
		m_TextBuffType = new TypogenicText[nBuffType];

		for (int i = 0; i < m_btBuffType.Length; i++) {
			m_btBuffType [i] = transform.Find ("buff_type/bt_buffSlot_" + (i + 1)).GetComponent<HudInput> ();
			m_btBuffType [i].SetMouseUpCallback (OnClickBuffType);
			m_TextBuffType[i] = transform.Find ("buff_type/bt_buffSlot_"+ (i+1) + "/text_bonus_name").GetComponent<TypogenicText> ();
			m_sprBuffType [i] = transform.Find ("buff_type/bt_buffSlot_" + (i + 1) + "/buff_icon").GetComponent<SpriteRenderer> ();
		}

		m_tBuffTypeHightlight = transform.Find ("buffSlot_HL").GetComponent<Transform> ();
		SetPositionBuffHightlight ();
		// Show activates the object and starts the coroutine right away, and Start may not have
		// run yet, so SetBuffIconInfo waits on this flag.
		m_bStartDone = true;
	}
		
	void Update ()
	{
	
	}

	private void OnClickCloseBuffSlot(GameObject go){
		if (m_CBSaveChangeBuff != null)
			m_CBSaveChangeBuff ();
		this.Hide ();
	}

	public void Show(){
		gameObject.SetActive (true);
		// A value of -1 means no type is picked, which keeps the highlight hidden.
		m_buffTypeCode = -1;
		StartCoroutine (SetBuffIconInfo ());
	}

	public void Hide(){
		gameObject.SetActive (false);
	}

	public void SetCB(System.Action<int , int> CBChangeBuffDone , System.Action CBSaveChangeBuff){
		m_CBChangeBuffDone = CBChangeBuffDone;
		m_CBSaveChangeBuff = CBSaveChangeBuff;
	}

	private void OnClickBuffType(GameObject go){
		// If no button matches, m_buffTypeCode keeps its previous value, which is still reported.
		for (int i = 0; i < m_btBuffType.Length; i++) {
			if (go == m_btBuffType [i].gameObject) {
				m_buffTypeCode = i;
				break;
			}
		}

		if (m_CBChangeBuffDone != null)
			m_CBChangeBuffDone (m_nBuffSlotNumber, m_buffTypeCode);

		SetPositionBuffHightlight ();
	}

	private void SetPositionBuffHightlight(){
		if(m_buffTypeCode >= 0){
			m_tBuffTypeHightlight.position = new Vector3(m_btBuffType[m_buffTypeCode].transform.position.x, m_btBuffType[m_buffTypeCode].transform.position.y, m_tBuffTypeHightlight.position.z);
			m_tBuffTypeHightlight.gameObject.SetActive (true);
		} else {
			m_tBuffTypeHightlight.gameObject.SetActive (false);
		}
	}

	private IEnumerator SetBuffIconInfo(){

		WWW www = ABLoader.PrepareAssetBundleFromFileCompressSync ("icon_status");
		if (www != null) {
			while(!(www.isDone) || !m_bStartDone)
				yield return new WaitForEndOfFrame ();
			ABLoader.SetAsset ("icon_status", www);
			www = null;
		} else {
			while (!m_bStartDone)
				yield return new WaitForEndOfFrame ();
		}

		for (int i = 0; i < m_sprBuffType.Length; i++) {
			m_sprBuffType [i].sprite = ABLoader.Load ("icon_status", GuildBuffData.BuffSlotIcon [i], typeof(Sprite))as Sprite;
			m_sprBuffType [i].transform.localScale = new Vector3(2.25f,2.25f,2.25f);
			// The percent comes from the current slot's multiplier, so SetSlotNumber has to be
			// called before Show, and the same type shows different numbers in different slots.
			m_TextBuffType[i].Text = GameUtil.TEXT (GuildBuffData.BuffSlotText [i],(int)GuildBuffData.BuffMultiplier[m_nBuffSlotNumber]);
		}
		SetPositionBuffHightlight ();
	}

	public void SetSlotNumber(int nBuffSlotNumber){
		m_nBuffSlotNumber = nBuffSlotNumber;
	}
}
