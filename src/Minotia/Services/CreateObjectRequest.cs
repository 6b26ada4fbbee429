/*
 * Holds the parts of a web request: an endpoint, a JSON body, headers, ordered key/value pairs,
 * and completion flags with a CompleteEvent for whoever runs it. Each time the pairs are asked for
 * as a query string, an escaped string or a UTF-8 byte body, they are rebuilt from the current
 * list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Minotia;

namespace Minotia.Services {
    // request class for create/update (POST method)
    public class CreateObjectRequest {

        public bool isComplete = false;
        public bool isFaulted = false; // true if the request timed out or failed for some reason

        public System.Action<CreateObjectRequest> CompleteEvent;

        public string json = string.Empty;
        public string endpoint = string.Empty;
        public string response = string.Empty; // add variable to hold the web call response
        public Dictionary<string,string> headers = new Dictionary<string, string>();

        public List<KeyValuePair<string, string>> vars = new List<KeyValuePair<string, string>>();

        public CreateObjectRequest() : this(string.Empty, string.Empty)
        {
        }

        public CreateObjectRequest(string endpoint) {
            this.endpoint = endpoint;
        }

        public CreateObjectRequest(string json, string endpoint) {
            this.json = json;
            this.endpoint = endpoint;
        }

        /// <summary>
        /// The list is stored by reference, not copied, so later edits by the caller change what
        /// GetVarString produces.
        /// </summary>
        public CreateObjectRequest(string endpoint, List<KeyValuePair<string, string>> vars) {
            this.vars = vars;
            this.endpoint = endpoint;
        }

        public void SetVars(List<KeyValuePair<string, string>> vars) {
            this.vars = vars;
        }

        public string GetEscapedVars() {
            return WWW.EscapeURL(GetVarString(true));
        }

        /// <summary>
        /// The body uses the unprefixed form, because GetVarString(true) adds no leading question
        /// mark.
        /// </summary>
        public byte[] GetVarByteArray() {
            string wwwContent = GetVarString(true);
            return Encoding.GetEncoding("UTF-8").GetBytes(wwwContent);
        }

        /// <summary>
        /// Joins pairs in list order without escaping. For [(a,1),(b,2)] it gives "a=1&amp;b=2", or
        /// "?a=1&amp;b=2" when urlEncoded is false. An empty list gives an empty string either way.
        /// </summary>
        public string GetVarString(bool urlEncoded = false) {
            string content = string.Empty;

            foreach(KeyValuePair<string, string> pair in vars) {
                if (content != string.Empty) {
                    content += "&";
                }

                content += pair.Key + "=" + pair.Value;
            }

            if (content.Length > 0 && !urlEncoded) {
                content = "?" + content;
            }

            return content;
        }

        public int NumVars() {
            return vars.Count;
        }

    }
}
