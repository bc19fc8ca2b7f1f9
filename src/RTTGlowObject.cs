/*
 * Renders the view of a tagged RTT camera into a 128 by 128 render texture and binds it as
 * _RenderTex on this object's shared material. Awake finds the main camera, and also the RTT
 * camera when none was serialized. InitFraction aligns the RTT camera with the main camera and
 * swaps in a new target texture. Update copies the main camera's projection, position and rotation
 * every frame so the two views match.
 */
using UnityEngine;

public class RTTGlowObject : MonoBehaviour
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
        // Bails out before the RTT camera lookup when this component, the renderer or its shared
        // material is unavailable or disabled.
        if (!enabled || null == renderer || null == renderer.sharedMaterial || !renderer.enabled)
        {
            return;
        }
        GameObject rttCamera = GameObject.FindWithTag("RTTCamera");

        // The tagged camera is used only if no fraction camera was serialized.
        if (null == fractionCamera)
        {
            fractionCamera = rttCamera.GetComponent<Camera>();
        }
        InitFraction(renderer);
    }
    private void OnEnable()
    {
        Renderer renderer = GetComponent<Renderer>();
        if (!enabled || null == renderer || null == renderer.sharedMaterial || !renderer.enabled)
        {
            return;
        }
        // Runs on every re-enable as well as right after Awake, so each activation allocates a
        // fresh texture and destroys the previous one.
        InitFraction(renderer);

    }
    void InitFraction(Renderer renderer)
    {
        if (null != fractionCamera)
        {
            // Projection settings are copied before the pose, and both before the new target
            // texture is assigned.
            SynchronousCamera(mainCamera, fractionCamera);
            fractionCamera.transform.position = mainCamera.transform.position;
            fractionCamera.transform.rotation = mainCamera.transform.rotation;

            if (null != fractionTexture) Destroy(fractionTexture);                       

            // A 128 by 128 ARGB32 texture; the third argument is the depth buffer setting.
            fractionTexture = new RenderTexture(128, 128, 4, RenderTextureFormat.ARGB32);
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
            // Keeps the RTT camera matched to the main camera every frame, even when the main
            // camera moves or changes its projection.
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
