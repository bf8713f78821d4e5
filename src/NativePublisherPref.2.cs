/*
 * Wires the dialog's submit button: the typed publisher code goes to
 * CallService.PrepareServerFrompPublisherCode, and m_acOnOK receives the code only when that call
 * returns true.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public partial class NativePublisherPref : MonoBehaviour {

	// Use this for initialization
	void Start () {
		m_btOK = transform.Find("Dialog/bt_submit").GetComponent<HudInput>();
		m_btOK.SetMouseUpCallback((GameObject go)=>{
				string strPubCode = transform.Find("Dialog/input_FieldName").GetComponent<InputField>().text;
				if(CallService.PrepareServerFrompPublisherCode(strPubCode)){                   
                    if(m_acOnOK!=null){
                        m_acOnOK(strPubCode);
                    }

                }else{
                    //input fail
                    transform.Find("Dialog/input_FieldName").GetComponent<InputField>().interactable = false;
                    // The input stays locked while the error box is open and is re-enabled only by
                    // the box's close callback, so the code cannot be edited behind the message.
                    GameUtil.ShowMessageBox("Invalid Publisher","Please re-input publiser refcode",()=>{
                        transform.Find("Dialog/input_FieldName").GetComponent<InputField>().interactable = true;
                    }, "UI_12");
                }
				});

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
