using Minotia;
using UnityEngine;

using Facebook;

/// <summary>
/// Customer subclass of MinotiaFacebook. Must call Init anytime you plan on using Facebook from the start of the app.
/// </summary>
public class DalvizoFacebookService : MinotiaFacebook {
    /// <summary>
    /// The same object id is used for both asking and sending, so both kinds of request parse to
    /// the same item.
    /// </summary>
    public const string OBJECT_ID_LIFE = "FACEBOOK_LIFE_OBJECT_ID";

    public DalvizoFacebookService() {
    }

    /// <summary>
    /// Asks for live pack, when accepted user responsible for sending back object to user who sent AskFor.
    /// </summary>
    /// <param name="callback">Optional callback that will return the requestID.</param>
    public void AskForLife(FacebookDelegate callback = null) {
        AskForObject("Hey buddy, can you spare a life?", "Select friend...", OBJECT_ID_LIFE, callback);
    }

    /// <summary>
    /// Sends the live pack obejct to friend.
    /// </summary>
    /// <param name="callback">Optional callback that will return the requestID.</param>
    public void SendLife(FacebookDelegate callback = null) {
        SendObject("Hey, have a life!", "Select friend...", OBJECT_ID_LIFE, callback);
    }

    /// <summary>
    /// Sends the life.
    /// </summary>
    /// <param name="friendId">Friend ID.</param>
    /// <param name="callback">Optional callback that will return the requestID.</param>
    public void SendLife(string friendId, FacebookDelegate callback = null) {
        SendObject("Hey, have a life!", "Send life to your friend", OBJECT_ID_LIFE, friendId, callback);
    }

}
