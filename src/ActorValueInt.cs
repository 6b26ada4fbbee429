using UnityEngine;

[System.Serializable]
public class ActorValueInt
{
    [SerializeField]
    int baseValue;
    [SerializeField]
    int modValue;
    [SerializeField]
    int forcedValue;
    /// <summary>
    /// Not serialized, so a saved forcedValue is ignored after Unity loads this object until Force
    /// is set again.
    /// </summary>
    bool       forcedOverride;

    public ActorValueInt(int baseVal)
    {
        baseValue   = baseVal;
        modValue    = 0;
        forcedValue = 0;
    }

    /// <summary>
    /// This is the actual value that should be considered to be used when
    /// evaluating in gameplay. The underlying get will look for a forced
    /// base value (such as setting damage mulitplier to inifnity)
    /// and then fall back to the sum of the base + calculated mods
    /// </summary>
    public int Value {
        get {
            // Int addition is unchecked by default: base int.MaxValue plus mod 1 wraps to
            // int.MinValue.
            return forcedOverride ? forcedValue : baseValue + modValue; 
        }
    }

    /// <summary>
    /// A mod is added to the base value to give the calculated value.
    /// </summary>
    public int Mod { 
        set { 
            // Replaces the previous mod rather than adding to it.
            modValue = value; 
        } 
    }

    /// <summary>
    /// Keeps this value at a single unchanging value until SetDefault
    /// lets it fall through to the calculated version again.
    /// </summary>
    public int Force { 
        set { forcedValue = value; forcedOverride = true; }
    }

    /// <summary>
    /// "Set Default" means clear any overrides regardless so that the value will fall back to the
    /// base + calculated version (mods or something). Basically removes the ability for a value
    /// to be forced.
    /// </summary>
    public void SetDefault(bool clearMods = false)
    {
        if (clearMods) {
            modValue = 0; 
        } 
		
        forcedValue    = 0;
        forcedOverride = false;
    }
}
