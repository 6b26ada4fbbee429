/// <summary>
/// Compile-time string constants for the app's identity and store links, a title and message for a
/// no-connection popup, and a static array holding the OK button label.
/// </summary>
public static class GlobalStrings {
    // Company
	public const string companyName	= "ObtaBex";

    // App
	public const string appName			= "Some App";
	public const string appId			= "com.obtabex.SomeApp";
	public const string itunesAppId = "TODO";
	public const string googlePlayPublicKey = "TODO";
	public const string itunesAppLink 	= "TODO";
	public const string playStoreAppLink = "TODO";
	public const string amazonStoreLink = "TODO";
    
    // Popups
    public const string etceteraNoInternetTitle = "Connection Error";
    public const string etceteraNoInternetMessage = "Please check that you are connected to the internet and try again";
	public static string[] etceteraOkButton = new string[] { "OK" };
}
