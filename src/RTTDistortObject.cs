/*
 * Renders the view of a tagged RTT camera into a 32 by 32 render texture and binds it as
 * _RenderTex on this object's shared material. Awake finds the main camera, and also the RTT
 * camera when none was serialized. InitFraction aligns the RTT camera with the main camera and
 * swaps in a new target texture. Update copies the main camera's projection, position and rotation
 * again every frame.
 */
using UnityEngine;

public class RTTDistortObject : MonoBehaviour
{
    #region Field Index.
    //===================================================================

    [SerializeField]
    private Camera fractionCamera;
    [SerializeField]
    private Camera mainCamera;
    private RenderTexture fractionTexture;


    //===================================================================
    #endregion

    #region Unity Callback.
    //===================================================================

    private void Awake()
    {
        Renderer renderer = GetComponent<Renderer>();
        mainCamera = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
        // Returns early when the component, renderer or shared material is missing or disabled,
        // leaving the fraction camera as serialized.
        if (!enabled || null == renderer || null == renderer.sharedMaterial || !renderer.enabled)
        {
            return;
        }
        GameObject rttCamera = GameObject.FindWithTag("RTTCamera");

        // The tagged camera is used only if the inspector left fractionCamera empty.
        if (null == fractionCamera)
        {
            fractionCamera = rttCamera.GetComponent<Camera>();
        }
        InitFraction(renderer);
    }
    private void OnEnable()
    {

        Renderer renderer = GetComponent<Renderer>();
        // Unity calls OnEnable right after Awake on activation, so the first activation builds the
        // texture twice.
        if (!enabled || null == renderer || null == renderer.sharedMaterial || !renderer.enabled)
        {
            return;
        }
        InitFraction(renderer);
    }
    /// <summary>
    /// Creates a new texture on each enable and destroys the old one.
    /// </summary>
    void InitFraction(Renderer renderer)
    {
        if (null != fractionCamera)
        {
            SynchronousCamera(mainCamera, fractionCamera);
            fractionCamera.transform.position = mainCamera.transform.position;
            fractionCamera.transform.rotation = mainCamera.transform.rotation;

            if (null != fractionTexture) Destroy(fractionTexture);            

            // Smaller than the 128 by 128 texture of the blur and glow versions, with a 32-bit
            // depth buffer.
            fractionTexture = new RenderTexture(32, 32, 32, RenderTextureFormat.ARGB32);
            fractionTexture.isPowerOfTwo = false;           

            fractionCamera.targetTexture = fractionTexture;
            // The shared material is changed, so every renderer using it samples this texture.
            renderer.sharedMaterial.SetTexture("_RenderTex", fractionTexture);
        }
    }

    private void Update()
    {
        if (null != fractionCamera)
        {
            SynchronousCamera(mainCamera, fractionCamera);
            // Without this per-frame copy, the RTT camera would keep the pose it had at the last
            // InitFraction.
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
