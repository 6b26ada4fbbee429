/*
 * Base class for timed item effects that live as components. Setup runs Inject for the
 * controllers, then SetItemData, then Apply. Apply stores the pickup, stops running coroutines,
 * plays the apply particle at target and calls CastPowerup on the follower. Subclasses use
 * ActiveRoutine and AddActiveEffect for the lasting part and end in Remove. Remove plays the
 * remove particle and destroys the component. target is where all of these particles spawn; by
 * default it is this GameObject's transform.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Minotia.Pool;

namespace Dalvizo
{
  public abstract class ItemEffect : MonoBehaviour
  {
    public const float CAST_DURATION = 1.5f;

    protected ItemData itemData;
    protected Transform _target;
    protected IMazeController mazeController;
    protected IInventoryController inventoryController;
    protected ItemPickup pickup;

    /// <summary>
    /// Falls back to this transform whenever _target is null. Unity's null check also counts a
    /// destroyed target as null.
    /// </summary>
    protected Transform target
    {
      get { if(_target == null) { _target = transform; } return _target; }
      set { _target = value; }
    }

    public void Inject(IMazeController mc, IInventoryController ic)
    {
      mazeController = mc;
      inventoryController = ic;
    }

    public void SetItemData(ItemData i)
    {
      itemData = i;
    }

    /// <summary>
    /// Keeps the apply particle alive for twice its system duration, or 0 when there is none.
    /// Example: a 1.5-second system despawns after 3 seconds.
    /// </summary>
    protected float GetApplyEffectDuration()
    {
      if(itemData && (itemData as ItemData).applyParticle.particle)
      {
        return (itemData as ItemData).applyParticle.particle.duration * 2f;
      }

      return 0f;
    }

    protected float GetRemoveEffectDuration()
    {
      if(itemData && (itemData as ItemData).removeParticle.particle)
      {
        return (itemData as ItemData).removeParticle.particle.duration * 2f;
      }

      return 0f;
    }

    private void OnEnable()
    {
      target = transform;
    }

    public virtual void Apply(ItemPickup p)
    {
      pickup = p;
      // Stopping coroutines first means a second Apply on the same component restarts its routine
      // rather than running two.
      StopAllCoroutines();

      if(itemData && (itemData as ItemData).applyParticle.particle)
      {
        Transform activeParticleTransform = (itemData as ItemData).applyParticle.particle.transform.Spawn(target.position + (itemData as ItemData).applyParticle.offset, target.rotation, true);
        activeParticleTransform.parent = target;
        activeParticleTransform.Despawn(GetApplyEffectDuration());
      }

      mazeController.GetFollower().CastPowerup();
    }

    public virtual IEnumerator ActiveRoutine()
    {
      yield break;
    }

    /// <summary>
    /// Returns null when the item has no active particle. With reparent set to false the particle
    /// stays in world space so it can move on its own.
    /// </summary>
    protected Transform AddActiveEffect(bool reparent = true)
    {
      if(itemData && (itemData as ItemData).activeParticle.particle)
      {
        if((itemData as ItemData).effectApplySound.clip)
        {
          (itemData as ItemData).effectApplySound.PlaySfx();
        }

        Transform activeParticleTransform = (itemData as ItemData).activeParticle.particle.transform.Spawn(target.position + (itemData as ItemData).activeParticle.offset, target.rotation, true);

        if(reparent)
        {
          activeParticleTransform.parent = target;
        }

        return activeParticleTransform;
      }

      return null;
    }

    /// <summary>
    /// The remove particle is parented to target, not to this component, so it outlives the Destroy
    /// below.
    /// </summary>
    public virtual void Remove()
    {
      if(itemData && (itemData as ItemData).removeParticle.particle)
      {
        if((itemData as ItemData).effectRemoveSound.clip)
        {
          (itemData as ItemData).effectRemoveSound.PlaySfx();
        }

        Transform activeParticleTransform = (itemData as ItemData).removeParticle.particle.transform.Spawn(target.position + (itemData as ItemData).removeParticle.offset, target.rotation, true);
        activeParticleTransform.parent = target;
        activeParticleTransform.Despawn(GetRemoveEffectDuration());
      }

      Destroy(this);
    }
  }
}
