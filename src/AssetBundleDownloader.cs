/*
 * Checks and downloads the game's asset bundles at startup, then opens the next scene. Start runs
 * Initialize, which does four things in order. It fetches a table of bundle sizes and loads the
 * AssetBundleManager manifest. CheckCachedAssetBundle then splits the manifest's bundles into
 * uncached ones to fetch and cached ones to reload, DownloadConfirm asks the user to accept the
 * total size, and Downloading fetches each missing bundle through CheckDownload. These coroutines
 * share curProgress, waitTime and isDownloadError. Errors they find stop the tracked coroutines
 * and show a popup whose confirm button retries either the one bundle (Redownload) or the whole
 * flow (Start).
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

using AssetBundles;

public class AssetBundleDownloader : MonoBehaviour
{
    /// <summary>
    /// Maps a bundle file name to its byte size, read from ResourcePatchInfo.xml. It is static, so
    /// every instance shares it, and each parse empties it before refilling. GetBundleSize counts
    /// names missing from it as zero.
    /// </summary>
    static Dictionary<string, ulong> bundleSizeDictionary = new Dictionary<string, ulong>();

    /// <summary>
    /// Scene that Downloading loads after every listed bundle has loaded.
    /// </summary>
    string nextScene = "LoginScene";
    /// <summary>
    /// Label of the current stage; during downloads it holds the name of the bundle being fetched.
    /// </summary>
    string curStep = string.Empty;
    /// <summary>
    /// Public stage label set by Initialize: "Data Check", then "Resource Check", then "Download".
    /// </summary>
    public string curCheckStep = string.Empty;

    /// <summary>
    /// Seconds since the current request last made progress, reset when progress changes or a step
    /// ends. A request counts as stalled when this reaches limitWaitSecond; at 60 frames per second
    /// that is about 600 frames with no change for the default of 10.
    /// </summary>
    float waitTime = 0.0f;
    public float limitWaitSecond = 10.0f;

    /// <summary>
    /// Progress (0 to 1) of the current bundle's WWW as seen last frame, compared with the new
    /// value to detect a stall.
    /// </summary>
    float curProgress = 0.0f;
    public float CurProgress { get { return curProgress; } }

    /// <summary>
    /// Index of the last bundle finished; with three bundles to fetch, after the first finishes
    /// this is 0 and maxDownload is 3.
    /// </summary>
    public int curDownloadIdx = 0;
    public int maxDownload = 0;

    ulong currentDownloadedBytes = 0;
    /// <summary>
    /// Total listed size of the bundles to fetch, set by DownloadConfirm.
    /// </summary>
    ulong totalDownloadBytes = 0;

    /// <summary>
    /// Enumerators that OpenErrorBox stops. curCoroutine follows the step now running (Downloading,
    /// then each CheckDownload); downloadCheckCoroutine holds the Downloading enumerator.
    /// </summary>
    System.Collections.IEnumerator curCoroutine;
    System.Collections.IEnumerator downloadCheckCoroutine;

    /// <summary>
    /// Filled by CheckCachedAssetBundle: bundles whose manifest hash isn't cached, and cached
    /// bundles not yet loaded.
    /// </summary>
    List<string> downBundleNameList = new List<string>();
    List<string> cachedBundleNameList = new List<string>();
    /// <summary>
    /// Set by a failing step and read by its caller to end the flow; cleared before each XML fetch
    /// and each bundle.
    /// </summary>
    bool isDownloadError = false;

    /// <summary>
    /// PlayerPrefs key under which CachingBuiltInAssetBundle stores patchVer followed by
    /// patchMinorVer.
    /// </summary>
    public const string patchKeyword = "patch";
    /// <summary>
    /// Folder segment of the patch URL built in Initialize.
    /// </summary>
    public const string patchVer = "v00008";

    /// <summary>
    /// Replaced by ParseCheckResourceVerXml with the ResourceVer attribute; a value that doesn't
    /// parse leaves it 0.
    /// </summary>
    public static int patchMinorVer = 5;

    private static string StreamingAssetsPath
    {
        // A jar:file URL into the assets folder inside the application archive at
        // Application.dataPath, which is how streaming assets are reached on Android.
        get { return "jar:file://" + Application.dataPath + "!/assets"; }
    }

    public static string BuiltInAssetBundlesPath
    {
        get
        {
            // Subfolder named by Utility.GetPlatformName inside the built-in streaming assets.
            return Path.Combine(StreamingAssetsPath, Utility.GetPlatformName());
        }
    }

    public static string BuiltInAssetBundlesPathForWebRequest
    {
        get
        {
            return BuiltInAssetBundlesPath;
        }
    }

    /// <summary>
    /// Runs when Unity starts this component; the whole-flow retry button starts it again, which
    /// reruns every check from the top.
    /// </summary>
    IEnumerator Start()
    {
        Screen.orientation = ScreenOrientation.Portrait;
        // Keeps the screen awake while downloading; Downloading restores the system setting before
        // changing scene.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Keeps this object alive across the scene change, so its coroutines and popups aren't
        // destroyed.
        DontDestroyOnLoad( this.gameObject );

        curStep = "manifest";
        yield return StartCoroutine( Initialize() );
    }

    protected IEnumerator Initialize()
    {
        curCheckStep = "Data Check";

        curStep = "caching start";
        // Caching must be ready before any Caching.IsVersionCached call or cached bundle load
        // below.
        while ( !Caching.ready )
        {
            yield return null;
        }

        bool ios = false;
        if ((PlayerPrefs.HasKey(patchKeyword) == false) && (ios == true))
        {
            var baseDownloadingURL = string.Format("https://patch-cdn.example/patch/{0}/", patchVer);
            AssetBundleManager.SetSourceAssetBundleURL( baseDownloadingURL );

            yield return StartCoroutine( CachingBuiltInAssetBundle() );

            AssetBundleManager.DownloadErrorAssetBundle.Clear();

            var request = AssetBundleManager.Initialize();
            if ( request != null )
            {
                yield return StartCoroutine( request );
            }            

            yield return null;

            curCheckStep = "Resource Check";

            yield return CheckCachedAssetBundle();

            yield return null;
            curStep = "downloading";

            curCoroutine = Downloading();
            downloadCheckCoroutine = curCoroutine;
            yield return curCoroutine;
        }
        else
        {
            LogManager.Instance.Log("### cached bundle false : new patch ver download ");

            var baseDownloadingURL = string.Format("https://patch-cdn.example/patch/{0}/", patchVer);
            // BaseDownloadingURL, set here, prefixes the size table URL and the cache keys used in
            // CheckCachedAssetBundle.
            AssetBundleManager.SetSourceAssetBundleURL( baseDownloadingURL );

            // Sizes must be loaded before CheckCachedAssetBundle and DownloadConfirm, which sum
            // them for the packs that are missing. A failed fetch or read has opened the error
            // box, whose confirm starts the flow again, so this flow ends here.
            isDownloadError = false;
            yield return DownloadAndSaveXML( AssetBundleManager.BaseDownloadingURL + "ResourcePatchInfo.xml", ParseResourceFileInfoXml);
            if (isDownloadError == true)
                yield break;

            // Clears errors from an earlier attempt, since CheckDownload reports any recorded
            // error for a bundle before it polls.
            AssetBundleManager.DownloadErrorAssetBundle.Clear();            
            // A returned request is run to completion first, because CheckCachedAssetBundle and
            // Downloading do nothing without a manifest.
            var request = AssetBundleManager.Initialize();
            if ( request != null )
            {
                yield return StartCoroutine( request );
            }            

            yield return null;

            curCheckStep = "Resource Check";
            // CheckCachedAssetBundle fills downBundleNameList; DownloadConfirm then waits for the
            // user when those bundles have a listed size.
            yield return CheckCachedAssetBundle();

            yield return DownloadConfirm();

            yield return null;
            curStep = "downloading";
            curCheckStep = "Download";

            // Both fields refer to the Downloading enumerator, so OpenErrorBox can stop it;
            // Downloading later points curCoroutine at each CheckDownload.
            curCoroutine = Downloading();
            downloadCheckCoroutine = curCoroutine;
            yield return curCoroutine;            
        }
    }

    /// <summary>
    /// Fetches the listed bundles one after another and opens nextScene once all have loaded.
    /// Without a manifest it ends without changing scene.
    /// </summary>
    private System.Collections.IEnumerator Downloading()
    {
        int bundleCount = 0;
        if (AssetBundleManager.AssetBundleManifestObject != null)
        {
            bundleCount = downBundleNameList.Count + 1;
            maxDownload = downBundleNameList.Count;
            // Packs download one at a time, in the order CheckCachedAssetBundle listed them.
            for (int i = 0; i < downBundleNameList.Count; ++i)
            {
                curProgress = 0.0f;
                isDownloadError = false;
                curStep = downBundleNameList[i];                

                // Starts the fetch in the manager; CheckDownload then polls it until the bundle
                // has loaded or failed.
                AssetBundleManager.LoadAssetBundle( downBundleNameList[i], false );

                curCoroutine = CheckDownload( downBundleNameList[i] );
                yield return curCoroutine;
                // The failure has already opened an error box whose retry restarts this loop, so
                // this pass stops.
                if (isDownloadError == true)
                    yield break;

                curDownloadIdx = i;
            }
        }
        else
        {
            yield break;
        }

        // Undoes the never-sleep setting made in Start.
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        SceneManager.LoadScene( nextScene );
    }

    /// <summary>
    /// Polls once per frame until the manager reports the bundle loaded. It ends with
    /// isDownloadError set and an error box when the manager records an error or progress stays
    /// still for limitWaitSecond. It also ends when no WWW exists for the bundle, with an error box
    /// only if the manager gives an error text. A bundle already loaded skips the loop at once, so
    /// a restarted Downloading passes quickly over bundles fetched earlier.
    /// </summary>
    IEnumerator CheckDownload(string assetbundleName)
    {
        if (AssetBundleManager.DownloadErrorAssetBundle.ContainsKey(assetbundleName) == true)
        {
            OpenErrorBox(AssetBundleManager.DownloadErrorAssetBundle[assetbundleName], assetbundleName);
            yield break;
        }

        // With no network, reports at once instead of waiting out the timeout.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            OpenErrorBox(string.Format("failed download. No network connection. (file: {0})", assetbundleName), assetbundleName);
            yield break;
        }

        string str_error = null;
        while (AssetBundleManager.GetLoadedAssetBundle(assetbundleName, out str_error) == null)
        {
            if(AssetBundleManager.DownloadWWWAssetBundle.ContainsKey(assetbundleName) == false)
            {
                if(string.IsNullOrEmpty(str_error) == false)
                {
                    OpenErrorBox(str_error, assetbundleName);
                    yield break;
                }
                else
                {
                    yield break;
                }
            }

            // If the entry is missing, www stays null, which the branch below treats as no
            // response yet.
            WWW www = null;
            try
            {
                www = AssetBundleManager.DownloadWWWAssetBundle[assetbundleName];
            }
            catch(KeyNotFoundException)
            {
            }

            // Loaded while waiting: resets the progress and the timer for the next bundle, then
            // ends.
            if (AssetBundleManager.GetLoadedAssetBundle(assetbundleName, out str_error) != null)
            {
                curProgress = 0.0f;
                waitTime = 0.0f;
                yield break;
            }

            if(AssetBundleManager.DownloadErrorAssetBundle.ContainsKey(assetbundleName) == true)
            {
                curProgress = 0.0f;
                waitTime = 0.0f;
                isDownloadError = true;
                OpenErrorBox(AssetBundleManager.DownloadErrorAssetBundle[assetbundleName], assetbundleName);
                yield break;
            }

            // No request yet, so time counts toward limitWaitSecond the same way as a stalled
            // download.
            if (www == null)
            {
                if (AssetBundleManager.DownloadErrorAssetBundle.ContainsKey(assetbundleName) == true)
                {
                    waitTime = 0.0f;
                    curProgress = 0.0f;

                    isDownloadError = true;

                    OpenErrorBox(AssetBundleManager.DownloadErrorAssetBundle[assetbundleName], assetbundleName);
                    yield break;
                }

                waitTime += Time.deltaTime;
                if (waitTime >= limitWaitSecond)
                {
                    waitTime = 0.0f;
                    curProgress = 0.0f;
                    isDownloadError = true;

                    OpenErrorBox(string.Format("failed download. No response from download server. (file: {0})", assetbundleName), assetbundleName);
                    yield break;
                }

                yield return null;
            }
            else
            {
                if (AssetBundleManager.GetLoadedAssetBundle(assetbundleName, out str_error) != null)
                {
                    curProgress = 0.0f;
                    waitTime = 0.0f;
                    yield break;
                }

                if (AssetBundleManager.DownloadErrorAssetBundle.ContainsKey(assetbundleName) == true)
                {
                    curProgress = 0.0f;
                    waitTime = 0.0f;
                    isDownloadError = true;
                    OpenErrorBox(AssetBundleManager.DownloadErrorAssetBundle[assetbundleName], assetbundleName);
                    yield break;
                }

                // Moving progress resets the stall timer. For example, going from 0.40 to 0.55
                // sets waitTime to 0; staying at 0.55 adds each frame's deltaTime until the total
                // reaches 10 seconds.
                if (curProgress != www.progress && www.isDone == false)
                {
                    waitTime = 0.0f;
                    curProgress = www.progress;
                    yield return null;
                }
                else if (curProgress == www.progress && www.isDone == false)
                {
                    waitTime += Time.deltaTime;
                    if (waitTime >= limitWaitSecond)
                    {
                        waitTime = 0.0f;
                        curProgress = 0.0f;

                        OpenErrorBox(string.Format("failed download. No response from download server. (file: {0})", assetbundleName), assetbundleName);
                        isDownloadError = true;
                        yield break;
                    }

                    yield return null;
                }

                // A finished WWW skips both yields above, so it is handed to the manager as loaded
                // in the same frame; the loop's next check then ends it.
                if (AssetBundleManager.DownloadWWWAssetBundle.ContainsKey( assetbundleName ) == true)
                {
                    if (www.isDone == true && www.progress == 1.0f)
                    {
                        AssetBundleManager.AddLoadedAssetBundle(assetbundleName, www);
                    }
                }
            }
        }
    }
    
    private long FtpGetFileSize(string uri, string user_name, string password)
    {
        System.Net.FtpWebRequest req = (System.Net.FtpWebRequest)System.Net.WebRequest.Create(uri);
        req.Method = "SIZE";
        req.Credentials = new System.Net.NetworkCredential(user_name, password);

        try
        {
            using (System.Net.FtpWebResponse res = (System.Net.FtpWebResponse)req.GetResponse())
            {
                return res.ContentLength;
            }
        }
        catch
        {
            return 0;
        }
    }

    /// <summary>
    /// Stops the tracked coroutines, shows the error, and sets the confirm button to retry this
    /// bundle through Redownload. Removing the listeners first leaves that retry as the button's
    /// only action.
    /// </summary>
    void OpenErrorBox(string error, string assetbundleName)
    {
        if(curCoroutine != null)
            StopCoroutine(curCoroutine);
        
        if(downloadCheckCoroutine != null)
            StopCoroutine(downloadCheckCoroutine);

        var popup = PopupUI.ShowPopup("test download", error);
        popup.confirmBtn.onClick.RemoveAllListeners();
        popup.confirmBtn.onClick.AddListener(() => 
        {
            Redownload(assetbundleName);

            popup.Hide(true);
        });
    }

    /// <summary>
    /// Same, but confirming restarts the whole flow from Start; used for XML fetch and read
    /// failures.
    /// </summary>
    void OpenErrorBox(string error)
    {
        if(curCoroutine != null)
            StopCoroutine(curCoroutine);
        
        if(downloadCheckCoroutine != null)
            StopCoroutine(downloadCheckCoroutine);

        var popup = PopupUI.ShowPopup("test download", error);
        popup.confirmBtn.onClick.RemoveAllListeners();
        popup.confirmBtn.onClick.AddListener(() => 
        {
            StartCoroutine( Start() );

            popup.Hide(true);
        });
    }

    /// <summary>
    /// Stops every coroutine on this component and clears the local error state and the manager's
    /// error table. It unloads the failed bundle so it is fetched again, then reruns Downloading
    /// from the first listed bundle. Without a manifest it reruns Start.
    /// </summary>
    void Redownload(string assetbundleName)
    {
        StopAllCoroutines();
        waitTime = 0.0f;
        isDownloadError = false;
        AssetBundleManager.DownloadErrorAssetBundle.Clear();
        AssetBundleManager.UnloadAssetBundle(assetbundleName);

        if (AssetBundleManager.AssetBundleManifestObject != null)
        {
            downloadCheckCoroutine = Downloading();
            StartCoroutine(downloadCheckCoroutine);
        }
        else
        {
            StartCoroutine(Start());
        }
    }

    /// <summary>
    /// Fetches an XML file with a cache-busting query and passes its text to delFunc. A network
    /// error, an XmlException or a false return opens the restart error box and sets
    /// isDownloadError for the caller.
    /// </summary>
    private IEnumerator DownloadAndSaveXML(string url, AfterSaveXml delFunc)
    {
        float oldPercentage = 0.0f;

        WWW www = new WWW(URLAntiCacheRandomizer(url));

        // Yielding the WWW suspends this coroutine until the request completes.
        yield return www;

        if (www.error != null)
        {
            OpenErrorBox(www.error);
            isDownloadError = true;
            www.Dispose();
            yield break;
        }

        if (www.isDone == true)
        {
            string xmlText = www.text;
            // Malformed XML, such as an error page, is a failed read.
            bool read_success;
            try
            {
                read_success = delFunc(xmlText);
            }
            catch (XmlException)
            {
                read_success = false;
            }
            if (read_success == false)
            {
                OpenErrorBox("resource patch read err");

                waitTime = 0.0f;
                oldPercentage = 0.0f;
                isDownloadError = true;
                www.Dispose();
                yield break;
            }

            waitTime = 0.0f;
            oldPercentage = 0.0f;
            www.Dispose();

            yield return null;
        }
        else
        {
            if (oldPercentage == www.progress)
            {
                waitTime += Time.deltaTime;
                if (waitTime >= limitWaitSecond)
                {
                    waitTime = 0.0f;
                    oldPercentage = 0.0f;
                    isDownloadError = true;

                    OpenErrorBox("time out");
                    yield break;
                }
            }
            else
            {
                waitTime = 0.0f;
            }
            oldPercentage = www.progress;

            yield return null;
        }

        yield return null;
    }

    // Append a random number to create an anti-cache URL for the download
    public string URLAntiCacheRandomizer(string url)
    {
        // Joins two random 7-digit numbers (1000000 to 7999999); 1234567 and 7654321 give
        // url?p=12345677654321. The url must have no query string of its own, since "?" is added
        // without checking.
        string antiCache = string.Empty;
        antiCache += UnityEngine.Random.Range(1000000, 8000000).ToString();
        antiCache += UnityEngine.Random.Range(1000000, 8000000).ToString();

        return url + "?p=" + antiCache;
    }

    /// <summary>
    /// Reads the ResourceVer attribute of the first /db/PatchInfo/URLs element into patchMinorVer
    /// and returns whether it parsed. With no such element it returns true and leaves patchMinorVer
    /// unchanged.
    /// </summary>
    public bool ParseCheckResourceVerXml(string xmlInfo)
    {
        bundleSizeDictionary.Clear();

        XmlDocument xml = new XmlDocument();
        // A null resolver keeps the parser from fetching external DTDs or entities named in the
        // downloaded text.
        xml.XmlResolver = null;
        xml.Load(new StringReader(xmlInfo));

        XmlNodeList nodelist = xml.SelectNodes("/db/PatchInfo/URLs");
        foreach (XmlNode node in nodelist)
        {
            XmlElement element = node as XmlElement;

            string resverfile = element.GetAttribute("ResourceVer");
            return int.TryParse(resverfile, out patchMinorVer);
        }
        return true;
    }

    /// <summary>
    /// Parser applied to downloaded XML text; false means the content was unusable.
    /// </summary>
    private delegate bool AfterSaveXml(string str);

    /// <summary>
    /// Rebuilds bundleSizeDictionary from the FileName and FileSize attributes of /db/Asset/Item
    /// elements. Items with an empty name, or with a size that isn't an unsigned integer, are
    /// skipped. For example, FileName="ui" FileSize="2048" stores ui as 2048. It returns true
    /// whenever the text parses.
    /// </summary>
    public bool ParseResourceFileInfoXml(string xmlInfo)
    {
        bundleSizeDictionary.Clear();

        XmlDocument xml = new XmlDocument();
        xml.XmlResolver = null;
        xml.Load(new StringReader(xmlInfo));

        XmlNodeList nodelist = xml.SelectNodes("/db/Asset/Item");
        foreach (XmlNode node in nodelist)
        {
            ulong bundlesize = 0;

            XmlElement element = node as XmlElement;

            string bundlefile = element.GetAttribute("FileName");
            if (string.IsNullOrEmpty(bundlefile))
            {
                continue;
            }

            if (ulong.TryParse(element.GetAttribute("FileSize"), out bundlesize) == false)
            {
                continue;
            }

            bundleSizeDictionary.Add(bundlefile, bundlesize);
        }

        return true;
    }

    private IEnumerator DownloadConfirm()
    {
        totalDownloadBytes = GetBundleSize(downBundleNameList);

        bool popupOpen = false;
        // For example, 3,145,728 bytes / 1024 / 1024 = 3.00 MB. The Korean message rounds to two
        // decimals; the other prints the full float.
        var bundleSizeMB = (float)totalDownloadBytes / 1024.0f / 1024.0f;
        // With nothing to fetch, or no listed sizes for it, no popup opens and the wait below ends
        // at once.
        if (totalDownloadBytes != 0.0f)
        {
            popupOpen = true;

            var title = string.Empty;
            var msg = string.Empty;
            var btn = string.Empty;
            var contents_end = string.Empty;
            // Korean text when the system language is Korean, English otherwise.
            if (Application.systemLanguage == SystemLanguage.Korean)
            {
                title = "추가 다운로드";
                msg = string.Format("{0:0.00}M 용량의 추가 파일을 다운로드 합니다", bundleSizeMB);

                contents_end = "데이터를 받은 후 게임 실행이 가능합니다. 게임을 종료합니다.";
                btn = "확인";
            }
            else
            {
                title = "warning";
                msg = string.Format("{0}M byte file download", bundleSizeMB);

                contents_end = "exit game";
                btn = "yes";
            }

            var popup = PopupUI.ShowPopup(title, msg);
            popup.confirmBtn.onClick.RemoveAllListeners();
            // Confirming clears popupOpen, which ends the wait loop below.
            popup.confirmBtn.onClick.AddListener(() => 
            {
                popupOpen = false;

                popup.Hide(true);
            }); 

            popup.confirmBtnLabel.text = btn;

            // Closing swaps in an exit notice and leaves popupOpen true, so the flow waits until
            // the user confirms and the application quits.
            popup.ShowCloseBtn(() =>
            {
                popup = PopupUI.ShowPopup(title, contents_end);
                popup.HideCloseBtn();

                popup.confirmBtn.onClick.RemoveAllListeners();
                popup.confirmBtn.onClick.AddListener(() =>
                {
                    Application.Quit();
                });

                popup.confirmBtnLabel.text = btn;
            });
        }

        while(popupOpen)
        {
            yield return null;
        }

        yield return null; 
    }

    /// <summary>
    /// Sums listed sizes; names not in bundleSizeDictionary add nothing, so sizes 100 and 250 plus
    /// one unlisted name total 350.
    /// </summary>
    ulong GetBundleSize(List<string> bundleNameList)
    {
        ulong totalSize = 0;
        for (int i = 0; i < bundleNameList.Count; ++i)
        {
            if (bundleSizeDictionary.ContainsKey(bundleNameList[i]) == true)
            {
                totalSize += bundleSizeDictionary[bundleNameList[i]];
            }
        }

        return totalSize;
    }

    /// <summary>
    /// Sorts every bundle in the manifest by cache state, checked against BaseDownloadingURL plus
    /// the bundle name and the manifest's hash. Uncached bundles are queued for download; cached
    /// ones that aren't loaded are loaded right away. Without a manifest, both lists stay empty.
    /// </summary>
    private IEnumerator CheckCachedAssetBundle()
    {
        downBundleNameList.Clear();
        cachedBundleNameList.Clear();

        if(AssetBundleManager.AssetBundleManifestObject != null)
        {
            string[] allBundleNames = AssetBundleManager.AssetBundleManifestObject.GetAllAssetBundles();
            for (int i = 0; i < allBundleNames.Length; ++i)
            {
                // The check uses the manifest's current hash, so a bundle whose hash changed
                // counts as uncached and is fetched again.
                if (Caching.IsVersionCached(AssetBundleManager.BaseDownloadingURL + allBundleNames[i], 
                        AssetBundleManager.AssetBundleManifestObject.GetAssetBundleHash(allBundleNames[i]))== false )
                {
                    downBundleNameList.Add(allBundleNames[i]);
                }
                else
                {
                    var error_msg = string.Empty;
                    var loadedAssetBundle = AssetBundleManager.GetLoadedAssetBundle(allBundleNames[i], out error_msg);
                    if(loadedAssetBundle == null)
                    {
                        cachedBundleNameList.Add(allBundleNames[i]);
                    }
                }
            }

            // Cached 되어 있는 bundle 리스트를 리로드 해 줍니다. 
            for (int i = 0; i < cachedBundleNameList.Count; ++i)
            {
                AssetBundleManager.LoadAssetBundle( cachedBundleNameList[i], false );
            }
        }

        yield return null;  
    }

    /// <summary>
    /// Loads the manifest bundle from the built-in streaming assets, then requests each bundle it
    /// names with its hash, so Unity stores it in the cache, and registers each with
    /// AssetBundleManager. If the patch key is already stored, bundles whose hash isn't cached are
    /// skipped. Finally it stores patchVer followed by patchMinorVer under patchKeyword; v00008 and
    /// 5 give v000085.
    /// </summary>
    IEnumerator CachingBuiltInAssetBundle()
    {
        var keyValue = patchVer + patchMinorVer.ToString();

        float startTime = Time.realtimeSinceStartup;
        var builtInAssetBundlePath = BuiltInAssetBundlesPathForWebRequest;

        UnityWebRequest webRequest = UnityWebRequestAssetBundle.GetAssetBundle(Path.Combine(builtInAssetBundlePath, Utility.GetPlatformName()));
        yield return webRequest.SendWebRequest();
        AssetBundle baseBundle = DownloadHandlerAssetBundle.GetContent(webRequest);
        if (baseBundle != null)
        {
            var manifest = baseBundle.LoadAsset<AssetBundleManifest>("assetbundlemanifest");
            foreach (var bundleName in manifest.GetAllAssetBundles())
            {
                var url = Path.Combine(builtInAssetBundlePath, bundleName);

                if (PlayerPrefs.HasKey(patchKeyword) == true)
                {
                    if(Caching.IsVersionCached(url, manifest.GetAssetBundleHash(bundleName)) == false)
                    {
                        LogManager.Instance.Log("### cached bundle false : " + bundleName);
                        continue;
                    }
                }

                LogManager.Instance.Log("@@@ caching bundle : " + bundleName);
                // A CRC of 0 tells Unity to skip the CRC check on this bundle.
                webRequest = UnityWebRequestAssetBundle.GetAssetBundle(url, manifest.GetAssetBundleHash(bundleName), 0);

                yield return webRequest.SendWebRequest();

                AssetBundle assetBundle = DownloadHandlerAssetBundle.GetContent(webRequest);
                AssetBundleManager.AddLoadedAssetBundle(bundleName, assetBundle);
            }

            //unload base bundle
            if (baseBundle != null)
            {
                // Unload(true) also frees objects loaded from this bundle, including the manifest,
                // which is no longer used.
                baseBundle.Unload(true);
            }
        }
        PlayerPrefs.SetString(patchKeyword, keyValue);
    }
}
