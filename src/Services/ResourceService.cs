using System;
using System.Collections.Generic;
using System.IO;
using Models;
using Proyecto26;
using RSG;
using SimpleJSON;
using UnityEngine;

namespace Services
{
    /// <summary>
    /// Client of the backend's REST API. Every answer is JSON with the payload under "data".
    /// The base URLs come from StreamingAssets/settings.json ("liveUrl", "testUrl"); calls go to
    /// the test backend when the signed-in user signed in against it.
    /// </summary>
    public class ResourceService
    {
        private const int PAGE_SIZE = 10;

        private string token;

        public ResourceService()
        {
        }

        public ResourceService(string token)
        {
            this.token = token;
        }

        public void SetToken(string token)
        {
            this.token = token;
        }

        /// <summary>
        /// Asks for a token. useTestServer picks the test backend for this call.
        /// </summary>
        public IPromise<ResponseHelper> Login(Auth auth, bool useTestServer)
        {
            return RestClient.Post(Request(BaseUrl(useTestServer) + "/auth/login", auth));
        }

        public IPromise<ResponseHelper> Join(UserJoin userJoin)
        {
            return RestClient.Post(Request(BaseUrl() + "/auth/join", userJoin));
        }

        public IPromise<ResponseHelper> Logout()
        {
            return RestClient.Post(Request(BaseUrl() + "/auth/logout", null));
        }

        public IPromise<ResponseHelper> RefreshToken()
        {
            return RestClient.Get(Request(BaseUrl() + "/auth/refresh"));
        }

        public IPromise<ResponseHelper> GetSSOOrgs()
        {
            return RestClient.Get(Request(BaseUrl() + "/organizations/sso"));
        }

        /// <summary>
        /// Answers {"data":{"ids":[...]}}.
        /// </summary>
        public IPromise<ResponseHelper> GetAllAssignedScenarioIds()
        {
            return RestClient.Get(Request(BaseUrl() + "/scenarios/assigned/ids"));
        }

        public IPromise<ResponseHelper> GetAssignedScenarios(Pagination pagination)
        {
            return RestClient.Get(Request(BaseUrl() + "/scenarios/assigned" + Query(pagination)));
        }

        public IPromise<ResponseHelper> GetPublicScenarios(Pagination pagination)
        {
            return RestClient.Get(Request(BaseUrl() + "/scenarios/public" + Query(pagination)));
        }

        public IPromise<ResponseHelper> GetMyScenarios(Pagination pagination)
        {
            return RestClient.Get(Request(BaseUrl() + "/scenarios/mine" + Query(pagination)));
        }

        public IPromise<ResponseHelper> GetScenario(string id)
        {
            return RestClient.Get(Request(BaseUrl() + "/scenarios/" + id));
        }

        /// <summary>
        /// Counts one view; answers the updated scenario.
        /// </summary>
        public IPromise<ResponseHelper> AddView(Like like)
        {
            return RestClient.Post(Request(BaseUrl() + "/scenarios/view", like));
        }

        /// <summary>
        /// Likes or unlikes; answers the updated scenario.
        /// </summary>
        public IPromise<ResponseHelper> SetLikes(Like like)
        {
            return RestClient.Post(Request(BaseUrl() + "/scenarios/like", like));
        }

        /// <summary>
        /// The scenario of a {"data":Scenario} answer.
        /// </summary>
        public Scenario LoadScenarioFromResponse(ResponseHelper response)
        {
            JSONNode data = JSON.Parse(response.Text)["data"];
            return JsonUtility.FromJson<Scenario>(data.ToString());
        }

        /// <summary>
        /// The scenarios of a page answer {"data":{"content":[...],"totalElements":N,"number":n,
        /// "last":bool}}; pagination takes the totals and moves on to the page after n.
        /// </summary>
        public List<Scenario> LoadPageFromResponse(ResponseHelper response, Pagination pagination)
        {
            JSONNode data = JSON.Parse(response.Text)["data"];
            JSONArray content = data["content"].AsArray;
            List<Scenario> scenarios = new List<Scenario>();
            for (int i = 0; i < content.Count; i++)
            {
                scenarios.Add(JsonUtility.FromJson<Scenario>(content[i].ToString()));
            }
            pagination.totalElements = data["totalElements"];
            pagination.last = data["last"];
            pagination.page = (int)data["number"] + 1;
            return scenarios;
        }

        /// <summary>
        /// Logs a failed request: its status and the server's answer.
        /// </summary>
        public void ParseError(RequestException error)
        {
            if (error == null)
            {
                Debug.LogError("ResourceService: request failed");
                return;
            }
            Debug.LogError("ResourceService: request failed (" + error.StatusCode + "): " + error.Response);
        }

        /// <summary>
        /// ?page=&size=[&sort=property,direction][&filter=...]; the filter is sent escaped, so
        /// the server reads it exactly as ScenariosPage built it.
        /// </summary>
        private static string Query(Pagination pagination)
        {
            string query = "?page=" + pagination.page + "&size=" + PAGE_SIZE;
            if (pagination.sort != null)
            {
                query += "&sort=" + pagination.sort.property + "," + pagination.sort.direction;
            }
            if (!string.IsNullOrEmpty(pagination.filter))
            {
                query += "&filter=" + Uri.EscapeDataString(pagination.filter);
            }
            return query;
        }

        private RequestHelper Request(string uri, object body = null)
        {
            RequestHelper request = new RequestHelper
            {
                Uri = uri,
                Headers = new Dictionary<string, string>()
            };
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers["Authorization"] = "Bearer " + token;
            }
            if (body != null)
            {
                request.Body = body;
            }
            return request;
        }

        private static string BaseUrl()
        {
            bool testMode = UserControl.control != null && UserControl.control.user != null && UserControl.control.user.testMode;
            return BaseUrl(testMode);
        }

        /// <summary>
        /// Read on every call, so a changed settings file takes effect at once.
        /// </summary>
        private static string BaseUrl(bool test)
        {
            JSONNode settings = JSON.Parse(File.ReadAllText(Application.streamingAssetsPath + "/settings.json"));
            return settings[test ? "testUrl" : "liveUrl"].Value;
        }
    }
}
