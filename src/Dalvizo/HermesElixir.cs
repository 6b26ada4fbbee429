/*
 * Fires when the follower's fire-powerup event arrives. It doubles the player's speed for 30
 * seconds and shows the active particle on each foot. Apply subscribes a one-shot handler before
 * the base apply. Remove despawns both foot particles and resets the speed modifier to 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Minotia.Pool;

namespace Dalvizo
{
  public class HermesElixir : ItemEffect
  {
    private const float EFFECT_DURATION = 30f;
    private const float EFFECT_SPEED_MODIFIER = 2f;
    private const float DEFAULT_SPEED_MODIFIER = 1f;
    private Transform activeParticleTransformL;
    private Transform activeParticleTransformR;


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
      mazeController.GetPlayer().SetSpeedModifier(EFFECT_SPEED_MODIFIER);

      // AddActiveEffect spawns at target and parents to it, so _target points at each foot in
      // turn. It then moves to the follower's geometry, where the base Remove places the remove
      // particle.
      _target = mazeController.GetPlayer().leftFoot;
      activeParticleTransformL = AddActiveEffect();
      activeParticleTransformL.transform.localEulerAngles = new Vector3(90f, 0f, 0f);

      _target = mazeController.GetPlayer().rightFoot;
      activeParticleTransformR = AddActiveEffect();
      activeParticleTransformR.transform.localEulerAngles = new Vector3(90f, 0f, 0f);

      _target = mazeController.GetFollower().geometryObject.transform;

      yield return new WaitForSeconds(EFFECT_DURATION);

      Remove();
    }

    public override void Remove()
    {
      activeParticleTransformL.Despawn();
      activeParticleTransformR.Despawn();

      mazeController.GetPlayer().SetSpeedModifier(DEFAULT_SPEED_MODIFIER);

      base.Remove();
    }
  }
}
