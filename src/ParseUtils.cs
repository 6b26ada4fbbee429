/*
 * Builds JSON query fragments from Facebook ids and wraps them as an escaped where pair for
 * request variables.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using Minotia;
using System.Runtime.CompilerServices;

public class ParseUtils {

    public ParseUtils()
    {
    }

    public static string GetQueryStringForFBFriends(FriendDataVO friends, string playerFBId, string columnName) {
        StringBuilder queryBuilder = new StringBuilder(1024);

        // For friends with ids 1 and 2, player 9 and column fbId, the result is
        // "fbId":{"$in":["1","2","9"]}. The player's id is always last, and it stands alone when
        // there are no friends.
        queryBuilder.Append("\"" + columnName + "\":{\"$in\":[");

        for (int i = 0; i < friends.friendData.Count; i++) {
            FriendData friendData = friends.friendData[i];
            queryBuilder.Append("\"" + friendData.id + "\"");
            if (i < friends.friendData.Count - 1) {
                queryBuilder.Append(',');
            }
        }
        if (friends.friendData.Count > 0)
        {
            queryBuilder.Append(",\"" + playerFBId + "\"");
        }
        else
        {
            queryBuilder.Append("\"" + playerFBId + "\"");
        }

        queryBuilder.Append("]}");
        return queryBuilder.ToString();
    }

    public static List<KeyValuePair<string, string>> GetWhereCompoundAndQuery(params string[] values) {
        List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();

        string q = "{";

        for (int i = 0; i < values.Length; i++) {
            q += values[i];

            if (i < values.Length - 1) {
                q += ",";
            } else {
                q += "}";
            }
        }

        // The whole JSON is escaped here because GetVarString in CreateObjectRequest joins pairs
        // without escaping; the values a and b give {a,b} before escaping.
        q = WWW.EscapeURL(q);

        pairs.Add(new KeyValuePair<string, string>("where", q));

        return pairs;
    }
}
