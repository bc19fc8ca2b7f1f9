/*
 * Renders the view of a second, tagged RTT camera into a small render texture and hands it to this
 * object's shared material as _RenderTex. Awake finds the main camera and, if none is serialized,
 * the RTT camera. InitFraction copies the main camera's projection and pose onto the RTT camera
 * and swaps in a new target texture. Update repeats that copy every frame so both cameras stay
 * aligned. RenderedTexture exposes the current texture.
 */
using UnityEngine;

public class RTTBlurObject : MonoBehaviour
{
    #region Field Index.
    //===================================================================

    [SerializeField]
    private Camera fractionCamera;
    [SerializeField]
    private Camera mainCamera;
    /// <summary>
    /// Created and replaced only by InitFraction; read from outside through RenderedTexture.
    /// </summary>
    private RenderTexture fractionTexture;
    [SerializeField]
    private Material blurMaterial;

    //===================================================================
    #endregion
    public RenderTexture RenderedTexture { get { return fractionTexture; } }

    #region Unity Callback.
    //===================================================================

    private void Awake()
    {
        Renderer renderer = GetComponent<Renderer>();
        // Runs before the early return, as Update follows the main camera whenever a fraction
        // camera is set, even one assigned in the inspector.
        mainCamera = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
        // Skips setup when this component, its renderer or the renderer's shared material is
        // missing or disabled, so no RTT camera lookup or texture creation happens.
        if (!enabled || null == renderer || null == renderer.sharedMaterial || !renderer.enabled)
        {
            return;
        }
        // The tagged RTT camera is used only when no fraction camera was set in the inspector.
        GameObject rttCamera = GameObject.FindWithTag("RTTCamera");

        if (null == fractionCamera)
        {
            fractionCamera = rttCamera.GetComponent<Camera>();
        }
        InitFraction(renderer);
    }
    private void OnEnable()
    {

        Renderer renderer = GetComponent<Renderer>();
        // Same guard as Awake. Unity calls OnEnable right after Awake on activation, so the first
        // enable runs InitFraction a second time.
        if (!enabled || null == renderer || null == renderer.sharedMaterial || !renderer.enabled)
        {
            return;
        }
        InitFraction(renderer);
        
    }
    /// <summary>
    /// Every call makes a new texture and destroys the previous one.
    /// </summary>
    void InitFraction(Renderer renderer)
    {
        if (null != fractionCamera)
        {
            SynchronousCamera(mainCamera, fractionCamera);
            fractionCamera.transform.position = mainCamera.transform.position;
            fractionCamera.transform.rotation = mainCamera.transform.rotation;

            if (null != fractionTexture) Destroy(fractionTexture);

            // A 128 by 128 ARGB32 texture with a 16-bit depth buffer.
            fractionTexture = new RenderTexture(128, 128, 16, RenderTextureFormat.ARGB32);
            fractionTexture.isPowerOfTwo = false;           

            fractionCamera.targetTexture = fractionTexture;
            // Because the texture is set on the shared material, every renderer using that
            // material receives it.
            renderer.sharedMaterial.SetTexture("_RenderTex", fractionTexture);
        }
    }
    private void Update()
    {
        if (null != fractionCamera)
        {
            SynchronousCamera(mainCamera, fractionCamera);
            fractionCamera.transform.position = mainCamera.transform.position;
            fractionCamera.transform.rotation = mainCamera.transform.rotation;
        }
    }
    private void OnDisable()
    {
      
    }

    /// <summary>
    /// Copies six projection settings from src to dest. A null dest is ignored; src must not be
    /// null.
    /// </summary>
    public static void SynchronousCamera(Camera src, Camera dest)
    {
        if (null == dest) return;

        dest.farClipPlane = src.farClipPlane;
        dest.nearClipPlane = src.nearClipPlane;
        dest.orthographic = src.orthographic;
        dest.fieldOfView = src.fieldOfView;
        dest.aspect = src.aspect;
        dest.orthographicSize = src.orthographicSize;
    }

    //===================================================================
    #endregion
}
