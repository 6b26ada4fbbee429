/*
 * Moves a camera toward a fixed offset from a target on the ground plane while turning it to face
 * the target. Whenever the component is enabled, it applies the serialized transparency sort mode
 * to the Camera component.
 */
using UnityEngine;

namespace Dalvizo
{
    public class IsometricCameraFollow : MinotiaBehaviour
    {
        public Transform target;
        public float damping = 10f;
        public Vector3 offset = new Vector3(-12.5f, 10f, -12.5f);

        Vector3 velocity;
        Camera _camera;

        Camera camera
        {
            get
            {
                if (_camera == null)
                {
                    _camera = GetComponent<Camera>();
                }
                return _camera;
            }
            set
            {
                _camera = value;
            }
        }

        [SerializeField]
        TransparencySortMode transparencySortMode;

        void OnEnable()
        {
            camera = GetComponent<Camera>();
            camera.transparencySortMode = transparencySortMode;
        }

        void Update()
        {
            if (target)
            {
                Quaternion rotate = Quaternion.LookRotation(target.position - transform.position);
                // The Slerp fraction is deltaTime × 0.5 × damping, so at 60 fps with damping 10
                // the camera turns about 0.08 of the remaining angle each frame.
                transform.rotation = Quaternion.Slerp(transform.rotation, rotate, Time.deltaTime * 0.5f * damping);

                // Height stays at offset.y whatever the target's y is, and the smoothing time
                // grows with damping and frame time.
                transform.position = Vector3.SmoothDamp(transform.position, new Vector3(offset.x + target.position.x, offset.y, offset.z + target.position.z), ref velocity, Time.deltaTime * damping);
            }
        }
    }
}
