/*
 * Fires when the follower's fire-powerup event arrives. For 20 seconds it sets the maze
 * controller's coin multiplier to 2 and its random coin probability to 30. It then restores both
 * to 1 and removes itself. Apply subscribes a one-shot handler before the base apply, and Remove
 * despawns the active particle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Minotia.Pool;

namespace Dalvizo
{
  public class MidasTouchEffect : ItemEffect
  {
    private const float EFFECT_DURATION = 20f;
    private const int EFFECT_MULTIPLIER = 2;
    private const int DEFAULT_MULTIPLIER = 1;

    private Transform activeParticleTransform;

    public override void Apply(ItemPickup p)
    {
      mazeController.GetFollower().OnFirePowerupEvent += HandleOnFirePowerupEvent;
      base.Apply(p);
    }

    void HandleOnFirePowerupEvent()
    {
      mazeController.GetFollower().OnFirePowerupEvent -= HandleOnFirePowerupEvent;
      StartCoroutine(ActiveRoutine());
    }

    public override IEnumerator ActiveRoutine()
    {
      activeParticleTransform = AddActiveEffect();
      mazeController.SetChloeCoinMultiplier(EFFECT_MULTIPLIER);
      mazeController.SetRandomCoinProbability(30f);
      yield return new WaitForSeconds(EFFECT_DURATION);
      mazeController.SetChloeCoinMultiplier(DEFAULT_MULTIPLIER);
      mazeController.SetRandomCoinProbability(1f);
      Remove();
    }

    public override void Remove()
    {
      activeParticleTransform.Despawn();
      base.Remove();
    }
  }
}
