using UnityEngine;

/// <summary>
/// Only baseValue is serialized; mods and forcing reset when Unity loads this object.
/// </summary>
[System.Serializable]
public class ActorValueFloat
{
    [SerializeField]
    float baseValue;

    float      modValue;
    float      forcedValue;
    /// <summary>
    /// Kept separate from forcedValue so that forcing a value of zero still overrides.
    /// </summary>
    bool       forcedOverride;

    public ActorValueFloat(float baseVal)
    {
        baseValue   = baseVal;
        modValue    = 0f;
        forcedValue = 0f;
    }

    /// <summary>
    /// This is the actual value that should be considered to be used when
    /// evaluating in gameplay. The underlying get will look for a forced
    /// base value (such as setting damage mulitplier to inifnity)
    /// and then fall back to the sum of the base + calculated mods
    /// </summary>
    public float Value 
    {
        get 
        {
            if (forcedOverride) 
            { 
                return forcedValue; 
            }
            // Example: base 10 with mod 2.5 gives 12.5.
            return baseValue + modValue; 
        }
    }
    
    /// <summary>
    /// A mod is added to the base value to give the calculated value.
    /// </summary>
    public float Mod 
    {
        // Replaces the previous mod rather than adding to it.
        set { modValue = value; }
    }

    /// <summary>
    /// Keeps this value at a single unchanging value until SetDefault
    /// lets it fall through to the calculated version again.
    /// </summary>
    public float Force 
    {
        set { forcedValue = value; forcedOverride = true; }
    }

    /// <summary>
    /// "Set Default" means clear any overrides regardless so that the value will fall back to the
    /// base + calculated version (mods or something). Basically removes the ability for a value
    /// to be forced.
    /// </summary>
    public void SetDefault(bool clearMods = false)
    {
        if (clearMods) 
        { 
            modValue = 0f; 
        }

        // Zeroing is only tidy-up; the cleared flag alone makes Value ignore forcedValue.
        forcedValue    = 0f;
        forcedOverride = false;
    }
}
