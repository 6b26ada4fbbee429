using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dalvizo
{
    /// <summary>
    /// The player character. While it may be controlled, the on-screen joystick moves it along the
    /// isometric camera's axes. It moves by setting its rigidbody's velocity, so walls, gates and the
    /// closed portal stop it. It steps out of the start portal, jumps into the exit, dies and comes
    /// back. It also carries the collected stones and hosts the maze controller's coroutines.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class Player : MinotiaBehaviour
    {
        private const float TURN_SPEED = 15f;
        private const float PORTAL_EXIT_DISTANCE = 0.5f;
        private const float PORTAL_JUMP_TIME = 0.75f;
        private const float PORTAL_JUMP_HEIGHT = 1f;

        public float speed = 3f;
        public GameObject geometryObject;
        public Transform leftFoot;
        public Transform rightFoot;

        // Made by the first resonance stone collected, so it is not filled in from the scene.
        [System.NonSerialized]
        public Orbiter stoneOrbiter;
        // Keyed by gate colour. Gates resize the particle of the stone that matches them.
        public Dictionary<Color, Transform> stonesInPossession = new Dictionary<Color, Transform>();

        private bool canControl;
        private bool isDead;
        private float speedModifier = 1f;
        // Last joystick input, (x, y, 0) in -1..1.
        private Vector3 stick;
        // Used instead of the joystick while the player steps out of the start portal.
        private Vector3 portalVelocity;

        public Vector3 Position
        {
            get { return transform.position; }
        }

        void Awake()
        {
            // The player runs on the maze's plane at the height the maze places it; it does not fall.
            if (CachedRigidbody != null)
                CachedRigidbody.useGravity = false;
        }

        void OnEnable()
        {
            CNAbstractController.ControllerMovedEvent += HandleControllerMovedEvent;
            CNAbstractController.FingerLiftedEvent += HandleFingerLiftedEvent;
        }

        /// <summary>
        /// The joystick events are static, so they are removed here.
        /// </summary>
        void OnDisable()
        {
            CNAbstractController.ControllerMovedEvent -= HandleControllerMovedEvent;
            CNAbstractController.FingerLiftedEvent -= HandleFingerLiftedEvent;
        }

        private void HandleControllerMovedEvent(Vector3 input, CNAbstractController controller)
        {
            stick = input;
        }

        private void HandleFingerLiftedEvent(CNAbstractController controller)
        {
            stick = Vector3.zero;
        }

        void FixedUpdate()
        {
            Rigidbody body = CachedRigidbody;
            if (body == null)
                return;

            Vector3 velocity = portalVelocity;
            if (canControl && !isDead)
            {
                velocity = GetMoveDirection() * speed * speedModifier;
            }
            body.velocity = velocity;

            // Turns toward the way it runs.
            if (velocity.magnitude > 0.01f)
            {
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(velocity), Time.deltaTime * TURN_SPEED);
            }
        }

        /// <summary>
        /// Maps the stick onto the ground plane: up on the stick is the camera's forward, flattened,
        /// and right is at a right angle to it. A full diagonal is not faster than a straight push.
        /// </summary>
        private Vector3 GetMoveDirection()
        {
            Vector3 forward = new Vector3(0f, 0f, 1f);
            Camera cam = Camera.main;
            if (cam)
            {
                forward = cam.transform.forward;
                forward.y = 0f;
                forward = forward.normalized;
            }
            Vector3 right = Vector3.Cross(Vector3.up, forward);

            Vector3 move = right * stick.x + forward * stick.y;
            return move.magnitude > 1f ? move.normalized : move;
        }

        public bool GetCanControl()
        {
            return canControl;
        }

        public void SetCanControl(bool canControl)
        {
            this.canControl = canControl;
        }

        public void SetSpeedModifier(float modifier)
        {
            speedModifier = modifier;
        }

        public void ShowGeometry(bool show)
        {
            if (geometryObject)
                geometryObject.SetActive(show);
        }

        /// <summary>
        /// Steps forward out of the start portal, the way the player was turned when placed on it.
        /// </summary>
        public void ExitPortal()
        {
            StartCoroutine(ExitPortalRoutine());
        }

        private IEnumerator ExitPortalRoutine()
        {
            Vector3 direction = transform.forward;
            direction.y = 0f;
            portalVelocity = direction.normalized * speed;
            yield return new WaitForSeconds(PORTAL_EXIT_DISTANCE / speed);
            portalVelocity = Vector3.zero;
        }

        /// <summary>
        /// Jumps from where the player stands into the exit portal. On landing the portal plays its
        /// splash and the bonus coins burst out, back toward the jump point.
        /// </summary>
        public void EnterPortal()
        {
            StartCoroutine(EnterPortalRoutine());
        }

        private IEnumerator EnterPortalRoutine()
        {
            EndZone endZone = FindObjectOfType<EndZone>();
            if (!endZone)
                yield break;

            Vector3 jumpLocation = transform.position;
            Vector3 portal = endZone.transform.position;
            // Out of the physics while it jumps: the arc rises above the exit's trigger and would
            // enter it again as it comes down.
            GetComponent<Collider>().enabled = false;

            for (float t = 0f; t < 1f; t += Time.deltaTime / PORTAL_JUMP_TIME)
            {
                transform.position = Vector3.Lerp(jumpLocation, portal, t) + Vector3.up * (Mathf.Sin(t * 180f * Mathf.Deg2Rad) * PORTAL_JUMP_HEIGHT);
                yield return null;
            }
            transform.position = portal;

            endZone.TriggerPortalEntered();
            if (endZone.mazeController != null)
                endZone.mazeController.BurstOutBonusCoins(jumpLocation);
        }

        /// <summary>
        /// Stops and hides the player until Resurrect.
        /// </summary>
        public void Kill()
        {
            isDead = true;
            canControl = false;
            ShowGeometry(false);
        }

        public bool IsDead()
        {
            return isDead;
        }

        /// <summary>
        /// Brings the player back where it fell. The maze controller gives back control.
        /// </summary>
        public void Resurrect()
        {
            isDead = false;
            ShowGeometry(true);
        }
    }
}
