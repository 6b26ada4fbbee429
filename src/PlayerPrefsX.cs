using UnityEngine;

/// <summary>
/// PlayerPrefs for bools, kept as ints: 1 for true, 0 for false.
/// </summary>
public static class PlayerPrefsX
{
    public static void SetBool(string name, bool value)
    {
        PlayerPrefs.SetInt(name, value ? 1 : 0);
    }

    /// <summary>
    /// defaultValue when nothing is stored under name.
    /// </summary>
    public static bool GetBool(string name, bool defaultValue)
    {
        return PlayerPrefs.GetInt(name, defaultValue ? 1 : 0) == 1;
    }
}
