// Stand-in for Amazon Cognito Identity's CognitoAWSCredentials: a local identity (a stable id per install, kept in PlayerPrefs) with plain local test credentials.
using System;
using System.Collections.Generic;
using Amazon.Runtime;
using UnityEngine;

namespace Amazon.CognitoIdentity
{
    public delegate void AmazonCognitoIdentityCallback<TResponse>(AmazonCognitoIdentityResult<TResponse> result);

    public class AmazonCognitoIdentityResult<TResponse>
    {
        public AmazonCognitoIdentityResult(TResponse response, Exception exception, object state)
        {
            Response = response;
            Exception = exception;
            this.state = state;
        }

        public TResponse Response { get; private set; }
        public Exception Exception { get; private set; }
        public object state { get; private set; }
    }

    /// <summary>Signs requests with access key "test", secret "test" (what a local DynamoDB accepts).
    /// The identity id is made on first need as "region:guid" and kept in PlayerPrefs under
    /// "CognitoIdentity.&lt;pool id&gt;" until Clear. Logins are only recorded.</summary>
    public class CognitoAWSCredentials : AWSCredentials
    {
        public class IdentityChangedArgs : EventArgs
        {
            public IdentityChangedArgs(string oldIdentityId, string newIdentityId)
            {
                OldIdentityId = oldIdentityId;
                NewIdentityId = newIdentityId;
            }

            public string OldIdentityId { get; private set; }
            public string NewIdentityId { get; private set; }
        }

        readonly string identityPoolId;
        readonly RegionEndpoint region;
        readonly Dictionary<string, string> logins = new Dictionary<string, string>();
        string lastIdentityId;

        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
            this.identityPoolId = identityPoolId;
            this.region = region;
        }

        public event EventHandler<IdentityChangedArgs> IdentityChangedEvent;

        public int LoginsCount { get { return logins.Count; } }

        string PrefsKey { get { return "CognitoIdentity." + identityPoolId; } }

        public override ImmutableCredentials GetCredentials()
        {
            return new ImmutableCredentials("test", "test", null);
        }

        /// <summary>Answers at once (no network) with this install's identity id, making one if there is none.</summary>
        public void GetIdentityIdAsync(AmazonCognitoIdentityCallback<string> callback, object state)
        {
            string id = PlayerPrefs.GetString(PrefsKey, string.Empty);
            if (id.Length == 0)
            {
                id = region.SystemName + ":" + Guid.NewGuid().ToString();
                PlayerPrefs.SetString(PrefsKey, id);
                PlayerPrefs.Save();
                if (IdentityChangedEvent != null) IdentityChangedEvent(this, new IdentityChangedArgs(lastIdentityId, id));
            }
            lastIdentityId = id;
            if (callback != null) callback(new AmazonCognitoIdentityResult<string>(id, null, state));
        }

        public void AddLogin(string providerName, string token) { logins[providerName] = token; }

        public void RemoveLogin(string providerName) { logins.Remove(providerName); }

        public bool ContainsProvider(string providerName) { return logins.ContainsKey(providerName); }

        /// <summary>Forgets the logins and the identity id: the next GetIdentityIdAsync makes a new identity.</summary>
        public void Clear()
        {
            logins.Clear();
            PlayerPrefs.SetString(PrefsKey, string.Empty);
            PlayerPrefs.Save();
        }
    }
}
