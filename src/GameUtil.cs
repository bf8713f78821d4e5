/*
 * Static helpers for a Unity game: a persistent coroutine host, angle math and per-frame easing,
 * screen aspect and scale factors, file I/O under the persistent or streaming-assets root, LitJson
 * loading, dialog prefab creation from Resources, touch and mouse input, localized text, countdown
 * formatting and byte packing. Shared static state ties some calls together: CalScale must run
 * before Scale and ScaleY or they multiply by 1, several Show methods leave their dialog in gd,
 * and the buff-text prefab and coroutine host are created on first use and then reused. The easing
 * helpers step by Time.deltaTime, so they are meant to be called once per frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.IO;
using System.Text;
using System.Collections.Generic;
using LitJson;

public class GameUtil
{
    /// <summary>
    /// Creates the host object on first call and caches it; DontDestroyOnLoad keeps it across scene
    /// loads. The field is typed MonoBehaviour, so Unity's overloaded == treats a destroyed host as
    /// null and a new one is built.
    /// </summary>
    public static MonoBehaviour CorutineUse()
    {
        if(m_CorutineManage == null)
        {
            GameObject t = new GameObject();
            t.name = "CorutineManage";
            m_CorutineManage = t.AddComponent<CorutineManage>();
            UnityEngine.Object.DontDestroyOnLoad(t);
        }

        return m_CorutineManage;
    }

    /// <summary>
    /// Returns a fixed reference size, built fresh on each call.
    /// </summary>
    public static Vector2 SceenOrigin()
    {
        return new Vector2(1136.0f, 640.0f);
    }

    /// <summary>
    /// The magnitude comes from Vector3.Angle and the sign from whether from×to points along n.
    /// Example: from (1,0,0), to (0,0,1), n up gives a cross of (0,-1,0), a dot of -1, and so -90.
    /// Mathf.Sign(0) is +1, so parallel or opposite vectors come out positive.
    /// </summary>
    public static float SignedAngleBetween(Vector3 from, Vector3 to, Vector3 n)
    {
        // calculate angle fromTo in [0, 180]
        float angle = Vector3.Angle(from, to);

        // determine if rotation is clockwise (sign = -1) or counter-clockwise (sign = +1)
        float sign = Mathf.Sign(Vector3.Dot(n, Vector3.Cross(from, to)));

        // angle in [-179,180]
        float signed_angle = angle * sign;

        return signed_angle;
    }

    /// <summary>
    /// Wraps any angle into [0, 360).
    /// </summary>
    public static float CalAngleIn360D(float Angle)
    {
        if (Angle < 0.0f)
        {
            // For -30, (int)(-30/360 - 1) is -1, so 360 is added and 330 results. For -360 this
            // yields 360, which the next check must also catch, so it is a separate if and not an
            // else.
            Angle -= (int)(Angle / 360.0f - 1) * 360.0f;

        }

        if (Angle >= 360.0f)
        {
            // For 750, (int)(750/360) is 2, so 720 is removed and 30 results.
            Angle -= (int)(Angle / 360.0f) * 360.0f;
        }

        return Angle;

    }

    /// <summary>
    /// Gives the shortest signed turn from Angle1 to Angle2, in (-180, 180]. Example: 350 to 10
    /// gives -340, plus 360, so 20. An exact half-turn comes out as +180 either way.
    /// </summary>
    public static float CalAngleNear(float Angle1, float Angle2)
    {
        Angle1 = CalAngleIn360D(Angle1);
        Angle2 = CalAngleIn360D(Angle2);

        float fRotate = Angle2 - Angle1;

        if (fRotate <= -180.0f)
        {
            fRotate += 360.0f;
        }
        else if (fRotate > 180)
        {
            fRotate -= 360.0f;
        }
        return fRotate;
    }

    public static bool V3Equal(Vector3 a, Vector3 b)
    {
        // A squared distance under 0.0001 means the two points are less than 0.01 apart.
        return Vector3.SqrMagnitude(a - b) < 0.0001;
    }

    /// <summary>
    /// Moves fPos toward fTarget at a fixed fSpeed units per second and clamps at the target so it
    /// never overshoots. If the two are already equal, nothing changes.
    /// </summary>
    public static void MoveToLimitWithSpeed(ref float fPos, float fTarget, float fSpeed)
    {
        if (fPos > fTarget)
        {
            fPos = fPos - fSpeed * Time.deltaTime;
            if (fPos < fTarget)
            {
                fPos = fTarget;
            }
        }
        else if (fPos < fTarget)
        {
            fPos = fPos + fSpeed * Time.deltaTime;

            if (fPos > fTarget)
            {
                fPos = fTarget;
            }
        }
    }

    /// <summary>
    /// Only x and y move; z is untouched.
    /// </summary>
    public static void MoveToLimit(ref Vector3 vPos, Vector3 vTarget, float fSpeedScale = 1.0f)
    {
        // The conversion to Vector2 drops z. This difference is computed fresh on each call, so
        // the direction follows the remaining gap.
        Vector2 vD = vTarget - vPos;

        // Each axis gets speed |normalized component| × scale, so the point moves in a straight
        // line at fSpeedScale units per second and both axes arrive together. Example: a gap of
        // (3,4) with a scale of 10 gives 6/s on x and 8/s on y, and both finish in 0.5 s.
        MoveToLimitWithSpeed(ref vPos.x, vTarget.x, Mathf.Abs(vD.normalized.x) * fSpeedScale);
        MoveToLimitWithSpeed(ref vPos.y, vTarget.y, Mathf.Abs(vD.normalized.y) * fSpeedScale);
    }

    /// <summary>
    /// Eases out. Speed is the remaining distance × fSpeedScale, floored at fSpeedLimit so the
    /// target is reached in finite time. Example: from 0 to 1 at scale 1, speed starts at 1/s. Once
    /// 0.01 remains, the 0.02 floor takes over.
    /// </summary>
    public static void MoveToLimitForTiny(ref float fPos, float fTarget, float fSpeedScale = 1.0f, float fSpeedLimit = 0.02f)
    {
        if (fPos > fTarget)
        {
            float fSpeed = (fPos - fTarget) * fSpeedScale;

            if (fSpeed < fSpeedLimit)
            {
                fSpeed = fSpeedLimit;
            }

            fPos = fPos - fSpeed * Time.deltaTime;
            if (fPos < fTarget)
            {
                fPos = fTarget;
            }
        }
        else if (fPos < fTarget)
        {
            float fSpeed = (fTarget - fPos) * fSpeedScale;

            if (fSpeed < fSpeedLimit)
            {
                fSpeed = fSpeedLimit;
            }

            fPos = fPos + fSpeed * Time.deltaTime;

            if (fPos > fTarget)
            {
                fPos = fTarget;
            }
        }
        else
        {
            // Reached when the values are equal, or when either is NaN. A NaN fPos is therefore
            // snapped to the target.
            fPos = fTarget;
        }
    }

    /// <summary>
    /// Moves at a constant fSpeed / fTime units per second. Example: a speed of 1 and an fTime of
    /// 0.5 step 2 units per second, clamped at the target.
    /// </summary>
    public static void MoveToLimitTime(ref float fPos, float fTarget, float fSpeed, float fTime = 1.0f)
    {
        if (fPos > fTarget)
        {
            fPos = fPos - fSpeed * Time.deltaTime * (1.0f / fTime);
            if (fPos < fTarget)
            {
                fPos = fTarget;
            }
        }
        else if (fPos < fTarget)
        {
            fPos = fPos + fSpeed * Time.deltaTime * (1.0f / fTime);

            if (fPos > fTarget)
            {
                fPos = fTarget;
            }
        }
        else
        {
            fPos = fTarget;
        }
    }

    /// <summary>
    /// Uses the same proportional easing as MoveToLimitForTiny, with a fixed floor of 5 units per
    /// second.
    /// </summary>
    public static void MoveToLimit(ref float fPos, float fTarget, float fSpeedScale = 1.0f)
    {
        if (fPos > fTarget)
        {
            float fSpeed = (fPos - fTarget) * fSpeedScale;
            if (fSpeed < 5.0f)
            {
                fSpeed = 5.0f;
            }
            fPos = fPos - fSpeed * Time.deltaTime;
            if (fPos < fTarget)
            {
                fPos = fTarget;
            }
        }
        else if (fPos < fTarget)
        {
            float fSpeed = (fTarget - fPos) * fSpeedScale;

            if (fSpeed < 5.0f)
            {
                fSpeed = 5.0f;
            }

            fPos = fPos + fSpeed * Time.deltaTime;

            if (fPos > fTarget)
            {
                fPos = fTarget;
            }
        }
        else
        {
            fPos = fTarget;
        }
    }

    /// <summary>
    /// Width / height formatted to two decimals in the current culture, so some locales give a
    /// comma. The ratio checks below replace it with a dot. Example: 1920x1080 gives "1.78".
    /// </summary>
    public static string GetAspect()
    {
        float fAspc = (float)Screen.width / (float)Screen.height;
        return fAspc.ToString("F2");
    }

    public static bool IsRatio4_3()
    {
        // 1024x768 gives 1.333, which formats as "1.33".
        string strRatio = GetAspect().Replace(',', '.');
        return strRatio.Equals("1.33");
    }

    public static bool IsRatio3_2()
    {
        string strRatio = GetAspect().Replace(',', '.');
        // 960x640 gives exactly "1.50".
        return strRatio.Equals("1.50");
    }

    public static bool IsRatio16_9()
    {
        string strRatio = GetAspect().Replace(',', '.');

        // Both 1.77 and 1.78 are accepted, so near-16:9 sizes whose ratio rounds to either one
        // match.
        return strRatio.Equals("1.78") || strRatio.Equals("1.77");
    }

    /// <summary>
    /// Stores independent x and y factors for Scale and ScaleY. Example: a 2272x1280 screen with a
    /// 1136x640 base gives 2 and 2. The fields stay at 1 until this runs.
    /// </summary>
    public static void CalScale(float fBaseX, float fBaseY)
    {
        float fAspc = (float)Screen.width / (float)Screen.height;
        string strAspect = fAspc.ToString("0.##");

        float fWidth = (float)Screen.width;
        float fHeight = (float)Screen.height;

        s_fScale = fWidth / fBaseX;
        s_fScaleY = fHeight / fBaseY;
    }

    public static float ScaleY(float fOrig)
    {
        return fOrig * s_fScaleY;
    }

    public static float Scale(float fOrig)
    {
        return fOrig * s_fScale;
    }

    /// <summary>
    /// Returns false for null, for non-object JSON such as arrays or scalars, or when the data is
    /// not an IDictionary. Otherwise it checks the key.
    /// </summary>
    public static bool JsonDataContainsKey(JsonData data, string key)
    {
        bool isKeyExist = false;

        if (data == null)
        {
            return isKeyExist;
        }

        if (data.IsObject == false)
        {
            return isKeyExist;
        }

        var dic = data as IDictionary;

        if (dic == null)
        {
            return isKeyExist;
        }

        if (dic.Contains(key))
        {
            isKeyExist = true;
        }

        return isKeyExist;
    }

    public static string COMMA_NUM(int nNum)
    {
        // N0 adds culture group separators with no decimals, e.g. 1234567 gives "1,234,567" under
        // an English culture.
        return string.Format("{0:N0}", nNum);
    }

    public static Vector2 GetScreenPointFromWorld(Camera cam, Vector3 vPos)
    {
        Vector2 vScreenPos;

        // WorldToScreenPoint returns depth in z, which is lost on assignment to Vector2.
        vScreenPos = cam.WorldToScreenPoint(vPos);

        return vScreenPos;
    }

    /// <summary>
    /// bPersistent picks persistentDataPath, otherwise streamingAssetsPath; the same choice is
    /// repeated in the file methods below. FileInfo.Exists is false for a directory of that name.
    /// </summary>
    public static bool IsHaveFile(string strFilename, bool bPersistent = true)
    {
        string strPath = string.Empty;
        if(bPersistent)
        {
            strPath = Application.persistentDataPath;
        }
        else
        {
            strPath = Application.streamingAssetsPath;
        }
        
        string strFileUse = System.IO.Path.Combine(strPath, strFilename);

        FileInfo fi = new FileInfo(strFileUse);
        return fi.Exists;
    }

    public static bool IsFileNewest(byte[] arrByte, uint nCRC)
    {
        // Matches only if the checksum from CRC32.CountCrc equals the expected value exactly.
        uint n = CRC32.CountCrc(arrByte);
        if(nCRC == n)
        {
            return true;
        }
        return false;
    }

    public static bool IsFileNewest(string strFilename, uint nCRC, bool bPersistent = true)
    {
		string strPath = string.Empty;
		if(bPersistent)
		{
			strPath = Application.persistentDataPath;
		}
		else
		{
			strPath = Application.streamingAssetsPath;
		}

		string strFileUse = System.IO.Path.Combine(strPath, strFilename);

		FileInfo fi = new FileInfo(strFileUse);

		// A missing file reports false, the same as a mismatch. The whole file is read into memory
		// to checksum it.
		if (fi.Exists)
		{
			byte[] bytes = File.ReadAllBytes(strFileUse);
			uint n = CRC32.CountCrc(bytes);
			bytes = null;
			if (nCRC == n)
			{
				return true;
			}
		}

		return false;
    }

    /// <summary>
    /// Overwrites any existing file. WriteLine appends a line terminator after strData. Unlike the
    /// byte overload, it does not create missing folders.
    /// </summary>
    public static void SaveToFile(string strData, string strFilename, bool bPersistent = true)
    {
        string strPath = string.Empty;
        if(bPersistent)
        {
            strPath = Application.persistentDataPath;
        }
        else
        {
            strPath = Application.streamingAssetsPath;
        }

		string strFileUse = System.IO.Path.Combine (strPath, strFilename);

        using (StreamWriter outStream = new StreamWriter(strFileUse))
        {
            outStream.WriteLine(strData);

            outStream.Close();
        }
    }

    public static void SaveToFile(byte[] data, string strFilename, bool bPersistent = true)
    {
        string strPath = string.Empty;
        if (bPersistent)
        {
            strPath = Application.persistentDataPath;
        }
        else
        {
            strPath = Application.streamingAssetsPath;
        }

        string strFileUse = System.IO.Path.Combine(strPath, strFilename);

        FileInfo fi = new FileInfo(strFileUse);
        // Creates the parent folder first, so names with subfolders such as "a/b.bin" work on
        // first save.
        if (!fi.Directory.Exists)
        {
            fi.Directory.Create();
        }

        File.WriteAllBytes(strFileUse, data);
    }

    /// <summary>
    /// Deletes only the files directly inside the folder. Subfolders and the folder itself remain,
    /// and a missing folder is a no-op.
    /// </summary>
    public static void DeleteFolder(string strFilename, bool bPersistent = true)
    {
        string strPath = string.Empty;
        if (bPersistent)
        {
            strPath = Application.persistentDataPath;
        }
        else
        {
            strPath = Application.streamingAssetsPath;
        }

        string strFileUse = System.IO.Path.Combine(strPath, strFilename);

        DirectoryInfo directory = new DirectoryInfo(strFileUse);
        if (directory.Exists)
        {
            FileInfo[] files = directory.GetFiles();
            foreach (FileInfo file in files)
            {
                file.Delete();
            }
        }
    }

    public static JsonData GetJsonFromFileResources(string strNameChar)
    {
            // Loads Resources "data/<name>" as a TextAsset. If the asset is missing, the cast
            // yields null and the next line throws a NullReferenceException.
            TextAsset textAsset = Resources.Load("data/" + strNameChar) as TextAsset;
            JsonReader reader = new JsonReader(textAsset.ToString());

        return JsonMapper.ToObject(reader);
    }

    public static JsonData GetJsonFromFile(string strFilename)
    {
        //Load local File.
        
        JsonReader reader;
        
        // Always reads from streamingAssetsPath. A missing file arrives here as an empty string,
        // not an exception.
        string strRead = LoadFromFile(strFilename, false);
        reader = new JsonReader(strRead);
        

        JsonData data = JsonMapper.ToObject(reader);

        return data;
    }

    /// <summary>
    /// Returns an empty string when the file is absent, so callers cannot tell a missing file from
    /// an empty one.
    /// </summary>
    public static string LoadFromFile(string strFilename, bool bPersistent = true)
    {
        string strRead = string.Empty;
        string strPath = string.Empty;
        if(bPersistent)
        {
            strPath = Application.persistentDataPath;
        }
        else
        {
            strPath = Application.streamingAssetsPath;
        }
        
        string strFileUse = System.IO.Path.Combine(strPath, strFilename);

        FileInfo fi = new FileInfo(strFileUse);
        if (fi.Exists)
        {
            using (StreamReader sr = new StreamReader(strFileUse))
            {
                strRead = sr.ReadToEnd();

                sr.Close();
            }
        }

        return strRead;
    }

    /// <summary>
    /// Instantiates the plain dialog prefab, fills its text and callback, and moves it to the named
    /// layer. The instance is also kept in the static gd.
    /// </summary>
    public static GameDialog ShowMessageBox(string strHeaer, string strMessage, System.Action cbAction = null, string nLayer = "UI")
    {
        gd = MonoBehaviour.Instantiate(Resources.Load<GameDialog>("UI/dialog/" + "GameDialog"));
        gd.SetTextMessageManual(strHeaer, strMessage, cbAction);
        gd.ChangeLayers(LayerMask.NameToLayer(nLayer));
        return gd;
    }
    
    /// <summary>
    /// Unlike ShowMessageBox, this uses a local and leaves gd unchanged; the craft and check-box
    /// variants do the same.
    /// </summary>
    public static GameDialog ShowMessageBoxCANCEL_Lock(string strHeaer, string strMessage, System.Action cbAction, System.Action cbCancelAction = null, string nLayer = "UI")
    {
        var out_gd = MonoBehaviour.Instantiate(Resources.Load<GameDialog>("UI/dialog/" + "GameDialog_OK_CANCEL_Lock"));
        out_gd.SetTextMessage(strHeaer, cbAction, cbCancelAction, strMessage);
        out_gd.ChangeLayers(LayerMask.NameToLayer(nLayer));
        return out_gd;
    }
    
    public static GameDialog ShowMessageBoxCANCEL(string strHeaer, string strMessage, System.Action cbAction, System.Action cbCancelAction = null, string nLayer = "UI")
    {
        gd = MonoBehaviour.Instantiate(Resources.Load<GameDialog>("UI/dialog/" + "GameDialog_OK_CANCEL"));
        gd.SetTextMessage(strHeaer, cbAction, cbCancelAction, strMessage);
        gd.ChangeLayers(LayerMask.NameToLayer(nLayer));
        return gd;
    }

    /// <summary>
    /// Uses the same prefab as ShowMessageBoxCANCEL, then relabels the two buttons after the text
    /// is set.
    /// </summary>
    public static GameDialog ShowMessageBoxFreeBTName(string strHeaer, string strMessage, string strOkName, string strCancelName, System.Action cbAction, System.Action cbCancelAction, string nLayer = "UI")
    {
        gd = MonoBehaviour.Instantiate(Resources.Load<GameDialog>("UI/dialog/" + "GameDialog_OK_CANCEL"));
        gd.SetTextMessage(strHeaer, cbAction, cbCancelAction, strMessage);
        gd.SetButtonName(strOkName, strCancelName);
        gd.ChangeLayers(LayerMask.NameToLayer(nLayer));
        return gd;
    }

    public static GameDialog ShowMessageBoxCraftClaim(string strHeaer, string strMessage, int nNum, System.Action cbAction, System.Action cbCancelAction, string nLayer = "UI")
    {
        var out_gd = MonoBehaviour.Instantiate(Resources.Load<GameDialog>("UI/dialog/" + "GameDialog_OK_CANCEL_craft_claim"));
        // nNum is passed through to the dialog's diamond-cost setup.
        out_gd.SetTextMessageWithDiamondsUse(strHeaer, strMessage, nNum, cbAction, cbCancelAction);
        out_gd.ChangeLayers(LayerMask.NameToLayer(nLayer));
        return out_gd;
    }

    public static GameDialog ShowMessageBoxCheckBox(string strHeaer, System.Action cbAction, System.Action cbCancelAction
        , int nNumCheckBox, string CheckBox1msg, bool chk1Selected, System.Action<GameObject> cbCheckBox1
        , string CheckBox2msg, bool chk2Selected, System.Action<GameObject> cbCheckBox2
        , string CheckBox3msg = "", bool chk3Selected = false, System.Action<GameObject> cbCheckBox3 = null, string nLayer = "UI")
    {
        var out_gd = MonoBehaviour.Instantiate(Resources.Load<GameDialog>("UI/dialog/" + "GameDialog_OK_CANCEL_check_box"));

        // With exactly two boxes, the third slot is sent as empty, null and false whatever was
        // passed. Any other count forwards all three.
        if(nNumCheckBox == 2)
        {
            out_gd.SetTextMessageWithCheckBox(strHeaer, cbAction, cbCancelAction
                , nNumCheckBox, CheckBox1msg, cbCheckBox1, chk1Selected
                , CheckBox2msg, cbCheckBox2, chk2Selected
                , string.Empty, null, false);
        }
        else
        {
            out_gd.SetTextMessageWithCheckBox(strHeaer, cbAction, cbCancelAction
                , nNumCheckBox, CheckBox1msg, cbCheckBox1, chk1Selected
                , CheckBox2msg, cbCheckBox2, chk2Selected
                , CheckBox3msg, cbCheckBox3, chk3Selected);
        }
        
        out_gd.ChangeLayers(LayerMask.NameToLayer(nLayer));
        return out_gd;
    }

    public static GameDialog ShowGuildSellDialog()
    {
        // Only instantiates the prefab and stores it in gd; the caller must configure it. The
        // sell, buy and level-up methods below work the same way.
        gd = MonoBehaviour.Instantiate(Resources.Load<GameDialog>("UI/guild/" + "dialog_muti_sell_guild"));
        return gd;
    }

    public static GameDialog ShowSellDialog()
    {
        gd = MonoBehaviour.Instantiate(Resources.Load<GameDialog>("UI/shop/" + "dialog_muti_sell"));
        return gd;
    }

    public static GameDialog ShowBuyDialog()
    {
        gd = MonoBehaviour.Instantiate(Resources.Load<GameDialog>("UI/shop/" + "dialog_muti_buy"));
        return gd;
    }

    public static GameDialog ShowPlayerLevelUpBonus()
    {
        gd = MonoBehaviour.Instantiate(Resources.Load<GameDialog>("UI/dialog/" + "GameDialogPlayerLevelUp"));
        return gd;
    }

    public static GameDialog ShowPlayerVipLevelUpBonus()
    {
        gd = MonoBehaviour.Instantiate(Resources.Load<GameDialog>("UI/event/" + "VipAllItemShow"));
        return gd;
    }

    /// <summary>
    /// Lazily created by CorutineUse and then reused.
    /// </summary>
    private static MonoBehaviour m_CorutineManage = null;
    
    public static Color colorEnable = Color.white;
    /// <summary>
    /// Half-grey with half alpha for disabled items; colorNotSelected is the same grey but opaque.
    /// </summary>
    public static Color colorDisable = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    public static Color colorNotSelected = new Color(0.5f, 0.5f, 0.5f, 1.0f);
    
    /// <summary>
    /// Both factors stay 1 until CalScale overwrites them.
    /// </summary>
    private static float s_fScale = 1.0f;
    private static float s_fScaleY = 1.0f;

    /// <summary>
    /// Holds the most recent dialog from the Show methods that assign it, replacing the previous
    /// one.
    /// </summary>
    internal static GameDialog gd = null;

    /// <summary>
    /// Tints every SpriteRenderer on hip and its active children with cl. For text, the bottom-left
    /// colour takes cl, or with bTextOnlyAlpha only the top-left alpha changes.
    /// </summary>
    internal static void UpdateBtnSelected(GameObject hip, Color cl, bool bTextOnlyAlpha = false)
    {
        SpriteRenderer[] r = hip.GetComponentsInChildren<SpriteRenderer>();
        if (hip != null)
        {
            foreach (SpriteRenderer n in r)
            {
                n.color = cl;

            }
        }

        {
            TypogenicText[] txt = hip.GetComponentsInChildren<TypogenicText>();
            if (txt != null)
            {
                foreach (TypogenicText n in txt)
                {
                    if (!bTextOnlyAlpha)
                        n.ColorBottomLeft = cl;
                    else
                    {
                        Color alpha = n.ColorTopLeft;
                        alpha.a = cl.a;
                        n.ColorTopLeft = alpha;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Keeps each sprite's RGB and replaces only its alpha. Text gets fAlpha written into its
    /// top-left colour's alpha.
    /// </summary>
    internal static void UpdateBtnSelected(GameObject hip, float fAlpha = 1f)
    {
        SpriteRenderer[] r = hip.GetComponentsInChildren<SpriteRenderer>();
        Color cl;
        if (hip != null)
        {
            
            foreach (SpriteRenderer n in r)
            {
                cl = n.color;
                cl.a = fAlpha;
                
                n.color = cl;
            }
        }

        {
            TypogenicText[] txt = hip.GetComponentsInChildren<TypogenicText>();
            if (txt != null)
            {
                foreach (TypogenicText n in txt)
                {
                    n.ColorTopLeft.a = fAlpha;
                }
            }
        }
    }
    /// <summary>
    /// Sprites take cl in full. Text takes cl as its bottom-left colour while the top-left keeps
    /// its RGB and takes only cl's alpha.
    /// </summary>
    internal static void UpdateBtnSelected(HudInput hip, Color cl)
    {
        SpriteRenderer[] r = hip.GetComponentsInChildren<SpriteRenderer>();
        if (hip != null)
        {
            foreach (SpriteRenderer n in r)
            {
                n.color = cl;

            }
        }

        {
            TypogenicText[] txt = hip.GetComponentsInChildren<TypogenicText>();
            if (txt != null)
            {
                foreach (TypogenicText n in txt)
                {
                    Color c = n.ColorTopLeft;
                    c.a = cl.a;
                    n.ColorBottomLeft = cl;
                    n.ColorTopLeft = c;

                }
            }
        }
    }

    internal static string intToString(int n)
    {
        // Same grouping format as COMMA_NUM.
        return n.ToString("n0");
    }

    internal static void ChangeLayers(int nLayer, GameObject go)
    {
        // Sets the layer on go and, depth-first, on every descendant.
        ChangeLayersRecursively(go.transform, nLayer);
    }

    static void ChangeLayersRecursively(Transform trans, int nLayer)
    {
        trans.gameObject.layer = nLayer;
        foreach (Transform child in trans)
            ChangeLayersRecursively(child, nLayer);
    }

    //Get UI object
    public static HudInput GetBT(Transform t, string strName)
    {
        // Find takes a child name or path. If nothing matches, it returns null and GetComponent
        // throws.
        return t.Find(strName).GetComponent<HudInput>();
    }

    // check touch down
    public static bool IsTouchDown()
    {
        // With no touches, this falls back to the left mouse button being held. Otherwise only the
        // first touch is checked, and any phase but Ended counts as down.
        if (Input.touchCount == 0)
            return Input.GetMouseButton(0);
        
        Touch t1 = Input.GetTouch(0);
        return t1.phase != TouchPhase.Ended;
    }

    // check touch up
    public static bool IsTouchUp()
    {
        // Mouse release counts only on the frame it happens; for touch, it is the first touch's
        // Ended phase.
        if (Input.touchCount == 0)
            return Input.GetMouseButtonUp(0);

        Touch t1 = Input.GetTouch(0);
        return (t1.phase == TouchPhase.Ended);
    }

    public static Vector3 TouchPos
    {
        get
        {
            Vector3 v;

            // The mouse position, or else the first touch's position widened to Vector3 with z of
            // 0.
            if (Input.touchCount == 0)
            {
                v = Input.mousePosition;
            }
            else
            {
                Touch t1 = Input.GetTouch(0);
                v = t1.position;
            }

            return v;
        }
    }
    public static void PlayVibrate()
    {
        // Vibrates only when the game's vibrate option is on.
        if (GameOption.VIBRATE == true)
            Handheld.Vibrate();
    }

    internal static void ShowTextBuff(GameCharacter gCTarget, string strText)
    {
        // Same as the coloured overload, using white.
        ShowTextBuff(gCTarget, strText, Color.white);
    }

    internal static void ShowTextBuff(GameCharacter gCTarget, string strText, Color cl)
    {
        //Text3D
        Vector3 vPosTextUse = gCTarget.transform.position;

        // Random offsets of ±0.5 on x and z and 0.3–0.7 upward keep repeated texts on one
        // character from stacking exactly.
        vPosTextUse.x += UnityEngine.Random.Range(-0.5f, 0.5f);
        vPosTextUse.z += UnityEngine.Random.Range(-0.5f, 0.5f);
        vPosTextUse.y += UnityEngine.Random.Range(0.3f, 0.7f);

        if (m_BuffText == null)
        {
            // The "BuffText" prefab is loaded once and cached in m_BuffText for every later call.
            m_BuffText = (GameObject)Resources.Load("BuffText");
        }

        GameObject obj;

        obj = MonoBehaviour.Instantiate(m_BuffText, vPosTextUse, Quaternion.identity);
        // The colour is set before the text is appended.
        obj.GetComponent<GameText>().SetStartColor(cl);
        obj.GetComponent<GameText>().AppendText(strText);

    }

    /// <summary>
    /// Uses the given position as-is, with no random jitter.
    /// </summary>
    internal static void ShowTextBuff(Vector3 vPosTextUse, string strText, Color cl)
    {
        //Text3D

        if (m_BuffText == null)
        {
            m_BuffText = (GameObject)Resources.Load("BuffText");
        }

        GameObject obj;
        obj = MonoBehaviour.Instantiate(m_BuffText, vPosTextUse, Quaternion.identity);
        obj.GetComponent<GameText>().SetStartColor(cl);
        obj.GetComponent<GameText>().AppendText(strText);
    }


    static GameObject m_BuffText;

    /// <summary>
    /// Each TEXT overload returns the key itself when the lookup is empty, so untranslated keys
    /// stay visible. This one replaces every "%d", e.g. "Level %d" with 5 gives "Level 5".
    /// </summary>
    internal static string TEXT(string strKey, int numForReplace)
    {        
        string strRead = I2.Loc.ScriptLocalization.Get(strKey);

        if (strRead == string.Empty)
        {
            return strKey;
        }

        return strRead.Replace("%d", "" + numForReplace);
    }

    internal static string TEXT(string strKey, string strTeplace)
    {
        string strRead = I2.Loc.ScriptLocalization.Get(strKey);

        if (strRead == string.Empty)
        {
            return strKey;
        }

        return strRead.Replace("%d", strTeplace);
    }

    /// <summary>
    /// Replaces a caller-chosen token instead of "%d".
    /// </summary>
    internal static string TEXT(string strKey, string strK, string strTeplace)
    {
        string strRead = I2.Loc.ScriptLocalization.Get(strKey);

        if (strRead == string.Empty)
        {
            return strKey;
        }

        return strRead.Replace(strK, strTeplace);
    }

    internal static string TEXT(string strKey)
    {
        string strRead = I2.Loc.ScriptLocalization.Get(strKey);

        if (strRead == string.Empty)
        {
            return strKey;
        }

        return strRead;
    }

    internal static void ShowEffect(string strName, Vector3 vPos)
    {
        // Loads from the "skill_effect" asset bundle; if the asset is not found, nothing happens.
        GameObject t = ABLoader.Load("skill_effect", strName, typeof(GameObject)) as GameObject;
        if (t == null)
        {
            return;
        }

        GameObject goNew;

        goNew = GameObject.Instantiate<GameObject>(t, vPos, Quaternion.identity);

        // Adds a GameParticle only when the instance has neither effect component. The new object
        // is not returned.
        if (goNew.GetComponent<GameParticle>() == null && goNew.GetComponent<GameModelEffect>() == null)
        {
            goNew.AddComponent<GameParticle>();
        }
    }

    internal static void CalTimeUse(ref long startTick)
    {
        long endTick = System.DateTime.Now.Ticks;
        {
            // Ticks are 100 ns. Dividing by 10000 gives whole milliseconds, and then by 1000 gives
            // seconds, e.g. 25,000,000 ticks gives 2.5.
            float fTimeT = (endTick - startTick) / 10000L / 1000.0f;
            // Moving startTick to now makes successive calls measure consecutive intervals.
            startTick = endTick;
        }
    }

    internal static string CountTimeS(System.DateTime dateTarget, bool showHours = true)
    {
        // Now is converted to UTC, so dateTarget is compared as a UTC time.
        System.DateTime dateTimeNow = System.TimeZoneInfo.ConvertTimeToUtc(System.DateTime.Now);

        long l = dateTarget.Ticks - dateTimeNow.Ticks;
        System.TimeSpan ts = new System.TimeSpan(l);

        string strT = string.Empty;

        // A target at or before now gives "00:00:00", even when showHours is false.
        if(ts.TotalSeconds <= 0.0)
        {
            return "00:00:00";
        }

        if (showHours == true)
        {
            // Days are folded into hours and padded below 10 with no upper cap. For example, 1 day
            // 2:03:04 gives "26:03:04".
            if (ts.Hours + ts.Days * 24 < 10)
                strT += "0" + (ts.Hours + ts.Days * 24) + ":";
            else
                strT += (ts.Hours + ts.Days * 24) + ":";
        }
        // With showHours false, the hours are simply dropped: 1 h 5 m gives "05:00".
        strT += ts.Minutes.ToString("00") + ":";
        strT += ts.Seconds.ToString("00");

        return strT;
    }

    internal static void CountTime(TypogenicText textUpdate, System.DateTime dateTarget)
    {
        System.DateTime dateTimeNow = System.TimeZoneInfo.ConvertTimeToUtc(System.DateTime.Now);

        long l = dateTarget.Ticks - dateTimeNow.Ticks;
        System.TimeSpan ts = new System.TimeSpan(l);

        // If remaining time is less than 1 day, display hh:mm:ss
        // otherwise, display # of days

        string strT = "Time to refresh ";
        // Days < 1 also covers any negative span, so overdue targets reach the Expired branch.
        if (ts.Days < 1)
        {
            if(ts.TotalSeconds < 0.0)
            {
                textUpdate.ColorBottomLeft = Color.red;
                strT = "Expired";
            }
            else
            {
                textUpdate.ColorBottomLeft = Color.white;
                // TotalHours truncated is 0–23 here, unpadded, with spaced colons.
                strT += (int)ts.TotalHours + " : ";
                strT += ts.Minutes.ToString("00") + " : ";
                strT += ts.Seconds.ToString("00");
            }
        }
        else
        {
			// This branch leaves the text colour as it was.
			strT += ts.Days + " Days";
        }
        textUpdate.Text = strT;
    }

    internal static void CountTime(TypogenicText textUpdate, TimeSpan ts, string strDone = "00:00:00")
    {
        // Cleared first because the lines below append to Text.
        textUpdate.Text = string.Empty;
        // Only a negative span shows strDone; exactly zero shows "0:00:00".
        if(ts.TotalSeconds < 0.0)
        {
            textUpdate.ColorBottomLeft = Color.white;
            textUpdate.Text = strDone;
        }
        else
        {
            textUpdate.ColorBottomLeft = Color.white;
            // Hours include days and are unpadded, e.g. 90 minutes gives "1:30:00".
            textUpdate.Text += (ts.Hours + ts.Days * 24) + ":";
            textUpdate.Text += ts.Minutes.ToString("00") + ":";
            textUpdate.Text += ts.Seconds.ToString("00");
        }

    }
    internal static void AddByte(List<byte> bArr, int nUm)
    {
        byte[] b;

        // Appends the 4 bytes of the int in the platform's byte order.
        b = BitConverter.GetBytes(nUm);

        bArr.AddRange(b);

        b = null;
    }

    internal static void AddByte(List<byte> bArr, float nUm)
    {
        byte[] b;

        // Appends the 4 bytes of the float in the platform's byte order.
        b = BitConverter.GetBytes(nUm);

        bArr.AddRange(b);

        b = null;
    }

    internal static void AddByte(List<byte> bArr, bool nUm)
    {
        byte[] b;

        // A bool becomes a single byte.
        b = BitConverter.GetBytes(nUm);
        bArr.AddRange(b);

        b = null;
    }

    internal static string EscapeString(string strUse)
    {
        // EscapeURL encodes spaces as '+', which are rewritten as %20; a literal '+' is already
        // encoded as %2B and stays untouched.
        return WWW.EscapeURL(strUse).Replace("+", "%20");
    }

    internal static string UnEscapeString(string strUse)
    {
        // %20 is turned back into '+' before unescaping, mirroring EscapeString.
        strUse = strUse.Replace("%20", "+");
        return WWW.UnEscapeURL(strUse);
    }

    /// <summary>
    /// Returns "Android", "iOS", or an empty string on any other platform, including the editor.
    /// </summary>
    internal static string DeviceName()
    {
        string strDevicePlatform = string.Empty;
        if (Application.platform == RuntimePlatform.Android)
        {
            strDevicePlatform = "Android";
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            strDevicePlatform = "iOS";
        }

        return strDevicePlatform;
    }

    internal static void LOG(string strLog)
    {
        Debug.Log(strLog);
    }

    internal static void SetDefaultLang()
    {
        // Sets the language option to index 0.
        OptionSetting.SetLanguage(0);
    }
}
/// <summary>
/// A MonoBehaviour subclass with no members beyond an explicit public parameterless constructor.
/// </summary>
public class GameMono : MonoBehaviour
{
	public GameMono(){}
}
