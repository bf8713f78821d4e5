/*
 * Runs the in-battle pause dialog with four buttons, all sent to one click handler that compares
 * the clicked object with each button. Continue destroys the dialog. The camera button cycles a
 * lock mode from 0 to 3, reports it through m_acOnBTCam and relabels itself. Home and exit each
 * ask for confirmation in a message box on the "UI_12" layer and call their action only on OK.
 */
using UnityEngine;


public partial class BattleOption : MonoBehaviour
{
    void Start()
    {
        m_btContinue = transform.Find("DLG/bt_continue").GetComponent<HudInput>();
        m_btCam = transform.Find("DLG/bt_cam").GetComponent<HudInput>();
        m_btHome = transform.Find("DLG/bt_home").GetComponent<HudInput>();
        m_btExit = transform.Find("DLG/bt_exit").GetComponent<HudInput>();
        m_textCamUse = transform.Find("DLG/bt_cam/text").GetComponent<TypogenicText>();

        m_btContinue.SetMouseUpCallback(OnCLick);
        m_btCam.SetMouseUpCallback(OnCLick);
        m_btHome.SetMouseUpCallback(OnCLick);
        m_btExit.SetMouseUpCallback(OnCLick);
        // Starts the cycle from the camera's current lock value, so the label matches the mode
        // already in use.
        m_nCamLock = GameCamera.m_nLockCam;
        
        SetCamtext();
    }

    void Update()
    {

    }

    void OnCLick(GameObject gObj)
    {
        if (gObj == m_btContinue.gameObject)
        {
            Destroy(gameObject);
        }

        if (gObj == m_btCam.gameObject)
        {
            if (m_acOnBTCam != null)
            {
                // The value wraps after 3: 3 becomes 0, which SetCamtext shows as automatic.
                m_nCamLock++;
                // The mode does not change when no camera handler is set.
                if (m_nCamLock > 3)
                    m_nCamLock = 0;

                m_acOnBTCam(m_nCamLock);
                SetCamtext();
            }
        }

        if (gObj == m_btHome.gameObject)
        {
            string header = GameUtil.TEXT("battleoption_return_home_header");
            string desc = GameUtil.TEXT("battleoption_return_home_desc");

            // Cancel is null, so closing the box without confirming does nothing.
            GameUtil.ShowMessageBoxCANCEL(header, desc, OnBackHomeOK, null, "UI_12");
        }

        if (gObj == m_btExit.gameObject)
        {
            string header = GameUtil.TEXT("battleoption_return_areamap_header");
            string desc = GameUtil.TEXT("battleoption_return_areamap_desc");

            GameUtil.ShowMessageBoxCANCEL(header, desc, OnExitOK, null, "UI_12");
        }
    }

    /// <summary>
    /// Lock values 1 to 3 are put into the "CAM" text; 0 shows "CAM_AUTO".
    /// </summary>
    void SetCamtext()
    {
        if (m_nCamLock > 0)
            m_textCamUse.Text = GameUtil.TEXT("CAM", m_nCamLock);
        else
            m_textCamUse.Text = GameUtil.TEXT("CAM_AUTO");
    }

    void OnBackHomeOK()
    {
        if (m_acOnBTHome != null)
            m_acOnBTHome();
    }

    void OnExitOK()
    {
        if (m_acOnBTExit != null)
            m_acOnBTExit();
    }
}
