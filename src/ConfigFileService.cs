/*
 * Loads INI-style text from config.ini when Zenject initializes, or takes text passed to
 * SetConfigText, and answers typed lookups by section and key. Each getter calls LoadValue, which
 * scans the raw text for "[section]", finds the key as a whole word after it, cuts the line at a
 * newline or '#', and returns what follows '='. The getters trim and parse that text. On failure
 * they log and return -1, 0, false or an empty string. The index fields are scratch state
 * overwritten on every lookup.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Zenject;

public class ConfigFileService : IInitializable
{   
    private string configFileName = "config.ini";
    private int _index0, _index1, _index2, _index3, _index4, _index5, i;
    string _configFileText;

    public void Initialize()
    {
        // Zenject calls Initialize through IInitializable. A missing file only logs an error, and
        // later lookups then return defaults.
        if (LoadFromFile() == true)
            Debug.Log("Config successfully loaded");
        else
            Debug.LogError("Config load failed!");
    }

    public bool LoadFromFile()
    {
        try
        {
            if (File.Exists(configFileName))
            {
                // The relative name resolves against the process working directory.
                var ioStreamReader = new StreamReader(configFileName);
                _configFileText = ioStreamReader.ReadToEnd();
                ioStreamReader.Close();
                return true;
            }
            return false;
        }
        catch
        {
            return false;
        }
    }

    public string GetString(string section, string item)
    {
        var value = LoadValue(section, item).ToString().Trim();
        return value;
    }

    public int GetInt(string section, string item)
    {
        int icnfVal = -1;
        // An empty or missing value fails TryParse and yields -1, which cannot be told apart from
        // a stored -1.
        if (int.TryParse(LoadValue(section, item).Trim(), out icnfVal))
            return icnfVal;

        Debug.LogWarning("No valid int value found for " + section + "/" + item + ", returning -1 as default fail value");
        return -1;
    }

    public float GetFloat(string section, string item)
    {
        float fcnfVal = 0.0f;

        try
        {
            // Invariant culture makes "1.5" parse the same on every device locale. Any failure
            // leaves 0.
            fcnfVal = float.Parse(LoadValue(section, item).ToString().Trim(), NumberFormatInfo.InvariantInfo);
        }
        catch
        {
            Debug.LogError("No or invalid float config item for " + section + "/" + item);
        }
        return fcnfVal;
    }

    public bool GetBool(string section, string item)
    {
        var bCnfVal = false;

        try
        {
            bCnfVal = bool.Parse(LoadValue(section, item));
        }
        catch
        {
            Debug.LogError("No or invalid bool config item for " + section + "/" + item);
        }

        return bCnfVal;
    }

    public void SetConfigText(string configFiletext)
    {
        _configFileText = configFiletext;
    }

    string LoadValue(string section, string item)
    {
        var configFileEntry = string.Empty;
        // If no text was ever loaded, the section counts as not found and the result is an empty
        // string.
        _index0 = _configFileText == null ? -1 : _configFileText.IndexOf("[" + section + "]");

        if (_index0 != -1) //Section is found within config text
        {
            string strSect = _configFileText.Substring(_index0);
            var strPattern = string.Format(@"\b{0}\b", item);
            var regExpr = new Regex(strPattern);
            var match = regExpr.Match(strSect);
            _index1 = match.Index;

            // match.Index is 0 when nothing matched. strSect always begins with '[', so a real key
            // match is never at 0.
            if (_index1 != 0)
            {
                // This is the length from the key to the end of its line, or to the end of the
                // text when the key is on the last line.
                _index2 = strSect.Substring(_index1).IndexOf('\n');
                if (_index2 == -1)
                {
                    _index2 = strSect.Length - _index1;
                }
                // An inline '#' comment shortens the line to the part before it.
                _index3 = strSect.Substring(_index1, _index2).IndexOf('#');

                if (_index3 != -1)
                {
                    _index2 = _index3;
                }
                // The two characters before the key are included. For "\nspeed = 5 # fast" this
                // yields "\nspeed = 5 ", and GetInt trims the value to 5.
                var tmpItemLine = strSect.Substring(_index1 - 2, _index2 + 2);
                // Any '#' left here can only come from those two leading characters, as in a
                // commented-out "#key" line. The entry then stays empty.
                _index3 = tmpItemLine.IndexOf("#");

                if (_index3 == -1)
                {
                    //No comments
                    _index3 = tmpItemLine.IndexOf("=");
                    configFileEntry = tmpItemLine.Substring(_index3 + 1);
                }
            }
        }

        return configFileEntry;
    }
}
