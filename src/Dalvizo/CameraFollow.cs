/*
 * Keeps the camera trailing a target. The pitch is set once from rotation at start. Each frame, x
 * and z ease toward the target through SmoothDamp, while y snaps to the target's height plus
 * height.
 */
using UnityEngine;

namespace Dalvizo
{
    public class CameraFollow : MonoBehaviour
    {
        public Transform target;

        public float distance;
        public float height;

        public Vector3 velocity;

        public float rotation;
        public float smoothTime;

        void Start()
        {
            transform.rotation = Quaternion.Euler(rotation, 0, 0);
        }

        void Update()
        {
            transform.position = new Vector3(
                Mathf.SmoothDamp(transform.position.x, target.position.x, ref velocity.x, smoothTime),
                target.position.y + height,
                Mathf.SmoothDamp(transform.position.z, target.position.z - distance, ref velocity.z, smoothTime)
            );
        }
    }
}
