using System.Collections;
using AssetBundles;
using UnityEngine;

/// <summary>
/// Scene state that puts the tile board into edit mode.
/// </summary>
public class EditorUISceneState : SceneState
{
    TopPanelUI topBarUI;

    // EditorUISceneState Construct.
    public EditorUISceneState()
    {
        state = CheckUISceneState.EDITOR;
    }

    // Sets the "main controller object" for this scene. Called by GameSceneChanger class.
    public override void SetInterface (SceneChanger _interface)
    {
        sceneChanger = _interface;
    }

    // Update function for this scene. Called by GameSceneChanger class.
    public override IEnumerator Update ()
    {
        // Edit mode is entered once when the state's update runs; Exit leaves the board mode
        // untouched.
        TileMgr.Instance.SetEditMode();
        yield return null;
    }

    // Exit function for this scene. Called by GameSceneChanger class.
    public override IEnumerator Exit()
    {
        yield return null;
    }
}
