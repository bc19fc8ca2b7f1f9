/*
 * Caches this GameObject's Camera at Start and lets SetActive switch that camera and a
 * ProTransitions effect on or off together.
 */
using UnityEngine;

public class TransitionCam : MonoSingleton<TransitionCam> {

    [HideInInspector]
    public Camera camera;
    [SerializeField]
    private ProTransitions.ProTransition transitionScript;



    //=================================================
    //	Use this for initialization
    //=================================================
    void Start() {
        // SetActive uses this field, so it should only be called after Start has run.
        camera = GetComponent<Camera>();
    }
    //-------------------------------------------------



    bool bActive;
    public void SetActive(bool active) {
        bActive = active;
        // Both use the same flag, so the effect never runs without the camera.
        transitionScript.enabled = bActive;
        this.camera.enabled = bActive;
    }
    //-------------------------------------------------



    //=================================================
    //	Update is called once per frame
    //=================================================
    void Update() {

    }
    //-------------------------------------------------
}
