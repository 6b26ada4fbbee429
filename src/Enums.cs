/// <summary>
/// Application states kept by ApplicationModel; the game names none of them yet, so an unset state
/// is simply 0.
/// </summary>
public enum AppState
{
}

/// <summary>
/// Minigames ApplicationModel can mark as active; the game names none of them yet.
/// </summary>
public enum MinigameType
{
}

/// <summary>
/// How the player signed in. Unknown is -1, the value UserData.LoginType reads when nothing is
/// stored, so a first launch shows the login screen. Manual (play without an account) is 0, the
/// default that GameState's sync check treats as not signed in.
/// </summary>
public enum UserLoginType
{
    Unknown = -1,
    Manual = 0,
    Facebook = 1
}

public enum MusicType
{
    /// <summary>
    /// Normal tracks play once and alternate; Boss and Lost loop.
    /// </summary>
    Normal,
    Boss,
    Lost
}

/// <summary>
/// Screen shapes, long side to short side, landscape first then portrait.
/// </summary>
public enum AspectRatio
{
    Unknown,
    FourThree,
    ThreeFour,
    ThreeTwo,
    TwoThree,
    EightFive,
    FiveEight,
    SixteenNine,
    NineSixteen
}

/// <summary>
/// Buttons of UIHeader; setButtonActive handles all but home.
/// </summary>
public enum HeaderButton
{
    menu,
    refresh,
    back,
    home
}
