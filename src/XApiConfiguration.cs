/*
 * Serializable settings for sending xAPI statements to a learning record store. It has helpers to
 * build a Basic authorization header and to check that sending is switched on and has all its
 * values.
 */
using System;
using System.Text;
using UnityEngine;

[Serializable]
public class XApiConfiguration
{
    public bool enable;
    public string endpoint;
    public string lrsUser;
    public string lrsPassword;
    public string email;

    public XApiConfiguration()
    {
        endpoint = "";
        lrsUser = "";
        lrsPassword = "";
    }

    public string GetBase64EncodedCredentials()
    {
        // Builds the HTTP Basic form; for example, user "a" and password "b" give "a:b", which
        // encodes to "Basic YTpi".
        string plainText = lrsUser + ":" + lrsPassword;
        string base64Encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText));
        return "Basic " + base64Encoded;
    }

    public bool IsXapiEnabledAndValid() 
    {
        if (!enable)
        {
            return false;
        }

        if (string.IsNullOrEmpty(endpoint) ||string.IsNullOrEmpty(lrsUser) || string.IsNullOrEmpty(lrsPassword))
        {
            return false;
        }
        return true;   
    }
}
