// Stand-in for the Proyecto26 RestClient library (RequestException): plain replacement so the project's code runs outside Unity.
using System;

namespace Proyecto26
{
    // The rejection of a request that got HTTP >= 400 (IsHttpError) or no answer (IsNetworkError, StatusCode 0).
    public class RequestException : Exception
    {
        public bool IsHttpError { get; }

        public bool IsNetworkError { get; }

        public long StatusCode { get; }

        // The response body (the server's JSON error), or null.
        public string Response { get; }

        public RequestException(string message, bool isHttpError, bool isNetworkError, long statusCode, string response)
            : base(message)
        {
            IsHttpError = isHttpError;
            IsNetworkError = isNetworkError;
            StatusCode = statusCode;
            Response = response;
        }
    }
}
