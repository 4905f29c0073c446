// Stand-in for the TinCan xAPI library (RemoteLRS, TCAPIVersion, LRS responses): plain replacement so the project's code runs outside Unity.
using System;
using System.Collections;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TinCan.LRSResponses;
using UnityEngine.Networking;

namespace TinCan
{
    // A learning record store reached over HTTP with Basic auth.
    public class RemoteLRS
    {
        readonly string endpoint;
        readonly string auth;

        // endpoint is the store's base URL, with or without a trailing slash.
        public RemoteLRS(string endpoint, string username, string password)
        {
            this.endpoint = endpoint.EndsWith("/") ? endpoint : endpoint + "/";
            auth = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password));
        }

        // Coroutine: POSTs the statement to <endpoint>statements, then always calls back once, with success and
        // the statement carrying the id the store gave it, or with the error and no content.
        public IEnumerator SaveStatement(Statement statement, Action<StatementLRSResponse> callback)
        {
            var response = new StatementLRSResponse();
            UnityWebRequest request;
            try
            {
                string body = statement.ToJObject().ToString(Formatting.None);
                request = new UnityWebRequest(endpoint + "statements", "POST");
                request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body));
                request.downloadHandler = new DownloadHandlerBuffer();
                request.SetRequestHeader("Content-Type", "application/json");
                request.SetRequestHeader("Authorization", auth);
                request.SetRequestHeader("X-Experience-API-Version", TCAPIVersion.latest().ToString());
            }
            catch (Exception ex)
            {
                response.errMsg = ex.Message;
                callback(response);
                yield break;
            }

            yield return request.SendWebRequest();

            string text = request.downloadHandler != null ? request.downloadHandler.text : null;
            if (request.isNetworkError || request.isHttpError || request.responseCode >= 400)
            {
                response.errMsg = (request.error ?? ("HTTP " + request.responseCode)) + (string.IsNullOrEmpty(text) ? "" : ": " + text);
            }
            else
            {
                // The store answers ["<id>"].
                Guid id;
                try
                {
                    if (Guid.TryParse((string)JArray.Parse(text)[0], out id))
                    {
                        statement.id = id;
                    }
                }
                catch (Exception)
                {
                    // No usable id in the answer: the statement keeps the id it had.
                }
                response.success = true;
                response.content = statement;
            }
            callback(response);
        }
    }

    // The xAPI version sent in the X-Experience-API-Version header.
    public class TCAPIVersion
    {
        readonly string text;

        TCAPIVersion(string text)
        {
            this.text = text;
        }

        public static TCAPIVersion latest()
        {
            return new TCAPIVersion("1.0.3");
        }

        public override string ToString()
        {
            return text;
        }
    }
}

namespace TinCan.LRSResponses
{
    // The outcome of RemoteLRS.SaveStatement; content is null on failure.
    public class StatementLRSResponse
    {
        public bool success;
        public string errMsg;
        public Statement content;
    }
}
