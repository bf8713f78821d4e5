/*
 * Keeps a single, process-wide table of loaded Unity AssetBundles keyed by bundle name, and
 * decides which remote bundle files need downloading by comparing version strings.
 * PrepareCurrentFileList merges the asset list shipped in StreamingAssets with a locally saved
 * list into m_lstFileUpdated. AddLoadURL then queues URLs and CRCs into the parallel lstURL and
 * lstCRC lists, and StartLoad or StartLoadZip drains that queue in a coroutine, setting bIsReady
 * when it finishes without error. The Load, LoadFromBundle, LoadAsync and InstFromAssetBundleAsync
 * methods then read assets out of m_lstBundle, opening bundle files from persistent or streaming
 * storage on demand. All state is static, so every scene shares one queue and one bundle table.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System.IO;

using CI.HttpClient;

using LitJson;

public class ABLoader
{
    public static MonoBehaviour mono;

    /// <summary>
    /// Fraction from 0 to 1 of the file currently downloading; the download loops reset it to 0 for
    /// each new file, and TotalProgress clamps it to 1 before using it.
    /// </summary>
    static float progress = 0;

    /// <summary>
    /// Queue length captured when StartLoad or StartLoadZip begins; TotalProgress divides by it, so
    /// it must not be zero when used there.
    /// </summary>
    static int loadCount = 0;

    /// <summary>
    /// lstURL and lstCRC are parallel queues: index 0 of each is the item being downloaded, and
    /// every add or removal is done on both together so that a URL and its CRC string stay at the
    /// same index.
    /// </summary>
    static List<string> lstURL = new List<string>();

    static List<string> lstCRC = new List<string>();

    /// <summary>
    /// Copies of the queue head; verCurLoad holds the expected CRC as a decimal string, the same
    /// form AddLoadURL stores.
    /// </summary>
    static string urlCurLoad = string.Empty;

    static string verCurLoad = string.Empty;

    static ABLoader mInstance = null;

    /// <summary>
    /// A key mapped to null means a load is still in progress (InstFromAssetBundleAsync inserts
    /// such a placeholder); Load and CloseAllAsset skip null values, while IsHaveAsset still
    /// reports the key as present.
    /// </summary>
    static Dictionary<string, AssetBundle> m_lstBundle = new Dictionary<string, AssetBundle>();

    /// <summary>
    /// Becomes true only when a download queue finishes with no recorded error, or when
    /// StartLoadZip finds nothing to download. While it is false, the Load overloads try Resources
    /// first, and LoadAll and Unload do nothing.
    /// </summary>
    static bool bIsReady = false;

    /// <summary>
    /// Rebuilt from m_lstFileUpdated after each saved download and written out as assetList.json.
    /// </summary>
    static JsonData m_jsLoaded = null;
    static Dictionary<string, string> m_lstFileNew = new Dictionary<string, string>();
    /// <summary>
    /// Maps a bundle key to a version string. A trailing "N" marks a key whose version in the
    /// locally saved list differs from the StreamingAssets list, and an empty value marks a key
    /// first seen in AddLoadURL.
    /// </summary>
    static Dictionary<string, string> m_lstFileUpdated = new Dictionary<string, string>();

    /// <summary>
    /// Coroutine that must finish before AddLoadURL is called, because AddLoadURL reads the map
    /// filled here. The StreamingAssets list is read first and the local list is then laid over it.
    /// For example, if the streaming list has ui=100 and the local list has ui=120, the entry
    /// becomes "120N"; if the local list has ui=100, it stays "100"; and a key fx=7 that appears
    /// only locally is added as "7".
    /// </summary>
    public static IEnumerator PrepareCurrentFileList()
    {
        if (m_lstFileUpdated == null)
            m_lstFileUpdated = new Dictionary<string, string>();

        m_lstFileUpdated.Clear();

        string strUse = "file:///" + Path.Combine(Application.streamingAssetsPath, "assetlist.json");

        if (Application.platform == RuntimePlatform.Android)
        {
            strUse = Path.Combine(Application.streamingAssetsPath, "assetlist.json");     
        }
        WWW w = new WWW(strUse);
        // Polls once per frame until the read completes; nothing after this runs before the text
        // is available.
        while (!w.isDone)
            yield return null;

        string strDat = w.text;

        w.Dispose();
        w = null;

        // Empty text leaves the map empty at this stage. A key repeated within this list makes
        // Dictionary.Add throw.
        if (!strDat.Equals(string.Empty))
        {
            JsonReader reader = new JsonReader(strDat);
            JsonData jsLoaded = JsonMapper.ToObject(reader);

            for (int i = 0; i < jsLoaded.Count; i++)
            {
                JsonData data = jsLoaded[i];

                string strKey = data["key"].ToString();
                string strVer = data["val"].ToString();

                m_lstFileUpdated.Add(strKey, strVer);
            }
        }

        // The second list is the one DownloadAndCacheZip writes, so it carries the versions of
        // files already downloaded on this device.
        strDat = GameUtil.LoadFromFile("assetList.json", true);

        if (!strDat.Equals(string.Empty))
        {
            JsonReader reader = new JsonReader(strDat);
            JsonData jsLoaded = JsonMapper.ToObject(reader);

            for (int i = 0; i < jsLoaded.Count; i++)
            {
                JsonData data = jsLoaded[i];

                string strKey = data["key"].ToString();
                string strVer = data["val"].ToString();

                if (m_lstFileUpdated.ContainsKey(strKey))
                {
                    string strVerUpdate = m_lstFileUpdated[strKey];
                    // A differing version keeps the local value and tags it with "N", so
                    // AddLoadURL knows to check the file on disk.
                    if (!strVerUpdate.Equals(strVer))
                    {
                        m_lstFileUpdated[strKey] = strVer + "N";
                    }
                }
                else
                {
                    m_lstFileUpdated.Add(strKey, strVer);
                }
            }
        }
    }

    /// <summary>
    /// Takes the bundle key from the last URL segment, up to the first dot, so "a/b/ui_main.bin"
    /// gives "ui_main". Returns true when the URL was queued. For a key marked "N", the file is
    /// queued only if GameUtil.IsFileNewest reports false. Any key whose stored version differs
    /// from the CRC is queued regardless: stored "100" with crc 120 is queued, while stored "120N"
    /// with crc 120 is queued only when the local file check fails.
    /// </summary>
    public static bool AddLoadURL(string url, int ver, uint crc)
    {
        string[] key = url.Split('/');
        string[] name= key[key.Length - 1].Split('.');

        if (m_lstFileUpdated.ContainsKey(name[0]))
        {
            string verSave = m_lstFileUpdated[name[0]];
            bool bNew = verSave.Contains("N");
            verSave = verSave.Replace("N", string.Empty);

            string strLocalPath = Path.Combine(Application.persistentDataPath, name[0]);
            bool bLocalFile = false;

            bLocalFile = GameUtil.IsFileNewest(name[0], crc, true);

            if ((bNew && !bLocalFile) || (!verSave.Equals(string.Empty + crc)))
            {
                lstURL.Add(url);
                lstCRC.Add(string.Empty + crc);
                return true;
            }
        }
        else
        {
            // An unknown key is recorded with an empty version and always queued.
            m_lstFileUpdated.Add(name[0], string.Empty);

            lstURL.Add(url);
            lstCRC.Add(string.Empty + crc);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Uses Unity's download cache. An empty queue starts nothing and leaves bIsReady unchanged; mb
    /// only hosts the coroutine.
    /// </summary>
    public static void StartLoad(MonoBehaviour mb)
    {
        if (lstURL.Count > 0)
        {
            loadCount = lstURL.Count;
            urlCurLoad = lstURL[0];
            verCurLoad = lstCRC[0];

            mb.StartCoroutine(DownloadAndCache());
        }
    }

    /// <summary>
    /// Downloads raw files and saves them through GameUtil. Unlike StartLoad, an empty queue marks
    /// the loader ready at once.
    /// </summary>
    public static void StartLoadZip(MonoBehaviour mb)
    {
        if (lstURL.Count > 0)
        {
            loadCount = lstURL.Count;
            urlCurLoad = lstURL[0];
            verCurLoad = lstCRC[0];

            mb.StartCoroutine(DownloadAndCacheZip());
        }
        else
        {
            bIsReady = true;
        }
    }

    public static float CurrentProgress()
    {
        return progress;
    }

    /// <summary>
    /// Counts finished files plus the fraction of the current one. For example, with loadCount 4,
    /// lstURL.Count 3 (one done, one in progress at index 0) and progress 0.5, the result is
    /// (4-3+0.5)/4 = 0.375. The value is clamped to the range 0 to 1, and 0 is returned before any
    /// load has started.
    /// </summary>
    public static float TotalProgress()
    {
        if (loadCount > 0)
        {
            if (progress > 1f) progress = 1;

            float val = ((float)(loadCount - lstURL.Count) + progress) / (float)loadCount;

            if (val > 1f) val = 1f;
            if (val <= 0f) val = 0f;

            return val;
        }
        return 0.0f;
    }

    void Update()
    {
    }

    public static void DebugGUI()
    {
    }

    /// <summary>
    /// Coroutine that takes items from the head of the queue one at a time. Each item is fetched
    /// over HTTP with streamed chunks, its CRC is checked, and it is saved. On success, the whole
    /// version map is written to assetList.json and the item is popped. A retry leaves the head
    /// item in place, so the same URL is tried again on the next pass.
    /// </summary>
    static IEnumerator DownloadAndCacheZip()
    {
        // nRetry counts failures of the current item and is reset after each success. A retry is
        // granted while nRetry <= nMaxRetry: failures at 0, 1, 2 and 3 each retry and raise it to
        // 4, and the fifth failure goes straight to the byte checks with whatever data arrived.
        int nRetry = 0;
        int nMaxRetry = 3;
        bool bNeedRetry = false;

        string strError = string.Empty;

        while (lstURL.Count > 0)
        {
            urlCurLoad = lstURL[0];
            verCurLoad = lstCRC[0];
            string[] strUseKey = urlCurLoad.Split('/');
            string[] strUseKey2 = strUseKey[strUseKey.Length - 1].Split('.');

            HttpClient client = new HttpClient();
            
            int nTimeoutMilis = 60000;
            client.Timeout = nTimeoutMilis;

            bool bFinish = false;

            HttpResponseMessage<byte[]> hRes = null;
            List<byte> allContent = new List<byte>();

            bNeedRetry = false;

            System.DateTime ConnectingTime = System.DateTime.Now;

            // With StreamResponseContent, the callback fires once per received chunk. Each call
            // appends its bytes to allContent, and bFinish is set once PercentageComplete reaches
            // 100 or an exception arrives.
            client.GetByteArray(new System.Uri(urlCurLoad), HttpCompletionOption.StreamResponseContent, (r) =>
            {
                hRes = r;
                if(r.Exception != null)
                {
                    Debug.Log("DownloadAndCacheZip r =  " + r.Exception);
                    if(nRetry <= nMaxRetry)
                    {
                        nRetry += 1;
                        bNeedRetry = true;
                        r = null;

                        bFinish = true;
                    }
                    else
                    {
                        r = null;
                        bFinish = true;
                    }
                }
                else
                {
                    // Reset on every chunk, so the timeout below measures time since the last data
                    // arrived rather than total download time.
                    ConnectingTime = System.DateTime.Now;

                    allContent.AddRange(r.Data);
                    if (hRes.PercentageComplete >= 100)
                    {
                        bFinish = true;
                        r = null;
                    }
                }
            });

            progress = 0f;
            // Waits one frame per pass, mirroring the response percentage into progress until the
            // callback or the timeout ends the wait.
            while (!bFinish)
            {
                if (hRes != null)
                {
                    progress = hRes.PercentageComplete / 100.0f;
                }
                else
                {
                    progress = 0f;
                }

                if (System.DateTime.Now.Subtract(ConnectingTime).TotalMilliseconds > nTimeoutMilis)
                {
                    if(nRetry <= nMaxRetry)
                    {
                        nRetry += 1;
                        bNeedRetry = true;
                    }

                    bFinish = true;
                    break;
                }

                yield return new WaitForEndOfFrame();
            }

            // Aborts whether the transfer finished or timed out, so no client is left running into
            // the next item.
            client.Abort();

            hRes = null;

            if(!bNeedRetry)
            {
                string[] strUse = urlCurLoad.Split('/');
                string strFilePath = strUse[strUse.Length - 1];
                byte[] byteLaoded = allContent.ToArray();
                
                // An empty body records the file name, drops the item and leaves the loop. The
                // remaining items are then cleared in the error branch below, so one empty file
                // stops the whole batch.
                if(byteLaoded.Length == 0)
                {
                    strError = strError + strFilePath + "\n";
                    lstURL.RemoveAt(0);
                    lstCRC.RemoveAt(0);
                    break;
                }

                // The CRC is compared as a decimal string against the value AddLoadURL stored, so
                // both sides must be formatted the same way.
                uint c = CRC32.CountCrc(byteLaoded);

                if (!verCurLoad.Equals(string.Empty + c))
                {
                    strError = strError + " CRC Error " + strFilePath + "\n";
                    Debug.Log(strError);

                    lstURL.RemoveAt(0);
                    lstCRC.RemoveAt(0);

                    break;
                }

                // "ui_main.bin" becomes "ui_main", the same key AddLoadURL derived, so the saved
                // file and the map entry line up.
                string strFileKey = strFilePath.Replace(".bin", string.Empty);

                GameUtil.SaveToFile(byteLaoded, strFileKey, true);
                m_lstFileUpdated[strFileKey] = verCurLoad;

                m_jsLoaded = new JsonData();

                // The map is enumerated through IDictionary to get DictionaryEntry items. Every
                // entry is written as a key/val object, the format PrepareCurrentFileList reads,
                // including entries that still carry "N" or an empty version.
                foreach (System.Collections.DictionaryEntry kvp in (IDictionary)m_lstFileUpdated)
                {
                    string strVer = kvp.Value.ToString();
                    string strKey = kvp.Key.ToString();
                    JsonData data = new JsonData();
                    data["key"] = strKey;
                    data["val"] = strVer;

                    m_jsLoaded.Add(data);
                }

                GameUtil.SaveToFile(m_jsLoaded.ToJson(), "assetList.json", true);

                lstURL.RemoveAt(0);
                lstCRC.RemoveAt(0);

                nRetry = 0;
            }
        }

        // Any recorded error clears both queues and shows a message box whose callback sends the
        // game to SceneTitle; bIsReady stays false in that case.
        if (!strError.Equals(string.Empty))
        {
            lstURL.Clear();
            lstCRC.Clear();

            GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_download_error") + "\n" + strError, () =>
            {
                SceneManage.SetNextSceneName("SceneTitle");
            }, "UI_12");
        }
        else
        {
            bIsReady = true;
        }
    }

    /// <summary>
    /// Loads bundles through Unity's versioned cache. The CRC string is parsed as an unsigned
    /// value and its bits are used as the int cache version.
    /// </summary>
    static IEnumerator DownloadAndCache()
    {
        // Bundles from LoadFromCacheOrDownload can only be used once the cache reports ready.
        while (!Caching.ready)
        {
            yield return null;
        }

        while (lstURL.Count > 0)
        {
            // Appends the current ticks as a query string. The key is still taken from the last
            // path segment up to its first dot, so "ui_main.bin?timestamp=…" still yields
            // "ui_main".
            urlCurLoad = lstURL[0] + "?timestamp=" + System.DateTime.Now.Ticks;
            verCurLoad = lstCRC[0];
            string[] strUseKey = urlCurLoad.Split('/');
            string[] strUseKey2 = strUseKey[strUseKey.Length - 1].Split('.');

            // A bundle already in the table is popped without downloading.
            if (m_lstBundle.ContainsKey(strUseKey2[0]))
            {
                lstURL.RemoveAt(0);
                lstCRC.RemoveAt(0);
            }
            else
            {
                using (WWW www = WWW.LoadFromCacheOrDownload(urlCurLoad, unchecked((int)uint.Parse(verCurLoad))))
                {
                    progress = 0;

                    while (!www.isDone)
                    {
                        progress = www.progress;
                        yield return null;
                    }

                    // On error the coroutine ends with the item still queued and bIsReady
                    // unchanged.
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        yield break;
                    }

                    if (www.assetBundle == null && !string.IsNullOrEmpty(www.error))
                    {
                        yield return true;
                    }

                    // Add cannot collide here, since the key's absence was checked above.
                    m_lstBundle.Add(strUseKey2[0], www.assetBundle);

                    lstURL.RemoveAt(0);
                    lstCRC.RemoveAt(0);

                    progress = 0;

                    www.Dispose();
                }
            }
        }

        bIsReady = true;
    }

    public static Object Load(string dir)
    {
        return Load(dir, typeof(Object));
    }

    /// <summary>
    /// Returns null until ready. An unregistered name makes the indexer throw KeyNotFoundException.
    /// </summary>
    public static Object[] LoadAll(string strBundleName)
    {
        if (!IsReady())
        {
            return null;
        }

        AssetBundle bundle = m_lstBundle[strBundleName];

        return bundle.LoadAllAssets();
    }

    /// <summary>
    /// Null placeholder entries are left in place. The default true also destroys objects already
    /// loaded from the bundle.
    /// </summary>
    public static void Unload(string strBundleName, bool bForceDeleteObj = true)
    {
        if (!IsReady())
        {
            return;
        }

        if (m_lstBundle.ContainsKey(strBundleName))
        {
            AssetBundle bundle = m_lstBundle[strBundleName];
     
            if (bundle != null)
            {
                m_lstBundle[strBundleName] = null;

                bundle.Unload(bForceDeleteObj);

                m_lstBundle.Remove(strBundleName);
            }
        }
    }

    /// <summary>
    /// Without bForceAll, the listed shared bundles stay loaded. Keys are collected and removed
    /// after the loop because changing a Dictionary while enumerating it throws. Null entries are
    /// not kept, so they are removed as well.
    /// </summary>
    public static void UnloadAll(bool bForceAll = false)
    {
        IDictionary idc = m_lstBundle;
        List<string> strList = new List<string>();

        foreach (System.Collections.DictionaryEntry kvp in idc)
        {
            string strDat = kvp.Key.ToString();

            if (!bForceAll)
            {
                if(strDat.Equals("characterlist"))
                {
                    continue;
                }
                else if(strDat.Equals("skill_icon"))
                {
                    continue;
                }
                else if (strDat.Equals("item_icon"))
                {
                    continue;
                }
                else if(strDat.Equals("sound_effect"))
                {
                    continue;
                }
                else if (strDat.Equals("skill_effect"))
                {
                    continue;
                }
                else if (strDat.Equals("skill_cam"))
                {
                    continue;
                }
                else if (strDat.Equals("queue_icon"))
                {
                    continue;
                }
                else if(strDat.Equals("tutorial"))
                {
                    continue;
                }
            }

            strList.Add(kvp.Key.ToString());

            AssetBundle bundle = (AssetBundle)kvp.Value;
            if (bundle != null)
            {
                bundle.Unload(true);
            }
        }
        for (int i = 0; i < strList.Count; i++)
        {
            m_lstBundle.Remove(strList[i]);
        }
        if (bForceAll)
        {
            m_lstBundle.Clear();
        }
    }

    /// <summary>
    /// Also true for a null placeholder, so a true result does not mean the bundle can be read yet.
    /// </summary>
    public static bool IsHaveAsset(string strBundleName)
    {
        if (m_lstBundle == null)
            return false;

        return m_lstBundle.ContainsKey(strBundleName);
    }

    /// <summary>
    /// Coroutine that looks for the file first under persistent storage by exact name, then by the
    /// lower-case name (which also becomes the table key), and then in StreamingAssets. ac runs
    /// when the bundle is already loaded or loads successfully. acError runs on failure; without
    /// it, a message box forcing logout is shown, but only when GameUtil.gd is null.
    /// </summary>
    public static IEnumerator PrepareAssetBundleFromFileCompress(string strBundleName, System.Action ac = null, System.Action acError = null)
    {
        bool bLoad = true;

        // A key mapped to null counts as not loaded and is read again.
        if (m_lstBundle.ContainsKey(strBundleName))
        {
            if (m_lstBundle[strBundleName] != null)
            {
                bLoad = false;

                if (ac != null)
                {
                    ac.Invoke();
                }
            }
        }

        if (bLoad)
        {
            float fTime =  Time.time;
            string strFilePathLoad = string.Empty;
            string strFullPath = "file:///";
            if (GameUtil.IsHaveFile(strBundleName, true))
            {

                strFilePathLoad = System.IO.Path.Combine(Application.persistentDataPath, strBundleName);
                strFullPath += strFilePathLoad;

            }
            else if (GameUtil.IsHaveFile(strBundleName.ToLower(), true))
            {
                strBundleName = strBundleName.ToLower();
                strFilePathLoad = System.IO.Path.Combine(Application.persistentDataPath, strBundleName);
                strFullPath += strFilePathLoad;
            }
            else
            {
                strFilePathLoad = Path.Combine(Application.streamingAssetsPath, strBundleName);
                if (Application.platform == RuntimePlatform.Android)
                {
                    strFullPath = strFilePathLoad;
                }
                else
                {
                    strFullPath += strFilePathLoad;
                }
            }

            WWW w = new WWW(strFullPath);
            while (!w.isDone)
                yield return null;

            string[] strUse = strFilePathLoad.Split('/');
            string strFilePath = strUse[strUse.Length - 1];

            // Either an empty body or a failed bundle decode counts as failure, and nothing is
            // stored in the table.
            if (w.bytes.Length == 0 || w.assetBundle == null)
            {
                if (acError != null)
                    acError();
                else
                {
                    if (GameUtil.gd == null)
                    {
                        GameUtil.ShowMessageBox(GameUtil.TEXT(GameUtil.TEXT("ERROR")), GameUtil.TEXT("alert_download_error") + "\n" + strFilePath, () =>
                        {
                            CallService.Use().ForceLogOut();
                        }, "UI_12");
                    }
                }

                w.Dispose();
                w = null;
            }
            else
            {
                // The indexer adds the key or overwrites a null placeholder, which Add would
                // refuse.
                m_lstBundle[strBundleName] = w.assetBundle;

                w.Dispose();
                w = null;

                if (ac != null)
                {
                    ac.Invoke();
                }
            }

            float fTimeUse = Time.time - fTime;

        }
    }

    /// <summary>
    /// Returns a WWW that may still be in progress for the caller to poll, using the same path
    /// lookup as the coroutine version; it returns null if the key is already present, even as a
    /// placeholder. The caller then passes it to SetAsset, and the file may have been found under
    /// the lower-case name.
    /// </summary>
    public static WWW PrepareAssetBundleFromFileCompressSync(string strBundleName)
    {
        if (!m_lstBundle.ContainsKey(strBundleName))
        {
            string strFilePathLoad = string.Empty;
            string strFullPath = "file:///";
            if (GameUtil.IsHaveFile(strBundleName, true))
            {
                
                strFilePathLoad = System.IO.Path.Combine(Application.persistentDataPath, strBundleName);
                strFullPath += strFilePathLoad;
                
            }
            else if (GameUtil.IsHaveFile(strBundleName.ToLower(), true))
            {
                strBundleName = strBundleName.ToLower();
                strFilePathLoad = System.IO.Path.Combine(Application.persistentDataPath, strBundleName);
                strFullPath += strFilePathLoad;
            }
            else
            {
                strFilePathLoad = Path.Combine(Application.streamingAssetsPath, strBundleName);
                if (Application.platform == RuntimePlatform.Android)
                {
                    strFullPath = strFilePathLoad;
                }
                else
                {
                    strFullPath += strFilePathLoad;
                }
            }
            WWW w = new WWW(strFullPath);
            return w;

        }

        return null;
    }

    /// <summary>
    /// Add throws if the name is already registered. The WWW is disposed after its bundle is taken,
    /// so the caller must not use it afterwards.
    /// </summary>
    public static void SetAsset(string strBundleName, WWW wLoaded)
    {
        m_lstBundle.Add(strBundleName, wLoaded.assetBundle);

        wLoaded.Dispose();
        wLoaded = null;
    }

    public static void SetAsset(string strBundleName, AssetBundle assetBundle)
    {
        m_lstBundle.Add(strBundleName, assetBundle);
    }

    /// <summary>
    /// Before the loader is ready, Resources is tried first with the full path. Bundles are
    /// searched by the last path segment only, so "ui/icons/star" looks up "star" in the bundle but
    /// "ui/icons/star" in Resources. Once ready, Resources is only a fallback when the bundle lacks
    /// the asset. A missing bundle returns null with no fallback.
    /// </summary>
    public static Object Load(string strBundleName, string strAssetName, System.Type type)
    {
        Object objRet = null;

        if (!IsReady())
        {
            objRet = Resources.Load(strAssetName, type);
            if (objRet != null)
            {
                return objRet;
            }
        }

        if(strAssetName.Equals(string.Empty))
        {
            return null;
        }

        string[] strUse = strAssetName.Split('/');

        if (m_lstBundle.Count <= 0)
        {
            return null;
        }

        if(!m_lstBundle.ContainsKey(strBundleName))
        {
            return null;
        }

        objRet = m_lstBundle[strBundleName].LoadAsset(strUse[strUse.Length - 1], type);

        if (objRet == null)
        {
            objRet = Resources.Load(strAssetName, type);
        }

        return objRet;
    }

    /// <summary>
    /// Opens the bundle synchronously, from persistent storage only; there is no StreamingAssets
    /// fallback here, so a file absent from persistent storage returns null.
    /// </summary>
    public static Object LoadFromBundle(string strBundleName, string strAssetName, System.Type type)
    {
        Object objRet = null;

        // only bundle and asset file
        string[] strUse = strAssetName.Split('/');

        if (strAssetName.Equals(string.Empty) || strBundleName.Equals(string.Empty))
        {
            return null;
        }

        if (!IsHaveAsset(strBundleName))
        {
            // The loading flag is cleared again on every exit from this block.
            SceneManage.m_bShowLoaing = true;

            string strFilePathLoad = string.Empty;
            if (GameUtil.IsHaveFile(strBundleName, true))
            {

                strFilePathLoad = System.IO.Path.Combine(Application.persistentDataPath, strBundleName);
            }
            else if (GameUtil.IsHaveFile(strBundleName.ToLower(), true))
            {
                strBundleName = strBundleName.ToLower();
                strFilePathLoad = System.IO.Path.Combine(Application.persistentDataPath, strBundleName);
            }
            else
            {
                SceneManage.m_bShowLoaing = false;
                return null;
            }

            // AssetBundle.LoadFromFile blocks the calling frame until the bundle is open.
            AssetBundle bundle = AssetBundle.LoadFromFile(strFilePathLoad);

            if (bundle == null)
            {
                SceneManage.m_bShowLoaing = false;
                return null;
            }

            SetAsset(strBundleName, bundle);

            SceneManage.m_bShowLoaing = false;
        }

        if (m_lstBundle.Count <= 0)
        {
            return null;
        }

        if (!m_lstBundle.ContainsKey(strBundleName))
        {
            return null;
        }

        objRet = m_lstBundle[strBundleName].LoadAsset(strUse[strUse.Length - 1], type);

        return objRet;
    }

    /// <summary>
    /// Starts an asynchronous load by the last path segment. It returns null when the asset name is
    /// empty or the bundle is not registered.
    /// </summary>
    public static AssetBundleRequest LoadAsync(string strBundleName, string strAssetName, System.Type type)
    {
        // only bundle and asset file
        string[] strUse = strAssetName.Split('/');

        if (strAssetName.Equals(string.Empty) || !m_lstBundle.ContainsKey(strBundleName))
        {
            return null;
        }

        return m_lstBundle[strBundleName].LoadAssetAsync(strUse[strUse.Length - 1], type);
    }

    /// <summary>
    /// The first caller for a bundle inserts a null placeholder, so concurrent callers wait in the
    /// loop below instead of opening the file again. The file is found in the same order as
    /// PrepareAssetBundleFromFileCompress. The asset is then loaded asynchronously by its last path
    /// segment, instantiated, and passed to acReturn with nTag.
    /// </summary>
    public static IEnumerator InstFromAssetBundleAsync(string strBundleName, string strAssetName, System.Action<GameObject, int> acReturn, int nTag = 0, System.Action<string> acModelError = null)
    {
        float fTimeStart = Time.realtimeSinceStartup;

        string[] strUse = strAssetName.Split('/');

        if (!m_lstBundle.ContainsKey(strBundleName))
        {
            m_lstBundle.Add(strBundleName, null);

            string strFilePathLoad = string.Empty;
            string strFullPath = "file:///";
            if (GameUtil.IsHaveFile(strBundleName, true))
            {
                strFilePathLoad = System.IO.Path.Combine(Application.persistentDataPath, strBundleName);
                strFullPath += strFilePathLoad;
            }
            else if (GameUtil.IsHaveFile(strBundleName.ToLower(), true))
            {
                strBundleName = strBundleName.ToLower();
                strFilePathLoad = System.IO.Path.Combine(Application.persistentDataPath, strBundleName);
                strFullPath += strFilePathLoad;
            }
            else
            {
                strFilePathLoad = Path.Combine(Application.streamingAssetsPath, strBundleName);
                if (Application.platform == RuntimePlatform.Android)
                {
                    strFullPath = strFilePathLoad;
                }
                else
                {
                    strFullPath += strFilePathLoad;
                }
            }

            WWW w = new WWW(strFullPath);
            if (w != null)
            {
                while (!w.isDone)
                    yield return new WaitForEndOfFrame();

                string strFilePath = strUse[strUse.Length - 1];

                if (w.bytes.Length == 0 || w.assetBundle == null)
                {
                    // On failure the resource flag is cleared, and either acModelError runs or a
                    // message box forcing logout is shown.
                    SceneManage.m_bLoadResource = false;

                    if (acModelError != null)
                    {
                        acModelError(strFilePath);
                        // The placeholder is removed on failure, so later calls for the same
                        // bundle do not wait at the loop below.
                        m_lstBundle.Remove(strBundleName);
                    }
                    else
                    {
                        m_lstBundle.Remove(strBundleName);
                        GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_download_error_zero_byte") + "\n" + strFilePath, () =>
                        {
                            CallService.Use().ForceLogOut();
                        }, "UI_12");
                    }
                }
                else
                {
                    m_lstBundle[strBundleName] = w.assetBundle;
                }

                w.Dispose();
                w = null;
            }
            else
            {
                if (acModelError != null)
                {
                    acModelError(strUse[strUse.Length - 1]);
                    m_lstBundle.Remove(strBundleName);
                }
                else
                {
                    SceneManage.m_bLoadResource = false;
                    GameUtil.ShowMessageBox(GameUtil.TEXT("ERROR"), GameUtil.TEXT("alert_download_error") + strUse[strUse.Length - 1], () =>
                    {
                        CallService.Use().ForceLogOut();
                    }, "UI_12");
                }
            }
        }

        // Waits one frame at a time while another call's placeholder is still null. The loop ends
        // when the bundle is filled in or when the entry is removed by a failed load.
        while (m_lstBundle.ContainsKey(strBundleName))
        {
            if (m_lstBundle[strBundleName] == null)
            {
                yield return null;
            }
            else
            {
                break;
            }
        }

        // A missing entry means the load failed, either in this call or in another one that shared
        // the placeholder.
        if (!m_lstBundle.ContainsKey(strBundleName))
        {
            if (acModelError != null)
                acModelError(strUse[strUse.Length - 1]);
            yield break;
        }

        AssetBundleRequest asR = m_lstBundle[strBundleName].LoadAssetAsync(strUse[strUse.Length - 1]);

        while (!asR.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        // A null asset ends without calling acReturn. A non-GameObject asset makes the cast throw
        // InvalidCastException.
        if (asR.asset != null)
        {
            GameObject objCreated = (GameObject)Object.Instantiate(asR.asset);
            acReturn(objCreated, nTag);
        }
        
        float fUseTime = Time.realtimeSinceStartup - fTimeStart;

        SceneManage.SetDebug(strBundleName + " Load Time " + fUseTime);
    }

    // Using Many/All Set Aasset bundle
    public static Object Load(string dir, System.Type type)
    { 
        // Searches every non-null bundle by the last path segment, and the first match of the
        // requested type wins. Dictionary enumeration order is not defined, so if several bundles
        // hold the same name, any of them may supply it. Resources is the final fallback.
        Object objRet = null;

        if (!IsReady())
        {
            objRet = Resources.Load(dir, type);
            if (objRet != null)
            {
                return objRet;
            }
        }

        string[] strUse = dir.Split('/');

        foreach (AssetBundle bundle in m_lstBundle.Values)
        {
            if (bundle == null)
                continue;

            string[] strAssets = bundle.GetAllAssetNames();
            objRet = bundle.LoadAsset(strUse[strUse.Length - 1], type);

            if (objRet != null && type.IsInstanceOfType(objRet))
            {
                break;
            }
        }

        if (objRet == null)
        {
            objRet = Resources.Load(dir, type);
        }

        return objRet;
    }


    /// <summary>
    /// Unload(false) frees bundle data but keeps objects already loaded from it. Entries stay in
    /// m_lstBundle.
    /// </summary>
    public static void CloseAllAsset()
    {
        foreach (AssetBundle bundle in m_lstBundle.Values)
        {
            if (bundle == null)
            {
                continue;
            }

            bundle.Unload(false);
        }
    }

    public static bool IsReady()
    {
        return bIsReady;
    }

    /// <summary>
    /// The path "Assets/UnityData" is relative, so it resolves against the process's current
    /// directory. The WWW is disposed before the bytes are written.
    /// </summary>
    public void SaveDownloadedAsset(WWW www, string fileName)
    {
        string assetLocation = "Assets";
        string dataLocation = "UnityData";

        //checks if directory exists
        try
        {
            if(!System.IO.Directory.Exists (System.IO.Path.Combine(assetLocation, dataLocation)))
            {
                //if it doesn't it creates a new one
                System.IO.Directory.CreateDirectory (System.IO.Path.Combine (assetLocation, dataLocation));
            }
            //generates the file path
            string filePath = System.IO.Path.Combine (System.IO.Path.Combine(assetLocation,dataLocation),fileName);
            //converts the www in to a byte file and saves it on our program
            byte[] pFileBytes = www.bytes;
            www.Dispose ();
            www = null;

            //writes a file in the provided path with the recieved bytes
            System.IO.File.WriteAllBytes (filePath, pFileBytes);
        }
        catch(System.Exception e)
        {
        }
    }

}
