// Stand-in for the backend API and the xAPI learning record store: the learning record store (statements and activity state) under /xapi/.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

/// <summary>
/// Every /xapi/ request needs Basic auth with the credentials of lrs.json and the header
/// X-Experience-API-Version. Statements are kept in arrival order; state documents are keyed by
/// (activityId, agent, stateId), the agent by its mbox when it has one.
/// </summary>
public partial class StandInServer
{
    readonly List<JObject> statements = new List<JObject>();
    readonly Dictionary<string, string> states = new Dictionary<string, string>();

    /// <summary>Copies of the statements stored so far, oldest first.</summary>
    public List<JObject> Statements()
    {
        lock (gate)
        {
            return statements.Select(s => (JObject)s.DeepClone()).ToList();
        }
    }

    Reply Lrs(string method, string path, Dictionary<string, string> query, string body, NameValueCollection headers)
    {
        string expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes((string)lrs["user"] + ":" + (string)lrs["password"]));
        if (headers["Authorization"] != expected)
        {
            return Error(401, "Unauthorized");
        }
        if (string.IsNullOrEmpty(headers["X-Experience-API-Version"]))
        {
            return Error(400, "X-Experience-API-Version header is required");
        }
        if (path == "statements")
        {
            return Statements(method, query, body);
        }
        if (path == "activities/state")
        {
            return State(method, query, body);
        }
        return Error(404, "Not found");
    }

    /// <summary>
    /// POST takes one statement or an array, PUT one statement with ?statementId=; both answer the
    /// stored ids as ["id", ...]. GET answers {"statements":[...],"more":""}, or one statement for
    /// ?statementId=.
    /// </summary>
    Reply Statements(string method, Dictionary<string, string> query, string body)
    {
        string statementId = Get(query, "statementId");
        if (method == "GET")
        {
            if (statementId == null)
            {
                return Json(200, new JObject { ["statements"] = new JArray(statements), ["more"] = "" });
            }
            JObject one = statements.FirstOrDefault(s => (string)s["id"] == statementId);
            return one == null ? Error(404, "Statement not found") : Json(200, one);
        }
        if (method != "POST" && method != "PUT")
        {
            return Error(405, "Method not allowed");
        }
        JToken token;
        try
        {
            token = Parse(body);
        }
        catch (Exception)
        {
            return Error(400, "Statement is not JSON");
        }
        var batch = (token is JArray ? token.Children().ToList() : new List<JToken> { token }).OfType<JObject>().ToList();
        if (batch.Count == 0 || (method == "PUT" && (statementId == null || batch.Count != 1)))
        {
            return Error(400, "Bad statement request");
        }
        if (method == "PUT")
        {
            batch[0]["id"] = statementId;
        }
        var ids = new JArray();
        string now = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
        foreach (JObject statement in batch)
        {
            if (statement["id"] == null || statement["id"].Type == JTokenType.Null)
            {
                statement["id"] = Guid.NewGuid().ToString();
            }
            if (statements.Any(s => (string)s["id"] == (string)statement["id"]))
            {
                return Error(409, "Statement " + statement["id"] + " already exists");
            }
            if (statement["timestamp"] == null || statement["timestamp"].Type == JTokenType.Null)
            {
                statement["timestamp"] = now;
            }
            statement["stored"] = now;
            statements.Add(statement);
            ids.Add(statement["id"]);
        }
        return Json(200, ids);
    }

    /// <summary>
    /// GET answers the stored document (404 when none), or the stateIds as a JSON array when no
    /// stateId is given. POST and PUT store the body (POST replaces too); DELETE removes one, or
    /// every state of that activity and agent when no stateId is given. Writes answer 204.
    /// </summary>
    Reply State(string method, Dictionary<string, string> query, string body)
    {
        string activityId = Get(query, "activityId");
        string agent = Get(query, "agent");
        string stateId = Get(query, "stateId");
        if (string.IsNullOrEmpty(activityId) || string.IsNullOrEmpty(agent))
        {
            return Error(400, "activityId and agent are required");
        }
        string prefix = activityId + "\n" + AgentKey(agent) + "\n";
        string document;
        switch (method)
        {
            case "GET":
                if (stateId == null)
                {
                    return Json(200, new JArray(states.Keys.Where(k => k.StartsWith(prefix)).Select(k => k.Substring(prefix.Length))));
                }
                return states.TryGetValue(prefix + stateId, out document)
                    ? new Reply { Status = 200, Type = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(document) }
                    : Error(404, "State not found");
            case "POST":
            case "PUT":
                if (stateId == null)
                {
                    return Error(400, "stateId is required");
                }
                states[prefix + stateId] = body;
                return Empty(204);
            case "DELETE":
                foreach (string key in states.Keys.Where(k => stateId == null ? k.StartsWith(prefix) : k == prefix + stateId).ToList())
                {
                    states.Remove(key);
                }
                return Empty(204);
        }
        return Error(405, "Method not allowed");
    }

    /// <summary>The agent's mbox (lower case) when its JSON has one, else the JSON text itself.</summary>
    static string AgentKey(string agent)
    {
        JObject parsed = ParseObject(agent);
        string mbox = parsed == null ? null : (string)parsed["mbox"];
        return mbox != null ? mbox.ToLowerInvariant() : agent;
    }
}
