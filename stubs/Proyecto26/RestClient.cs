// Stand-in for the Proyecto26 RestClient library (RestClient): plain replacement so the project's code runs outside Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using RSG;
using UnityEngine;
using UnityEngine.Networking;

namespace Proyecto26
{
    // Sends requests through UnityWebRequest in a coroutine on a kept GameObject, so promises settle on the
    // loop thread. 2xx and 3xx resolve; HTTP >= 400 and network failures reject with a RequestException.
    public static class RestClient
    {
        static RestClientRunner runner;

        static IPromise<ResponseHelper> Request(RequestHelper options)
        {
            var promise = new Promise<ResponseHelper>();
            Runner().StartCoroutine(Send(options, promise));
            return promise;
        }

        public static IPromise<ResponseHelper> Get(RequestHelper options)
        {
            options.Method = "GET";
            return Request(options);
        }

        public static IPromise<ResponseHelper> Post(RequestHelper options)
        {
            options.Method = "POST";
            return Request(options);
        }

        // The coroutine host, made again after Host.Reset (or any Destroy) removed it.
        static RestClientRunner Runner()
        {
            if (runner == null)
            {
                var go = new GameObject("RestClientRunner");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<RestClientRunner>();
            }
            return runner;
        }

        static UnityWebRequest Build(RequestHelper options)
        {
            var request = new UnityWebRequest(options.Uri, options.Method ?? "GET");
            string body = options.BodyString ?? (options.Body != null ? JsonUtility.ToJson(options.Body) : null);
            if (body != null)
            {
                request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body));
            }
            request.downloadHandler = new DownloadHandlerBuffer();
            bool hasContentType = false;
            if (options.Headers != null)
            {
                foreach (KeyValuePair<string, string> header in options.Headers)
                {
                    request.SetRequestHeader(header.Key, header.Value);
                    hasContentType |= string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase);
                }
            }
            if (body != null && !hasContentType)
            {
                request.SetRequestHeader("Content-Type", "application/json");
            }
            return request;
        }

        static IEnumerator Send(RequestHelper options, Promise<ResponseHelper> promise)
        {
            UnityWebRequest request;
            AsyncOperation operation;
            try
            {
                request = Build(options);
                operation = request.SendWebRequest();
            }
            catch (Exception ex)
            {
                promise.Reject(new RequestException(ex.Message, false, true, 0, null));
                yield break;
            }

            yield return operation;

            long code = request.responseCode;
            string text = request.downloadHandler != null ? request.downloadHandler.text : null;
            bool networkError = request.isNetworkError;
            bool httpError = !networkError && (request.isHttpError || code >= 400);
            if (networkError || httpError)
            {
                string message = request.error ?? ("HTTP/1.1 " + code);
                promise.Reject(new RequestException(message, httpError, networkError, code, text));
            }
            else
            {
                promise.Resolve(new ResponseHelper
                {
                    StatusCode = code,
                    Text = text,
                    Data = request.downloadHandler != null ? request.downloadHandler.data : null
                });
            }
        }
    }

    // Hidden host for RestClient's coroutines; kept across scene loads.
    internal class RestClientRunner : MonoBehaviour
    {
    }
}
