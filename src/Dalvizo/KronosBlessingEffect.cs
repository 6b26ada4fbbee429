/*
 * Fires when the follower's fire-powerup event arrives. It calls AddTime(60) on the maze
 * controller, shows the active particle for 5 seconds, then removes itself. The handler
 * unsubscribes itself, so each Apply adds the time once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Minotia.Pool;

namespace Dalvizo
{
  public class KronosBlessingEffect : ItemEffect
  {
    private const float EFFECT_VALUE = 60f;
    private const float EFFECT_DURATION = 5f;
    private Transform activeParticleTransform;

    public override void Apply(ItemPickup p)
    {
      mazeController.GetFollower().OnFirePowerupEvent += HandleOnFirePowerupEvent;
      base.Apply(p);
    }

    void HandleOnFirePowerupEvent()
    {
      mazeController.GetFollower().OnFirePowerupEvent -= HandleOnFirePowerupEvent;
      mazeController.AddTime(EFFECT_VALUE);
      StartCoroutine(ActiveRoutine());
    }

    public override IEnumerator ActiveRoutine()
    {
      activeParticleTransform = AddActiveEffect();
      yield return new WaitForSeconds(EFFECT_DURATION);
      Remove();
    }

    public override void Remove()
    {
      activeParticleTransform.Despawn();
      base.Remove();
    }
  }
}
