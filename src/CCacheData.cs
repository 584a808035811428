using JSON;
using System.Collections.Generic;
using UnityEngine;

public class CCacheData
{
    /// <summary>
    /// Created on first read of Instance and then reused for every later call.
    /// </summary>
    static CCacheData g_instance = null;
    public static CCacheData Instance
    {
        get
        {
            if (g_instance == null)
            {
                g_instance = new CCacheData();
            }
            return g_instance;
        }
    }

    /// <summary>
    /// Receives the first two strings of one cached entry.
    /// </summary>
    public delegate void GetCacheDataDelegate(string strValue1, string strValue2);

    /// <summary>
    /// Appends the string array to the list kept under strKey inside one JSON object saved in
    /// PlayerPrefs as "Cache". Each key holds up to ten entries.
    /// </summary>
    public void SetData(string strKey, string[] strValue)
    {
        var tFromPref = PlayerPrefs.GetString("Cache", string.Empty);
        JSONObject tCacheData;
        // A stored "{}" is treated like no cache and starts a fresh object.
        if (tFromPref == string.Empty || tFromPref == "{}")
        {
            tCacheData = new JSONObject();
        }
        else
        {
            tCacheData = JSONObject.Parse(tFromPref);
        }

        JSONArray tValue;
        if (tCacheData.ContainsKey(strKey))
        {
            tValue = tCacheData.GetArray(strKey);
            // The key is removed here and added back later, so the updated list replaces the old
            // one.
            tCacheData.Remove(strKey);
        }
        else
        {
            tValue = new JSONArray();
        }

        var arr = new JSONArray();
        foreach (var item in strValue)
        {
            arr.Add(item);
        }
        var duplicated = false;
        foreach (var item in tValue)
        {
            // Duplicates are matched by serialized text, so ["a","b"] and ["b","a"] count as
            // different entries.
            if (item.Array != null && item.Array.ToString() == arr.ToString())
            {
                Debug.Log("Duplicated Data " + tValue.ToString());
                duplicated = true;
            }
            else
            {
                Debug.Log(tValue.ToString() + " " + item.Array.ToString());
            }
        }
        if (!duplicated)
        {
            // Only a new pair makes room, by dropping the oldest of ten entries.
            if (tValue.Length >= 10)
            {
                tValue.Remove(0);
            }
            tValue.Add(arr);
        }
        tCacheData.Add(strKey, tValue);
        PlayerPrefs.SetString("Cache", tCacheData.ToString());
    }

    /// <summary>
    /// Reads and consumes the entries under strKey. It returns false when the cache or the key is
    /// absent, and true otherwise, even when no entry reaches the delegate.
    /// </summary>
    public bool GetData(string strKey, GetCacheDataDelegate delegateFunc)
    {
        var tFromPref = PlayerPrefs.GetString("Cache", string.Empty);
        if (tFromPref == string.Empty)
        {
            return false;
        }
        Debug.Log(tFromPref);
        var tCacheData = JSONObject.Parse(tFromPref);

        if (!tCacheData.ContainsKey(strKey))
            return false;
        var tvalue = tCacheData.GetArray(strKey);
        // The key is deleted and saved before the callbacks run, so each entry is delivered only
        // once.
        tCacheData.Remove(strKey);
        PlayerPrefs.SetString("Cache", tCacheData.ToString());

        for (var i = 0; i < tvalue.Length; i++)
        {
            JSONArray tvalue2 = tvalue[i].Array;
            if (tvalue2 != null && tvalue2[0] != null && tvalue2[1] != null)
            {
                // Strips the JSON quotes, so "abc" becomes abc. Any quote inside the value is
                // stripped as well.
                string strValue1 = tvalue2[0].ToString().Replace("\"", string.Empty);
                string strValue2 = tvalue2[1].ToString().Replace("\"", string.Empty);
                delegateFunc(strValue1, strValue2);
            }
        }
        return true;
    }

    void RemoveData(string strKey)
    { 
    }
}
