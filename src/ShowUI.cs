/*
 * Base class for UI screens: it finds or creates one live instance of a ShowUI subtype and can
 * draw a blurred copy of the camera image into a RawImage. InstantiateUI first tries to reactivate
 * a hidden object named after the prefab. If no active instance of T exists after that, it clones
 * the prefab from the "ui_bundle" asset bundle, and in both cases it calls Show and then Init.
 * Subclasses override Init, Show and Hide. For the blur, ShowBlurBg sets a flag and makes the
 * target texture, and OnRenderImage then draws into it.
 */
using AssetBundles;
using UnityEngine;
using UnityEngine.UI;

public class ShowUI : MonoBehaviour
{
    public GameObject m_rootObj;

    public Material blurMaterial;
    private bool bShowBlur = false;
    private bool bRenderOnce = false;
    private bool render = false;
    public RawImage rawImg;
    private RenderTexture blurTex;
    public bool BlurRenderOnce { get => bRenderOnce; set => bRenderOnce = value; }

    public static T InstantiateUI<T>(string prefabName) where T : ShowUI
    {
        T ui = null;
        System.Type typed = typeof(T);

        // Resources.FindObjectsOfTypeAll also returns inactive objects, which FindObjectOfType
        // skips. This step lets a hidden screen be shown again before a new copy is loaded. For
        // example, an object named "Shop(Clone)" matches prefabName "Shop".
        if(FindObjectOfType(typed) == null && Resources.FindObjectsOfTypeAll<ShowUI>() != null)
        {
            ShowUI[] prefabs = Resources.FindObjectsOfTypeAll<ShowUI>();
            for (int i = 0; i < prefabs.Length; i++)
            {
                if(prefabs[i].name == prefabName || prefabs[i].name == prefabName + "(Clone)")
                {
                    prefabs[i].gameObject.SetActive(true);
                }
            }
        }

        if (FindObjectOfType(typed) == null)
        {
            GameObject go = InstantiateGameObjectDevice("ui_bundle", prefabName);
            go.GetComponentInChildren<ShowUI>().Show();
            // The as-cast gives null when the first ShowUI found among the children is not a T.
            ui = go.GetComponentInChildren<ShowUI>() as T;
            
            ui.Init();
        }
        else
        {
            ((ShowUI)FindObjectOfType(typed)).Show();
            ui = (T)FindObjectOfType(typeof(T));
            ui.Init();
        }

        return ui;
    }

    /// <summary>
    /// Returns only what FindObjectOfType finds for T, meaning an active instance or null. It never
    /// loads or activates anything.
    /// </summary>
    public static T GetInstanceUI<T>(string prefabName) where T : ShowUI
    {
        T ui = null;
        System.Type typed = typeof(T);

        if (FindObjectOfType(typed) == null && Resources.FindObjectsOfTypeAll<ShowUI>() != null)
        {
            ShowUI[] prefabs = Resources.FindObjectsOfTypeAll<ShowUI>();
            for (int i = 0; i < prefabs.Length; i++)
            {
                if (prefabs[i].name == prefabName || prefabs[i].name == prefabName + "(Clone)")
                {
                    ui = (T)prefabs[i];
                }
            }
        }

        ui = (T)FindObjectOfType(typeof(T));

        return ui;
    }

    public static GameObject InstantiateGameObject(string assetName)
    {
        GameObject go = InstantiateGameObjectDevice("ui_bundle", assetName);
        return go;
    }

    /// <summary>
    /// Returns null when the bundle is not loaded. Otherwise it loads the asset by name, casts it
    /// to GameObject and returns a fresh clone.
    /// </summary>
    static public GameObject InstantiateGameObjectDevice(string assetBundleName, string assetName)
    {
        string error = string.Empty;
        LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(assetBundleName, out error);
        // Null when the bundle is not loaded, so null is returned.
        AssetBundle assetBundle = bundle != null ? bundle.m_AssetBundle : null;
        
        if (assetBundle != null)
        {
            GameObject go = (GameObject)assetBundle.LoadAsset(assetName);
            GameObject clone = Instantiate<GameObject>(go);
            return clone;
        }
        return null;
    }

    private void OnDestroy()
    {
        // Frees the GPU memory of the blur target, which ShowBlurBg creates only once.
        if (blurTex != null)
        {
            blurTex.Release();
        }
    }

    private void OnDisable()
    {
    }
    public virtual void Init()
    {

    }

    public virtual void Show()
    {

    }

    public virtual void Hide()
    {

    }

    public void ShowBlurBg()
    {
        bShowBlur = true;
        // An 8x8 target keeps the blur pass cheap, since the image is stretched over rawImg
        // anyway. The first call makes the texture; later calls reuse it, and it is released at
        // destroy.
        if (blurTex == null)
        {
            blurTex = new RenderTexture(8, 8, 16, RenderTextureFormat.ARGB32);
        }
        if(rawImg != null)
        {
            rawImg.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Unity calls this only on a component attached to a camera. The plain copy comes first, so
    /// the screen looks the same whether or not the blur runs.
    /// </summary>
    public void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination);

        // Once render is true, nothing in this class sets it back to false. Later ShowBlurBg calls
        // therefore keep showing the stored frame.
        if (bShowBlur && blurMaterial != null && !render)
        {
            WriteCoc(source, destination);
            // With BlurRenderOnce set, the blur is drawn on the first frame only and blurTex then
            // keeps that frame; otherwise it is redrawn every frame.
            render = bRenderOnce;
        }
    }

    private void WriteCoc(RenderTexture fromTo, RenderTexture destination)
    {
        // Pass 1 of blurMaterial writes into blurTex, not into the camera output, so the screen
        // itself stays sharp.
        Graphics.Blit(fromTo, blurTex, blurMaterial, 1);
        if (rawImg != null)
        {
            rawImg.texture = blurTex;
        }
    }

    /// <summary>
    /// Polls the Escape key on every frame through TouchBackButton.
    /// </summary>
    void Update()
    {
        TouchBackButton();
    }
    public void TouchBackButton()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
        }

    }
}
