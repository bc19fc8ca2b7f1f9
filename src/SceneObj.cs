/*
 * Holds the scene's root, ground and in-game view objects. It activates the root on Awake, toggles
 * the in-game view parent, and swaps the ground material between its zoomed-in and zoomed-out
 * looks.
 */
using UnityEngine;

public class SceneObj : SingletonGameObject<SceneObj>
{
    public GameObject rootObj;

    public GameObject groundObj; // 탭,드래그 이벤트 용 오브젝트

	[SerializeField]
	GameObject viewInGameObjParent;

    [SerializeField] Material mapGroundMatZoom;
    [SerializeField] Material mapGroundMatZoomOut;

    private void Awake()
    {
        if (rootObj != null)
        {
            rootObj.SetActive(true);
        }
    }

    public void SetActiveInGameObj(bool active)
    {
        if (viewInGameObjParent != null)
        {
            viewInGameObjParent.SetActive(active);
        }
    }

    /// <summary>
    /// Only the zoom branch sets shader floats after the swap; the zoom-out material keeps its own
    /// values. groundObj must be assigned and carry a Renderer.
    /// </summary>
    public void ChangeGroundMat(bool isZoom)
    {
        if (isZoom)
        {
            groundObj.GetComponent<Renderer>().material = mapGroundMatZoom;
            groundObj.GetComponent<Renderer>().material.SetFloat("_RimPower", 0.94f);
            groundObj.GetComponent<Renderer>().material.SetFloat("_SpecPower", 0.10f);
            groundObj.GetComponent<Renderer>().material.SetFloat("_LightPower", 0.62f); 
        }
        else
        {
            groundObj.GetComponent<Renderer>().material = mapGroundMatZoomOut;
        }
    }
}
