using UnityEngine;

// Callback shapes shared across the game (global, so files without a Minotia or Dalvizo using
// reach them).

// no arguments
public delegate void BasicDelegate();

// single values
public delegate void IntDelegate(int value);
public delegate void FloatDelegate(float value);
public delegate void StringDelegate(string value);
public delegate void TextureDelegate(Texture2D texture);

// application model
public delegate void LoginTypeDelegate(UserLoginType type);
public delegate void StateChangeDelegate(AppState state);
public delegate void MinigameChangeDelegate(MinigameType type);

// buttons
public delegate void CVButtonPressDelegate(CVButton button);
