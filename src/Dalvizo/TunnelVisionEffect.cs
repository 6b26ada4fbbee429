/*
 * Sends the follower along a maze path and traces that path with a moving particle. A roll picks
 * the end zone or a random pathfinding node as the destination. Apply builds the path, hands it to
 * the follower and shifts each point by the active particle's offset. It then starts ActiveRoutine
 * at once, without waiting for a fire event. The routine moves the unparented particle point by
 * point and waits 30 seconds. Remove then returns the follower to the player.
 */
using System.Collections;
using System.Collections.Generic;
using Minotia;
using UnityEngine;
using Minotia.Pool;
using Minotia.Utils.MathHelpers;
using Random = System.Random;

namespace Dalvizo
{
  public class TunnelVisionEffect : ItemEffect
  {
    private const float EFFECT_DURATION = 30f;
    private const float PATH_DISTANCE = 0.5f;
    private const float PATH_SPEED = 10f;
    private const float EMISSION_RATE = 10f;
    private static readonly Random random = new Random();

    private ParticleSystem activeParticle;
    private Transform activeParticleTransform;
    private List<Vector3> path = new List<Vector3>();

    public override void Apply(ItemPickup p)
    {
      path.Clear();
      base.Apply(p);

      path = !WillFindCorrectPath() ? mazeController.ReturnPath(target.position, GetRandomDestination()) : mazeController.ReturnPath(target.position, mazeController.GetEndZone().position);

      mazeController.GetFollower().PathToDestination(path);

      for (int i = 0; i < path.Count; i++)
      {
        path[i] += (itemData as ItemData).activeParticle.offset;
      }

      StartCoroutine(ActiveRoutine());
    }

    public override IEnumerator ActiveRoutine()
    {
      activeParticleTransform = AddActiveEffect(false);
      activeParticle = activeParticleTransform.GetComponent<ParticleSystem>();
      yield return StartCoroutine(RouteToDestinationRoutine());
      yield return new WaitForSeconds(EFFECT_DURATION);
      Remove();
    }

    private IEnumerator RouteToDestinationRoutine()
    {
      int index = 0;

      activeParticle.emissionRate = EMISSION_RATE;

      // The break below fires as soon as index reaches the last point, so the particle stops
      // within 0.5 of the second-to-last point. A one-point path breaks on the first frame.
      while(Vector3.Distance(transform.position, path[path.Count - 1]) >= PATH_DISTANCE)
      {
        // Moves toward the current point at 10 units per second while facing it.
        activeParticleTransform.position = Vector3.MoveTowards(activeParticleTransform.position, path[index], Time.deltaTime * PATH_SPEED);
        activeParticleTransform.LookAt(path[index], Vector3.up);

        if(Vector3.Distance(activeParticleTransform.position, path[index]) <= PATH_DISTANCE)
        {
          index = Mathf.Clamp(index + 1, 0, path.Count - 1);
        }

        if(index == path.Count - 1)
        {
          break;
        }

        yield return null;
      }

      activeParticle.emissionRate = 0f;
    }

    public override void Remove()
    {
      mazeController.GetFollower().ReturnToPlayer();
      activeParticleTransform.Despawn();
      base.Remove();
    }

    public Vector3 GetRandomDestination()
    {
      return mazeController.GetPathfindingNodeWithIndex(random.Next(0, mazeController.GetPathfindingNodes().Count)).position;
    }

    public bool WillFindCorrectPath()
    {
      // System.Random.Next excludes its upper bound, so chance runs from 1 to 99. 50 of those 99
      // values pick the end zone, slightly more than half.
      int chance = random.Next(1, 100);

      if(chance <= 50)
      {
        return true;
      }

      return false;
    }
  }
}
