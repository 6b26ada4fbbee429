using System.Collections.Generic;
using UnityEngine;

namespace Dalvizo
{
    /// <summary>
    /// The minotaur of DefeatTheBoss levels. From the maze's start it chases the player over the
    /// pathfinding nodes, but never onto a tile an enemy may not walk on, such as the river before
    /// its tokens are collected. Catching the player ends the run. A collected thunderbolt leaves
    /// it weakened and standing still for a while, and touching it then defeats it. A restart
    /// sends it back to its spawn tile.
    /// </summary>
    public class Boss : MonoBehaviour
    {
        private const float CATCH_DISTANCE = 0.6f;
        private const float VULNERABLE_DURATION = 10f;
        private const float REPATH_INTERVAL = 0.5f;
        private const float WAYPOINT_DISTANCE = 0.05f;
        private const float TILE_RADIUS = 0.5f;
        private const float TURN_SPEED = 10f;

        public float speed = 2f;

        private IInventoryController inventoryController;
        private IMazeController mazeController;
        private Tile homeTile;
        private Tile[] tiles;

        private bool hunting;
        // Seconds of weakness left after a thunderbolt.
        private float vulnerableTime;
        private float repathTime;
        private List<Vector3> path = new List<Vector3>();
        private int pathIndex;

        public void Inject(IInventoryController ic, IMazeController mc, Tile tile)
        {
            inventoryController = ic;
            mazeController = mc;
            homeTile = tile;
            tiles = FindObjectsOfType<Tile>();

            // Removed first, so a boss injected again after a pool respawn is not subscribed twice.
            mc.OnMazeStartEvent -= HandleMazeStartEvent;
            mc.OnMazeRestartEvent -= HandleMazeRestartEvent;
            mc.OnThunderboltCollectedEvent -= HandleThunderboltCollectedEvent;
            mc.OnMazeStartEvent += HandleMazeStartEvent;
            mc.OnMazeRestartEvent += HandleMazeRestartEvent;
            mc.OnThunderboltCollectedEvent += HandleThunderboltCollectedEvent;

            hunting = false;
            ResetToHome();
        }

        private void HandleMazeStartEvent()
        {
            hunting = true;
        }

        private void HandleMazeRestartEvent()
        {
            ResetToHome();
            hunting = true;
        }

        private void HandleThunderboltCollectedEvent()
        {
            vulnerableTime = VULNERABLE_DURATION;
        }

        private void ResetToHome()
        {
            if (homeTile)
                transform.position = homeTile.transform.position;
            vulnerableTime = 0f;
            repathTime = 0f;
            path.Clear();
        }

        void Update()
        {
            if (mazeController == null)
                return;

            if (vulnerableTime > 0f)
                vulnerableTime -= Time.deltaTime;

            Player player = mazeController.GetPlayer();
            if (!hunting || !player || player.IsDead() || !player.GetCanControl())
                return;

            if (FlatDistance(transform.position, player.Position) < CATCH_DISTANCE)
            {
                if (vulnerableTime > 0f)
                    Defeat();
                else
                    CatchPlayer();
                return;
            }

            // Weakened, it stands still.
            if (vulnerableTime > 0f)
                return;

            repathTime -= Time.deltaTime;
            if (repathTime <= 0f)
            {
                repathTime = REPATH_INTERVAL;
                FindPathTo(player.Position);
            }

            while (pathIndex < path.Count && FlatDistance(transform.position, path[pathIndex]) <= WAYPOINT_DISTANCE)
                pathIndex++;

            Vector3 target;
            if (pathIndex < path.Count)
            {
                target = path[pathIndex];
            }
            else if (path.Count > 0 && FlatDistance(path[path.Count - 1], player.Position) < TILE_RADIUS * 1.5f)
            {
                // On the player's own tile it closes in directly.
                target = player.Position;
            }
            else
            {
                return;
            }

            target.y = transform.position.y;
            Vector3 direction = target - transform.position;
            if (direction.magnitude > 0.001f)
            {
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(direction), Time.deltaTime * TURN_SPEED);
            }
            transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
        }

        /// <summary>
        /// Asks the maze for a route and cuts it at the first tile an enemy may not walk on.
        /// </summary>
        private void FindPathTo(Vector3 goal)
        {
            path = mazeController.ReturnPath(transform.position, goal);
            pathIndex = 0;

            for (int i = 0; i < path.Count; i++)
            {
                Tile tile = TileAt(path[i]);
                if (tile && !tile.IsValidTileForAIToWalk())
                {
                    path.RemoveRange(i, path.Count - i);
                    break;
                }
            }

            // Between the first two waypoints already, it goes on to the second instead of turning
            // back.
            if (path.Count > 1 && FlatDistance(transform.position, path[1]) < FlatDistance(path[0], path[1]))
                pathIndex = 1;
        }

        private Tile TileAt(Vector3 pos)
        {
            foreach (Tile tile in tiles)
            {
                if (tile && FlatDistance(tile.transform.position, pos) < TILE_RADIUS)
                    return tile;
            }
            return null;
        }

        /// <summary>
        /// The run ends as if time ran out. The maze controller then kills the player.
        /// </summary>
        private void CatchPlayer()
        {
            hunting = false;
            AnalyticsManager.OnKilledByBoss(mazeController.GetMazeInfo().levelId, mazeController.GetMazeAttempts());
            mazeController.ForceLoss();
        }

        private void Defeat()
        {
            hunting = false;
            mazeController.GetBosses().Remove(this);
            mazeController.OnMazeStartEvent -= HandleMazeStartEvent;
            mazeController.OnMazeRestartEvent -= HandleMazeRestartEvent;
            mazeController.OnThunderboltCollectedEvent -= HandleThunderboltCollectedEvent;

            AnalyticsManager.OnBossKill(mazeController.GetMazeInfo().levelId, mazeController.GetMazeAttempts());
            Minotia.Pool.Pool.Despawn(transform);
        }

        private static float FlatDistance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            d.y = 0f;
            return d.magnitude;
        }
    }
}
