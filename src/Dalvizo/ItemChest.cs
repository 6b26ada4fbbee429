/*
 * A pickup that, on the player's first trigger entry, rolls a reward, opens and despawns itself.
 * OnEnable resets the used flag, re-enables the collider and plays the appear animation, so a
 * respawned chest starts fresh. OnTriggerEnter picks the reward and either triggers it through its
 * pickup prefab or adds it to the inventory. It also shows the reward's chest visual over the
 * follower and schedules CloseChest and the despawn.
 */
using UnityEngine;
using UnityEngine.Analytics;
using Minotia.Pool;

namespace Dalvizo
{
  public class ItemChest : ItemPickup
  {
    [SerializeField] public ItemList itemList;

    private Animator _animator;
    private bool used;
    [SerializeField] private AudioEvent openSound;
    private BoxCollider boxCollider;
    [SerializeField] private bool useOnCollect = true;

    private Animator animator
    {
      get
      {
        if(_animator == null)
        {
          _animator = GetComponent<Animator>();
        }

        return _animator;
      }
      set
      {
        _animator = value;
      }
    }
      
    private void OnEnable()
    {
      used = false;
      animator = GetComponent<Animator>();
      boxCollider = GetComponentInChildren<BoxCollider>();

      if(boxCollider)
      {
        boxCollider.enabled = true;
      }

      if(animator)
      {
        animator.SetTrigger("Appear");
      }
    }

    public override void OnTriggerEnter(Collider col)
    {
      if(col.GetComponent<Player>() && !used)
      {
        if(openSound.clip)
        {
          openSound.PlaySfx();
        }

        TutorialManager.TriggerEvent(GameEvent.ITEM_PICKUP, true, GetType().ToString());

        // The int overload of Random.Range excludes its upper bound. With 4 listed items the roll
        // is 0 to 4, giving the 50-coin reward a 1 in 5 chance; any other roll draws from the
        // list.
        int randomChance = Random.Range(0, itemList.itemData.Count + 1);

        ItemData item;

        if(randomChance == 0)
        {
          item = inventoryController.Get50CoinData();
        }
        else
        {
          item = itemList.itemData.RandomElement();
        }

        if(useOnCollect)
        {
          item.pickupPrefab.DelayedTrigger(col.GetComponent<Player>(), inventoryController, mazeController, 2f, false, true);
        }
        else
        {
          inventoryController.AddItem(item, item.amount);
        }

        if(item.chestObject)
        {
          // Spawned above the chest, then reparented to the follower's geometry at 1.5 units up,
          // so the visual floats over the follower for 3 seconds.
          Transform activeParticleTransform = item.chestObject.transform.Spawn(transform.position + new Vector3(0f, 0.5f, 0f), transform.rotation, true);
          activeParticleTransform.parent = mazeController.GetFollower().geometryObject.transform;
          activeParticleTransform.localPosition = new Vector3(0f, 1.5f, 0f);
          activeParticleTransform.Despawn(3f);
        }

        if(animator)
        {
          animator.SetTrigger("Open");
          Invoke("CloseChest", 2.5f);
        }

        transform.Despawn(5f);

        if(boxCollider)
        {
          boxCollider.enabled = false;
        }

        // Blocks repeat triggers during the 5-second despawn delay.
        used = true;
        AnalyticsManager.OnPickUp(mazeController.GetMazeInfo().levelId, mazeController.GetMazeAttempts(), GetType().ToString());
      }
    }

    void CloseChest()
    {
      if(animator)
      {
        animator.SetTrigger("Close");
      }
    }
  }
}
