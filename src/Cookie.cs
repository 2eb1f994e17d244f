/*
 * Thin wrapper over PlayerPrefs: OnSave writes each Hashtable entry as strings via ToString,
 * GetVal reads one value, OnAccount tests whether a key exists, and the delete methods remove one
 * key or every stored key.
 */
using System.Collections;
using UnityEngine;



public class Cookie
{
    public void OnSave(Hashtable _value)
    {
        foreach (DictionaryEntry arr in _value)
        {
            PlayerPrefs.SetString(arr.Key.ToString(), arr.Value.ToString());
        }

    }
    public string GetVal(string _key)
    {

        return PlayerPrefs.GetString(_key);
    }
    public bool OnAccount(string _key)
    {
        bool hasKey;
        if (PlayerPrefs.HasKey(_key))
        {
            hasKey = true;
        }
        else
        {
            hasKey = false;
        }
        return hasKey;
    }
    public void AllDelete()
    {
        PlayerPrefs.DeleteAll();
    }
    public void OnDelete(string _key)
    {
        PlayerPrefs.DeleteKey(_key);
    }
}
