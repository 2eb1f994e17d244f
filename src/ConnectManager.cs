/*
 * Coroutine wrapper around UnityWebRequest: SendData builds a POST, PUT or GET request from _type,
 * optionally copies HsHeader into the request headers, and waits for the response. It stores
 * either the body text or "error: " plus the error in Result and passes that string to the
 * callback. Callers start it with StartCoroutine, so the callback runs on a later frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class ConnectManager
{
    private Dictionary<string, string> hsHeader;
    private string result;
    public string Result { get { return result; } set { result = value; } }
    public Dictionary<string, string> HsHeader { get { return hsHeader; } set { hsHeader = value; } }

    public IEnumerator SendData
        (string _url, string _type = "post", WWWForm _form = null, byte[] _putData = null, bool _header = false, resultFunction _result = null)
    {
        UnityWebRequest www = null;
        if (_type == "post")
        {
            www = UnityWebRequest.Post(_url, _form);
        }
        else if (_type == "put")
        {
            www = UnityWebRequest.Put(_url, _putData);
        }
        else if (_type == "get")
        {
            www = UnityWebRequest.Get(_url);
        }

        // HsHeader must be assigned before calling with _header true.
        if (_header)
        {
            foreach (var item in HsHeader)
            {
                www.SetRequestHeader(item.Key.ToString(), item.Value.ToString());
            }
        }

        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Result = "error: " + www.error;
        }
        else
        {
            Result = www.downloadHandler.text;
           
        }
       
        _result?.Invoke(Result);

        www.Dispose();
    }
}
