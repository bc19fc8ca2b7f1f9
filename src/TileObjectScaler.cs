/*
 * Disables any box collider and loops a one-second ping-pong tween that stretches the local Y
 * scale to 110% of its starting value.
 */
using UnityEngine;

public class TileObjectScaler : MonoBehaviour {

    Vector3 startScale;
    
    void Start()
    {
        startScale = transform.localScale;
        if (this.GetComponent<BoxCollider>() != null)
            this.GetComponent<BoxCollider>().enabled = false;
        LTDescr descr = LeanTween.scale(this.gameObject, new Vector3(startScale.x, startScale.y * 1.1f, startScale.z), 1.0f);
        descr.loopType = LeanTweenType.pingPong;
      
    }
}
