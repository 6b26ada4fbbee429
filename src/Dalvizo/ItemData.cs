/*
 * An asset that describes one item. It holds store pricing and visibility, the pickup prefab,
 * display text, and the particles, objects and sounds its effect uses. ApplyEffectScript maps the
 * effect enum to an ItemEffect component on the receiver, replacing any existing component of that
 * type.
 */
using Minotia;
using UnityEngine;

namespace Dalvizo
{
  public class ItemData : ScriptableObject
  {
    public int price;
    public bool isCurrency;
    public bool isInAppPurchase;
    public ItemData template;
    public ItemPickup pickupPrefab;
    public string icon;
    public string descriptiveName = string.Empty;
    [Multiline] public string description = string.Empty;
    public ItemEffectType effect;
    public ParticleEvent applyParticle;
    public ParticleEvent activeParticle;
    public ParticleEvent removeParticle;
    public GameObject specialObject;
    public GameObject impactObject;
    public GameObject chestObject;
    public AudioEvent collectSound;
    public AudioEvent effectApplySound;
    public AudioEvent effectActiveSound;
    public AudioEvent effectRemoveSound;
    /// <summary>
    /// ItemChest passes this count to AddItem when it stores a reward instead of using it.
    /// </summary>
    public int amount = 1;
    public int purchasedAmount = 3;
    public float storePrice = 0.99f;
    public string uniBillId;
    public bool isShownInStore = true;
    public bool isShownInInventory = true;

    /// <summary>
    /// Returns the newly added component, or null for None and for values without a case. The
    /// returned component has no controllers or item data until Inject and SetItemData are called,
    /// and its Apply reads the maze controller. Because Unity's Destroy runs at the end of the
    /// frame, the old and new components briefly coexist on the receiver.
    /// </summary>
    public ItemEffect ApplyEffectScript(GameObject receiver)
    {
      switch(effect)
      {
        case ItemEffectType.None:
        return null;
        case ItemEffectType.AriadnesString:
        AriandnesStringEffect aes = receiver.GetComponent<AriandnesStringEffect>() ? receiver.GetComponent<AriandnesStringEffect>() : null;
        if(aes)
        {
          // Remove is virtual, so the old effect runs its own cleanup first, such as despawning
          // its active particle. It then plays the remove particle and destroys itself.
          aes.Remove();
        }
        aes = receiver.AddComponent<AriandnesStringEffect>();
        return aes;
        case ItemEffectType.EyeOfPlutus:
        EyeOfPlutusEffect eopes = receiver.GetComponent<EyeOfPlutusEffect>() ? receiver.GetComponent<EyeOfPlutusEffect>() : null;
        if(eopes)
        {
          eopes.Remove();
        }
        eopes = receiver.AddComponent<EyeOfPlutusEffect>();
        return eopes;
        case ItemEffectType.MidasTouch:
        MidasTouchEffect mtes = receiver.GetComponent<MidasTouchEffect>() ? receiver.GetComponent<MidasTouchEffect>() : null;
        if(mtes)
        {
          mtes.Remove();
        }
        mtes = receiver.AddComponent<MidasTouchEffect>();
        return mtes;
        case ItemEffectType.AthenasWay:
        AthenasWayEffect awes = receiver.GetComponent<AthenasWayEffect>() ? receiver.GetComponent<AthenasWayEffect>() : null;
        if(awes)
        {
          awes.Remove();
        }
        awes = receiver.AddComponent<AthenasWayEffect>();
        return awes;
        case ItemEffectType.HermesElixir:
        HermesElixir hes = receiver.GetComponent<HermesElixir>() ? receiver.GetComponent<HermesElixir>() : null;
        if(hes)
        {
          hes.Remove();
        }
        hes = receiver.AddComponent<HermesElixir>();
        return hes;
        case ItemEffectType.KronosBlessing:
        KronosBlessingEffect kbes = receiver.GetComponent<KronosBlessingEffect>() ? receiver.GetComponent<KronosBlessingEffect>() : null;
        if(kbes)
        {
          kbes.Remove();
        }
        kbes = receiver.AddComponent<KronosBlessingEffect>();
        return kbes;
        case ItemEffectType.AphroditesDesire:
        AphroditesDesireEffect ades = receiver.GetComponent<AphroditesDesireEffect>() ? receiver.GetComponent<AphroditesDesireEffect>() : null;
        if(ades)
        {
          ades.Remove();
        }
        ades = receiver.AddComponent<AphroditesDesireEffect>();
        return ades;
        case ItemEffectType.TunnelVision:
        TunnelVisionEffect tves = receiver.GetComponent<TunnelVisionEffect>() ? receiver.GetComponent<TunnelVisionEffect>() : null;
        if(tves)
        {
          tves.Remove();
        }
        tves = receiver.AddComponent<TunnelVisionEffect>();
        return tves;
        case ItemEffectType.HeightenedSenses:
        HeightenedSensesEffect hses = receiver.GetComponent<HeightenedSensesEffect>() ? receiver.GetComponent<HeightenedSensesEffect>() : null;
        if(hses)
        {
          hses.Remove();
        }
        hses = receiver.AddComponent<HeightenedSensesEffect>();
        return hses;
        // Other enum values attach nothing.
        default:
        return null;
      }
    }
  }
}
