using System.Collections;
using System.Collections.Generic;
using System;
using Minotia.Services;
using UnityEngine;

namespace Minotia.Services
{
	public class WebDataService: MinotiaClass
	{
		private string BASE_PARSE_URL = "https://api.parse.com/1/";
		private string USERNAME_KEY = "username";
		private string PASSWORD_KEY = "password";
		private string LOGIN_URL = "login";
		private string ANALYTICS_URL = "AnalyticsEvent";

		private string PARSE_APP_ID = "YOUR_PARSE_APP_ID";
		private string PARSE_REST_API_KEY = "YOUR_PARSE_REST_API_KEY";

		/// <summary>
		/// Entries are added per request and removed once the request completes, when the WWW
		/// object is disposed.
		/// </summary>
		private Dictionary<WWW, CreateObjectRequest> createObjectRequestCacheWWW = new Dictionary<WWW, CreateObjectRequest>();


		public virtual bool AuthenticateUser()
		{
			return false;
		}

		public virtual IEnumerator RefreshData()
		{
			yield return null;
		}

		public virtual DataModel RetrievedData()
		{
			return null;
		}

		public virtual void SendAnalytics(string user, string data)
		{
		}

		public virtual void Finalise(object obj)
		{
		}

		#region WWW

		private void OnCreateObjectRequestComplete(WWW request)
		{
			// A WWW missing from the cache is logged and left without disposal or any event, so
			// its CompleteEvent never fires.
			if(!createObjectRequestCacheWWW.ContainsKey(request))
			{
				Debug.LogError("Request returned without being in cache!  THIS SHOULD NOT OCCUR.");
				return;
			}

			// The flags and response are all set before CompleteEvent runs, so a listener sees the
			// finished state.
			createObjectRequestCacheWWW[request].isComplete = true;

			// A null or empty error counts as success, and response then holds the body text.
			// Otherwise response holds the error message instead.
			if(string.IsNullOrEmpty(request.error))
			{
				createObjectRequestCacheWWW[request].isFaulted = false;
				createObjectRequestCacheWWW[request].response = request.text;
			}
			else
			{
				createObjectRequestCacheWWW[request].isFaulted = true;
				createObjectRequestCacheWWW[request].response = request.error;
			}

			if(createObjectRequestCacheWWW[request].CompleteEvent != null)
			{
				createObjectRequestCacheWWW[request].CompleteEvent(createObjectRequestCacheWWW[request]);
			}

			// The entry is removed and the WWW disposed only after the event has run, so the
			// lookups above all hit a live entry.
			createObjectRequestCacheWWW.Remove(request);
			request.Dispose();
		}

		public IEnumerator DoGETRequestWWWEncoded(CreateObjectRequest requestObject)
		{
			Dictionary<string, string> headers = new Dictionary<string, string>();

			headers.Add("X-Parse-Application-Id", PARSE_APP_ID);
			headers.Add("X-Parse-REST-API-Key", PARSE_REST_API_KEY);

			// Dictionary.Add throws if the caller's headers repeat a key already added above. That
			// happens before any WWW exists, so no cache entry is left behind.
			foreach(KeyValuePair<string, string> entry in requestObject.headers)
			{
				headers.Add(entry.Key, entry.Value);
			}


			// The log shows the unencoded variable string appended to the URL. The request below
			// instead sends GetVarString(true) as UTF-8 body bytes against the bare endpoint URL.
			Debug.Log("GET request to URL: " + BASE_PARSE_URL + requestObject.endpoint + requestObject.GetVarString(false));

			WWW request = new WWW(BASE_PARSE_URL + requestObject.endpoint, System.Text.Encoding.GetEncoding("UTF-8").GetBytes(requestObject.GetVarString(true)), headers);

			// Each new WWW is a distinct key, so this Add does not collide while earlier requests
			// are still pending.
			createObjectRequestCacheWWW.Add(request, requestObject);

			// Yielding a WWW suspends the coroutine until the download finishes or fails.
			yield return request;

			OnCreateObjectRequestComplete(request);
		}

		public IEnumerator DoGETRequestWWW(CreateObjectRequest requestObject)
		{
			Dictionary<string, string> headers = new Dictionary<string, string>();

			headers.Add("X-Parse-Application-Id", PARSE_APP_ID);
			headers.Add("X-Parse-REST-API-Key", PARSE_REST_API_KEY);

			foreach(KeyValuePair<string, string> entry in requestObject.headers)
			{
				headers.Add(entry.Key, entry.Value);
			}


			Debug.Log("GET request to URL: " + BASE_PARSE_URL + requestObject.endpoint + requestObject.GetVarString(false));

			// Here the unencoded variables go in the URL and the body is null.
			WWW request = new WWW(BASE_PARSE_URL + requestObject.endpoint + requestObject.GetVarString(false), null, headers);

			createObjectRequestCacheWWW.Add(request, requestObject);

			yield return request;

			OnCreateObjectRequestComplete(request);
		}

		public IEnumerator DoPOSTRequestWWW(CreateObjectRequest requestObject)
		{
			Dictionary<string, string> headers = new Dictionary<string, string>();
			
			// A Content-Type entry in requestObject.headers would throw here on the duplicate key.
			headers.Add("Content-Type", "application/json");
			headers.Add("X-Parse-Application-Id", PARSE_APP_ID);
			headers.Add("X-Parse-REST-API-Key", PARSE_REST_API_KEY);

			foreach(KeyValuePair<string, string> entry in requestObject.headers)
			{
				headers.Add(entry.Key, entry.Value);
			}


			// requestObject.json is sent as UTF-8 bytes to the endpoint, with no query string.
			WWW request = new WWW(BASE_PARSE_URL + requestObject.endpoint, System.Text.Encoding.UTF8.GetBytes(requestObject.json), headers);

			createObjectRequestCacheWWW.Add(request, requestObject);

			yield return request;

			OnCreateObjectRequestComplete(request);
		}

		#endregion
	}
}
