using UnityEngine;

namespace UnityStandardAssets.Cameras
{
    /// <summary>
    /// The main camera's aim: the normal view of the block tower, or a close look at an object of the
    /// tile world.
    /// </summary>
    public class LookatBlockTarget : MonoBehaviour
    {
        // How far the camera stands above what it looks at in the tile world.
        const float TILE_LOOK_HEIGHT = 6f;

        Vector3 normalPosition;
        Quaternion normalRotation;
        public Transform target;

        /// <summary>Takes the camera's place at start-up as the normal view.</summary>
        public void InitLookUp()
        {
            normalPosition = transform.localPosition;
            normalRotation = transform.localRotation;
            target = null;
        }

        public void SetCameraNormal()
        {
            transform.localPosition = normalPosition;
            transform.localRotation = normalRotation;
            target = null;
        }

        /// <summary>Centres the camera over an object at world index (x, y) that covers sx by sy cells.</summary>
        public void LookupTile(Transform tile, float x, float y, float sx, float sy)
        {
            target = tile;
            Vector3 centre = new Vector3((x + (sx - 1) * 0.5f) * ObjectOnTile.TILE_SIZE, 0f, (y - (sy - 1) * 0.5f) * ObjectOnTile.TILE_SIZE);
            transform.localPosition = centre + Vector3.up * TILE_LOOK_HEIGHT;
        }
    }
}
