/*
 * Base for scene states; Update and Exit return enumerators for entering and leaving.
 */
using System.Collections;

public abstract class SceneState
{
    public SceneChanger sceneChanger;
    public CheckUISceneState state;
    
    public abstract void SetInterface(SceneChanger _interface);

    public abstract IEnumerator Update();
    public abstract IEnumerator Exit();
}
