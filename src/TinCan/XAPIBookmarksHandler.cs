/*
 * Reads, writes and deletes a bookmark in an xAPI Learning Record Store through its
 * activities/state resource, sharing one HttpClient across calls. Each method builds its URL from
 * baseUrl, the URL-encoded activity id, the fixed state id "bookmark" and the agent serialized to
 * JSON and then URL-encoded. Each request also carries the stored Authorization value and the
 * latest xAPI version header. SaveBookmark and DeleteBookmark throw on a non-success status, while
 * GetBookmarkData returns null instead. Dispose releases the client and sets it to null, so no
 * request can be sent afterwards.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;
using NullValueHandling = Newtonsoft.Json.NullValueHandling;

using TinCan;
using TinCan.LRSResponses;

namespace TinCan {

    public class XAPIBookmarksHandler : IDisposable {
        /// <summary>
        /// Joined directly in front of "activities/state", so it must end with a slash.
        /// </summary>
        private string baseUrl;
        /// <summary>
        /// Added unchanged as the Authorization header on every request.
        /// </summary>
        private string auth;
        private HttpClient client = new HttpClient();

        public XAPIBookmarksHandler(string baseUrl, string auth) {
            this.baseUrl = baseUrl;
            this.auth = auth;
        }

        /// <summary>
        /// A second call finds client null and does nothing.
        /// </summary>
        public void Dispose() {
            if (client != null) {
                client.Dispose();
                client = null;
            }
        }
        public async Task SaveBookmark(string activityId, Agent agent, object bookmarkObject) {
            string stateId = "bookmark"; 
            // Encoding to JSON and then URL-encoding lets the agent object travel as a single
            // query parameter.
            string encodedAgentStr = WebUtility.UrlEncode(JsonConvert.SerializeObject(agent));
            string url = String.Format(this.baseUrl + "activities/state?activityId={0}&stateId={1}&agent={2}",
			                   WebUtility.UrlEncode(activityId), stateId, encodedAgentStr);
            var request = new HttpRequestMessage(HttpMethod.Post, url);
            request.Headers.Add("Authorization", this.auth);
            request.Headers.Add("X-Experience-API-Version", TCAPIVersion.latest().ToString());
            var content = new StringContent(JsonConvert.SerializeObject(bookmarkObject), null, "application/json");
            request.Content = content;

            var response = await client.SendAsync(request);
            // A non-success status throws HttpRequestException to the caller.
            response.EnsureSuccessStatusCode();
        }

        public async Task<BookMarkScenarioDataSharable> GetBookmarkData(string activityId, Agent agent) {
            string stateId = "bookmark";
       
            string encodedAgentStr = WebUtility.UrlEncode(JsonConvert.SerializeObject(agent));
            string url = String.Format(this.baseUrl + "activities/state?activityId={0}&agent={1}&stateId={2}",
		                   WebUtility.UrlEncode(activityId), encodedAgentStr, stateId);

            try {
                var request2 = new HttpRequestMessage(HttpMethod.Get, url);
                request2.Headers.Add("Authorization", this.auth);                request2.Headers.Add("X-Experience-API-Version", TCAPIVersion.latest().ToString());
                var response = await client.SendAsync(request2);
                // A non-success status, such as 404 when no bookmark exists, returns null. The
                // catch also turns network and JSON errors into null, so a null result alone
                // cannot tell an absent bookmark from a failure.
                if (!response.IsSuccessStatusCode) {
                    return null;
                }
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<BookMarkScenarioDataSharable>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception) {
                return null;
            }
        }

        public async Task DeleteBookmark(string activityId, Agent agent) {
            string stateId = "bookmark"; 
            string encodedAgentStr = WebUtility.UrlEncode(JsonConvert.SerializeObject(agent));
            string url = String.Format(this.baseUrl + "activities/state?activityId={0}&stateId={1}&agent={2}",
			                   WebUtility.UrlEncode(activityId), stateId, encodedAgentStr);
            // Same URL as SaveBookmark, sent as DELETE.
            var request = new HttpRequestMessage(HttpMethod.Delete, url);
            request.Headers.Add("Authorization", this.auth);
            request.Headers.Add("X-Experience-API-Version", TCAPIVersion.latest().ToString());
            var response = await client.SendAsync(request);
            response.EnsureSuccessStatusCode();
        }
    }
}
