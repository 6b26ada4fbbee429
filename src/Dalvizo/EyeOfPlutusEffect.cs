/*
 * Points the player toward the closest non-currency pickup or chest by launching a tinted marker
 * from the effect's target toward it; if nothing else is closer, it points to the maze end zone.
 * Apply subscribes a one-shot handler to the follower's fire-powerup event, then runs the base
 * apply. The handler picks the nearest destination and starts ActiveRoutine. The routine launches
 * one marker, casts again, picks again and launches a second marker before removing the effect.
 * SpawnSpecialObject reads the shared nearest field, and endZone is fetched once and cached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Minotia.Pool;
using UnityEngine;

namespace Dalvizo
{
  public class EyeOfPlutusEffect : ItemEffect
  {
    private const float EFFECT_DURATION = 10f;
    private const float SPECIAL_OBJECT_VERTICAL_OFFSET = 0.5f;
    private const float SPECIAL_DURATION = 15f;

    private float endTime;
    private Transform nearest;
    private Transform endZone;
    private ParticleSystem activeParticle;
    private Transform activeParticleTransform;

    public override void Apply(ItemPickup p)
    {
      // Subscribed before base.Apply, which ends by calling CastPowerup on the same follower.
      mazeController.GetFollower().OnFirePowerupEvent += HandleOnFirePowerupEvent;
      base.Apply(p);
    }

    void HandleOnFirePowerupEvent()
    {
      // Unsubscribing first makes the handler run once per Apply.
      mazeController.GetFollower().OnFirePowerupEvent -= HandleOnFirePowerupEvent;
      nearest = GetNearestItem();

      if(!nearest)
      {
        base.Remove();
        return;
      }

      StartCoroutine(ActiveRoutine());
    }

    public override IEnumerator ActiveRoutine()
    {
      activeParticleTransform = AddActiveEffect();
      SpawnSpecialObject();
      // Together with the CAST_DURATION (1.5) wait below, the second marker launches 10 seconds
      // after the first.
      yield return new WaitForSeconds(8.5f);
      mazeController.GetFollower().CastPowerup();
      yield return new WaitForSeconds(CAST_DURATION);

      // Picked again because target may have moved and pickups may be gone by now.
      nearest = GetNearestItem();

      if(!nearest)
      {
        base.Remove();
        yield break;
      }

      SpawnSpecialObject();

      Remove();
    }

    public override void Remove()
    {
      activeParticleTransform.Despawn();
      base.Remove();
    }

    /// <summary>
    /// Returns whichever is closest to target: the end zone, a non-currency pickup or a chest. This
    /// effect's own pickup is left out. The end zone is the starting candidate, so it wins unless
    /// something is strictly closer. Example: end zone at 12, a gem at 5 and a chest at 7 gives the
    /// gem.
    /// </summary>
    private Transform GetNearestItem()
    {
      List<ItemPickup> gems = FindObjectsOfType<ItemPickup>().ToList();
      List<ItemChest> chests = FindObjectsOfType<ItemChest>().ToList();

      gems = gems.FindAll((x) => x.itemData != null && !(x.itemData as ItemData).isCurrency);

      if(gems != null && gems.Contains(pickup))
      {
        gems.Remove(pickup);
      }

      // The source pickup is only taken out of the chest list when its type is exactly ItemChest.
      if(chests != null && pickup.GetType() == typeof(ItemChest) && chests.Contains(pickup as ItemChest))
      {
        chests.Remove(pickup as ItemChest);
      }

      if(endZone == null)
      {
        endZone = mazeController.GetEndZone();
      }

      float nearestDistance = Vector3.Distance(target.position, endZone.position);
      Transform nearestTransform = endZone;

      if(gems != null)
      {
        for(int i = 0; i < gems.Count; i++)
        {
          float distance = Vector3.Distance(target.position, gems[i].transform.position);

          if(distance < nearestDistance && gems[i].itemData && !(gems[i].itemData as ItemData).isCurrency)
          {
            nearestTransform = gems[i].transform;
            nearestDistance = distance;
          }
        }
      }
        
      if(chests != null)
      {
        for(int i = 0; i < chests.Count; i++)
        {
          float distance = Vector3.Distance(target.position, chests[i].transform.position);

          // Strict less-than keeps the earlier candidate on a tie: the end zone first, then gems.
          if(distance < nearestDistance)
          {
            nearestTransform = chests[i].transform;
            nearestDistance = distance;
          }
        }
      }

      return nearestTransform;
    }

    /// <summary>
    /// Spawns the marker half a unit above target and tints it green for the end zone or yellow for
    /// an item. It then gives the marker a velocity of length 2 toward nearest.
    /// </summary>
    void SpawnSpecialObject()
    {
      Transform state = (itemData as ItemData).specialObject.transform.Spawn(target.position + new Vector3(0f, SPECIAL_OBJECT_VERTICAL_OFFSET, 0f), target.rotation, true);

      if(nearest == endZone)
      {
        state.GetComponent<ParticleSystem>().startColor = Color.green;
      }
      else
      {
        state.GetComponent<ParticleSystem>().startColor = Color.yellow;
      }

      Renderer[] rs = state.GetComponentsInChildren<Renderer>();
      foreach(Renderer r in rs)
      {
        // Child renderers take the same tint through their _TintColor shader property.
        r.material.SetColor("_TintColor", state.GetComponent<ParticleSystem>().startColor);
      }

      Vector3 pos = nearest.position;
      // The direction includes the 0.5 height offset. Example: nearest at target plus (3,0,0)
      // gives direction (3,-0.5,0)/3.04 and velocity about (1.97,-0.33,0).
      Vector3 forward = (pos - state.position).normalized;
      Vector3 velocity = forward * 2;
      SM_moveThis_C sm = state.GetComponent<SM_moveThis_C>();
      sm.translationSpeedX = velocity.x;
      sm.translationSpeedY = velocity.y;
      sm.translationSpeedZ = velocity.z;
      sm.DestroyIn(SPECIAL_DURATION);
    }
  }
}
