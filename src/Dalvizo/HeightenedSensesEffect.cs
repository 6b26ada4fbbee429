/*
 * Fires when the follower's fire-powerup event arrives. It sets the maze's global trigger distance
 * modifier to 2 and eases the camera orthographic size modifier up to 2. After 30 seconds it
 * restores both to 1, then removes itself. Apply subscribes a one-shot handler before the base
 * apply, and that handler starts ActiveRoutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Minotia.Pool;

namespace Dalvizo
{
  public class HeightenedSensesEffect : ItemEffect
  {
    private const float EFFECT_DURATION = 30f;
    private const float DEFAULT_DISTANCE_MOD = 1f;
    private const float ADJUSTED_DISTANCE_MOD = 2f;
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

      mazeController.SetGlobalTriggerDistanceModifier(ADJUSTED_DISTANCE_MOD);

      // Each frame adds its elapsed time, so going from 1 to 2 takes about one second. Mathf.Min
      // stops the last step from overshooting; the shrink loop below mirrors this with Mathf.Max.
      while(mazeController.GetCameraOrthographicSizeModifier() < ADJUSTED_DISTANCE_MOD)
      {
        mazeController.SetCameraOrthographicSizeModifier(Mathf.Min(mazeController.GetCameraOrthographicSizeModifier() + Time.deltaTime, ADJUSTED_DISTANCE_MOD));
        yield return null;
      }

      yield return new WaitForSeconds(EFFECT_DURATION);

      mazeController.SetGlobalTriggerDistanceModifier(DEFAULT_DISTANCE_MOD);

      while(mazeController.GetCameraOrthographicSizeModifier() > DEFAULT_DISTANCE_MOD)
      {
        mazeController.SetCameraOrthographicSizeModifier(Mathf.Max(mazeController.GetCameraOrthographicSizeModifier() - Time.deltaTime, DEFAULT_DISTANCE_MOD));
        yield return null;
      }

      Remove();
    }

    public override void Remove()
    {
      activeParticleTransform.Despawn();
      base.Remove();
    }
  }
}
