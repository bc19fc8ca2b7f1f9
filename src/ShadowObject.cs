/*
 * Animates a projector-based shadow whose footprint depends on how many blocks it covers.
 * SetShadowPositionY resets the pose and restarts the animation, and SetShadowLength picks a size
 * preset from the block count. Update then runs the same animation timer each frame, easing the X
 * tilt from 18.5 to 19 degrees and raising the material's _ClipScale. Start must run first because
 * it caches the projector and material used by the setters.
 */
using UnityEngine;

public class ShadowObject : MonoBehaviour {
    private Projector projector;
    private Material projectorMat;

    public const float MIN_SHADOW_ROTATION_X = 18.0f;
    public const float MAX_SHADOW_ROTATION_X = 20.0f;

    public const float MIN_SHADOW_ALPHA = 0.15f;
    public const float MAX_SHADOW_ALPHA = 0.3f;

    public const float MIN_SHADOW_POSX = -0.88f;
    public const float MIN_SHADOW_POSZ = -1.17f;
    public const float MIN_SHADOW_POSY = 0.75f;

    public const float MAX_SHADOW_POSX = 2.5f;
    public const float MAX_SHADOW_POSZ = 3.5f;
    public const float MAX_SHADOW_POSY = 10.0f;

    private int curBlockCnt;     //그림자에 들어가는 블럭
    /// <summary>
    /// The three preset arrays are indexed together: entry 0 is for three or more blocks, 1 for two
    /// and 2 for one.
    /// </summary>
    readonly float[] aspectRatioArray = new float[] { 1.0f, 2.05f, 1.0f };
    readonly float[] orthSizeArray = new float[] { 3.00f, 0.93f, 0.98f };
    readonly float[] xPosArray = new float[] { -0.88f, - 1.28f, -2.31f };
    readonly float[] zPosArray = new float[] { -1.17f, -1.93f, -3.36f };

    // 실제 쉐도우 연산 부분
    float AniStart_shadowLength = 18.5f;
    float shadowLength = 19.0f;

    float AniStart_shadowScale = 4.0f;
    float AniEnd_shadowScale = 100.0f;

    float aniTime = 0.0f;
    /// <summary>
    /// aniTime grows by deltaTime * 5, so it reaches 1 and ends the animation after about 0.2
    /// seconds.
    /// </summary>
    float speed = 5.0f;

    // Use this for initialization
    void Start () {
        projector = this.gameObject.GetComponent<Projector>();
        projectorMat = projector.material;
    }

    public void SetShadowPositionY(float percentage, int blockCount)
    {
        TransformUtil.LocalPositionY(this.transform, 2.0f);
        TransformUtil.LocalRotationX(this.transform, AniStart_shadowLength);
        TransformUtil.LocalRotationY(this.transform, 32.0f);
        SetShadowLength(blockCount);
        // Zeroing the timer restarts the tilt and clip animation on the next Update.
        aniTime = 0.0f;
    }

    private void SetShadowAlpha(float alpha)
    {
        projectorMat.SetFloat("_Alpha", alpha);
    }

    public void SetShadowOn()
    {
        gameObject.SetActive(true);
    }

    public void SetShadowOff()
    {
        // A count of 0 disables the projector before the object is deactivated.
        SetShadowLength(0);
        gameObject.SetActive(false);
    }

    private void SetShadowLength(int count)
    {
        curBlockCnt = count;
        if (count == 0)
        {
            projector.enabled = false;
            return;
        }
        else
        {
            projector.enabled = true;
            if(count >= 3)
            {
                projector.aspectRatio = aspectRatioArray[0];
                projector.orthographicSize = orthSizeArray[0];
                TransformUtil.LocalPositionX(gameObject.transform, xPosArray[0]);
                TransformUtil.LocalPositionZ(gameObject.transform, zPosArray[0]);
            }
            else
            {
                // 3 - count maps two blocks to preset 1 and one block to preset 2.
                projector.aspectRatio = aspectRatioArray[3 - count];
                projector.orthographicSize = orthSizeArray[3 - count];
                TransformUtil.LocalPositionX(gameObject.transform, xPosArray[3-count]);
                TransformUtil.LocalPositionZ(gameObject.transform, zPosArray[3-count]);
            }
        }      
    }

    void Update()
    {
        aniTime += Time.deltaTime * speed;
        // The lerp factor is aniTime * 0.05, so during the animation clipScale only rises from 4
        // to about 8.8; at aniTime 0.5 it is 4 + 96 * 0.025 = 6.4.
        float clipScale = Mathf.Lerp(AniStart_shadowScale, AniEnd_shadowScale, aniTime * 0.05f);

        if (aniTime < 1.0f && this.GetComponent<Projector>().material != null)
            this.GetComponent<Projector>().material.SetFloat("_ClipScale", clipScale);
        else
            this.GetComponent<Projector>().material.SetFloat("_ClipScale", AniEnd_shadowScale);

        float rotationX = Mathf.Lerp(AniStart_shadowLength, shadowLength, aniTime);
        if (aniTime < 1.0f)
            TransformUtil.LocalRotationX(this.transform, rotationX);        
        else
            TransformUtil.LocalRotationX(this.transform, shadowLength);        
    }
}
