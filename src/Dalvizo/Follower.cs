using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dalvizo
{
    /// <summary>
    /// The player's companion. It follows the player by default. When given a path it leads along
    /// the waypoints and waits at the last one until it is sent back. It casts the powerups (the
    /// effects wait for OnFirePowerupEvent), hops for joy before releasing extra coins
    /// (OnReleaseItemEvent), and carries the item effects on its geometry object.
    /// </summary>
    public class Follower : MonoBehaviour
    {
        private const float FOLLOW_DISTANCE = 1f;
        private const float CATCH_UP_RATE = 2f;
        private const float WAYPOINT_DISTANCE = 0.05f;
        private const float TURN_SPEED = 10f;
        private const float HOP_HEIGHT = 0.5f;
        private const float REJOICE_DURATION = 1f;
        private const float PICKUP_HOP_DURATION = 0.5f;

        public float speed = 4f;
        public GameObject geometryObject;

        public event BasicDelegate OnFirePowerupEvent;
        public event BasicDelegate OnReleaseItemEvent;

        private FollowerState state = FollowerState.Follow;
        private List<Vector3> path = new List<Vector3>();
        private int pathIndex;
        private Player player;
        private Vector3 geometryRestPosition;

        void Awake()
        {
            if (geometryObject)
                geometryRestPosition = geometryObject.transform.localPosition;
        }

        void Update()
        {
            Vector3 target;
            float step = speed * Time.deltaTime;

            switch (state)
            {
                case FollowerState.Follow:
                    if (!player)
                        player = FindObjectOfType<Player>();
                    if (!player)
                        return;

                    float dist = Vector3.Distance(transform.position, player.Position);
                    if (dist <= FOLLOW_DISTANCE)
                        return;

                    // Faster the farther behind it is, so it keeps up with a hasted player and comes
                    // back quickly from a lead. It stops FOLLOW_DISTANCE short of the player.
                    step = Mathf.Min(Mathf.Max(speed, dist * CATCH_UP_RATE) * Time.deltaTime, dist - FOLLOW_DISTANCE);
                    target = player.Position;
                    break;
                case FollowerState.Lead:
                    while (pathIndex < path.Count && Vector3.Distance(transform.position, path[pathIndex]) <= WAYPOINT_DISTANCE)
                        pathIndex++;

                    // At the end of the path it waits there.
                    if (pathIndex >= path.Count)
                    {
                        state = FollowerState.Idle;
                        return;
                    }
                    target = path[pathIndex];
                    break;
                default:
                    return;
            }

            Vector3 next = Vector3.MoveTowards(transform.position, target, step);
            Vector3 direction = next - transform.position;
            direction.y = 0f;
            if (direction.magnitude > 0.001f)
            {
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(direction), Time.deltaTime * TURN_SPEED);
            }
            transform.position = next;
        }

        /// <summary>
        /// Leads along the waypoints from the first one. An empty path leaves the follower with the
        /// player.
        /// </summary>
        public void PathToDestination(List<Vector3> path)
        {
            this.path = path != null ? new List<Vector3>(path) : new List<Vector3>();
            pathIndex = 0;
            state = this.path.Count > 0 ? FollowerState.Lead : FollowerState.Follow;
        }

        public void ReturnToPlayer()
        {
            SetState(FollowerState.Follow);
        }

        /// <summary>
        /// Lead goes on along the last path given. Idle stops where it is.
        /// </summary>
        public void SetState(FollowerState state)
        {
            this.state = state;
        }

        public void CastPowerup()
        {
            StartCoroutine(HopRoutine(ItemEffect.CAST_DURATION, FirePowerup));
        }

        public void Rejoice()
        {
            StartCoroutine(HopRoutine(REJOICE_DURATION, ReleaseItem));
        }

        public void ItemPickedUp()
        {
            StartCoroutine(HopRoutine(PICKUP_HOP_DURATION, null));
        }

        /// <summary>
        /// Stops and vanishes after the player has gone into the portal.
        /// </summary>
        public void Disappear()
        {
            state = FollowerState.Idle;
            ShowGeometry(false);
        }

        public void ShowGeometry(bool show)
        {
            if (geometryObject)
                geometryObject.SetActive(show);
        }

        private void FirePowerup()
        {
            if (OnFirePowerupEvent != null)
                OnFirePowerupEvent();
        }

        private void ReleaseItem()
        {
            if (OnReleaseItemEvent != null)
                OnReleaseItemEvent();
        }

        /// <summary>
        /// Lifts the geometry up and back down over the duration, then calls done.
        /// </summary>
        private IEnumerator HopRoutine(float duration, BasicDelegate done)
        {
            for (float t = 0f; t < duration; t += Time.deltaTime)
            {
                SetHeight(Mathf.Sin(t / duration * 180f * Mathf.Deg2Rad) * HOP_HEIGHT);
                yield return null;
            }
            SetHeight(0f);

            if (done != null)
                done();
        }

        private void SetHeight(float height)
        {
            if (geometryObject)
                geometryObject.transform.localPosition = geometryRestPosition + Vector3.up * height;
        }
    }
}
