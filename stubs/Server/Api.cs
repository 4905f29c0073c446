// Stand-in for the backend API and the xAPI learning record store: the backend API (auth, SSO organisations, scenario lists, like, view).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The routes under /api and /test/api (the same data). Login, join, SSO organisations and logout
/// need no token; every other route needs "Authorization: Bearer TOKEN" from login or refresh.
/// </summary>
public partial class StandInServer
{
    const string Secret = "stand-in-server-secret";
    const int TokenSeconds = 24 * 3600;

    Reply Api(string method, string api, Dictionary<string, string> query, string body, string authorization)
    {
        string route = method + " " + api;
        switch (route)
        {
            case "POST auth/login":
                return Login(ParseObject(body));
            case "POST auth/join":
                return Join(ParseObject(body));
            case "POST auth/logout":
                // Always accepted, so an expired session can still sign out.
                return Ok(new JObject());
            case "GET organizations/sso":
                return Ok(new JArray(organisations.Where(o => (bool)o["sso"])
                    .Select(o => new JObject { ["id"] = o["id"], ["name"] = o["name"], ["sso"] = true })));
        }

        JObject user = UserFromToken(authorization);
        if (user == null)
        {
            return Error(401, "Invalid or expired token");
        }
        string email = (string)user["email"];
        switch (route)
        {
            case "GET auth/refresh":
                return Ok(new JObject { ["token"] = MakeToken(user) });
            case "GET scenarios/assigned/ids":
                return Ok(new JObject { ["ids"] = new JArray(Scenarios().Where(s => Contains(s["assignedTo"], email)).Select(s => s["id"])) });
            case "GET scenarios/assigned":
                return Page(Scenarios().Where(s => Contains(s["assignedTo"], email)), query, user);
            case "GET scenarios/public":
                return Page(Scenarios().Where(s => (bool)s["public"]), query, user);
            case "GET scenarios/mine":
                return Page(Scenarios().Where(s => Same((string)s["owner"], email)), query, user);
            case "POST scenarios/like":
            case "POST scenarios/view":
                return LikeOrView(api == "scenarios/like", ParseObject(body), user);
        }

        int id;
        if (method == "GET" && api.StartsWith("scenarios/") && int.TryParse(api.Substring("scenarios/".Length), out id))
        {
            JObject scenario = FindScenario(id);
            return scenario == null ? Error(404, "Scenario not found") : Ok(View(scenario, user));
        }
        return Error(404, "Not found");
    }

    /// <summary>
    /// Checks the password. A non-zero organizationId must be the user's own SSO organisation, and
    /// a user of an SSO organisation must send it.
    /// </summary>
    Reply Login(JObject auth)
    {
        if (auth == null)
        {
            return Error(400, "Bad request");
        }
        JObject user = FindUser((string)auth["email"]);
        if (user == null || (string)user["password"] != (string)auth["password"])
        {
            return Error(401, "Invalid email or password");
        }
        JObject org = Organisation(user);
        long orgId = auth["organizationId"] == null || auth["organizationId"].Type == JTokenType.Null ? 0 : (long)auth["organizationId"];
        bool ssoOrg = org != null && (bool)org["sso"];
        if (orgId != 0 && (!ssoOrg || (long)org["id"] != orgId))
        {
            return Error(401, "You are not a member of this organization");
        }
        if (orgId == 0 && ssoOrg)
        {
            return Error(401, "Please log in via SSO");
        }
        return Ok(new JObject
        {
            ["token"] = MakeToken(user),
            ["organizationSettings"] = org == null ? new JObject() : org["settings"].DeepClone()
        });
    }

    /// <summary>A new viewer with no organisation; 400 when the email exists or a field is missing.</summary>
    Reply Join(JObject join)
    {
        string email = join == null ? null : ((string)join["email"])?.Trim();
        if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty((string)join["password"]))
        {
            return Error(400, "Email and password are required");
        }
        if (FindUser(email) != null)
        {
            return Error(400, "Email already exists");
        }
        users.Add(new JObject
        {
            ["email"] = email,
            ["password"] = join["password"],
            ["firstName"] = join["firstName"] ?? "",
            ["lastName"] = join["lastName"] ?? "",
            ["role"] = "viewer",
            ["organizationId"] = 0
        });
        return Ok(new JObject { ["email"] = email });
    }

    /// <summary>Like {scenarioId, like}: like adds the user to likedBy, unlike removes it; view adds one view.</summary>
    Reply LikeOrView(bool isLike, JObject like, JObject user)
    {
        JObject scenario = like == null || like["scenarioId"] == null ? null : FindScenario((int)like["scenarioId"]);
        if (scenario == null)
        {
            return Error(404, "Scenario not found");
        }
        string email = (string)user["email"];
        if (!isLike)
        {
            scenario["viewCount"] = (int)scenario["viewCount"] + 1;
            return Ok(View(scenario, user));
        }
        var likedBy = (JArray)scenario["likedBy"];
        bool liked = Contains(likedBy, email);
        bool want = like["like"] != null && (bool)like["like"];
        if (want && !liked)
        {
            likedBy.Add(email);
            scenario["likedCount"] = (int)scenario["likedCount"] + 1;
        }
        else if (!want && liked)
        {
            likedBy.Where(e => Same((string)e, email)).ToList().ForEach(e => e.Remove());
            scenario["likedCount"] = Math.Max(0, (int)scenario["likedCount"] - 1);
        }
        return Ok(View(scenario, user));
    }

    /// <summary>
    /// Spring-style page: filter, then sort ("property,asc|desc"), then page (from 0) of size
    /// (default 10).
    /// </summary>
    Reply Page(IEnumerable<JObject> items, Dictionary<string, string> query, JObject user)
    {
        string filter = Get(query, "filter");
        var list = Sort(items.Where(s => Matches(s, filter)).ToList(), Get(query, "sort"));
        int page, size;
        if (!int.TryParse(Get(query, "page"), out page) || page < 0)
        {
            page = 0;
        }
        if (!int.TryParse(Get(query, "size"), out size) || size <= 0)
        {
            size = 10;
        }
        int total = list.Count;
        int pages = (total + size - 1) / size;
        return Ok(new JObject
        {
            ["content"] = new JArray(list.Skip(page * size).Take(size).Select(s => View(s, user))),
            ["totalElements"] = total,
            ["totalPages"] = pages,
            ["number"] = page,
            ["size"] = size,
            ["last"] = page >= pages - 1
        });
    }

    /// <summary>
    /// The filter strings ScenariosPage builds: "name:*X*,%27description:*X*" (any term matches; a
    /// "*" at either end means "contains", case-insensitive; "%27" or "'" is dropped) and
    /// "category:Education" (equal, case-insensitive). Fields: name, description, category.
    /// </summary>
    static bool Matches(JObject scenario, string filter)
    {
        if (string.IsNullOrWhiteSpace(filter))
        {
            return true;
        }
        foreach (string raw in filter.Split(','))
        {
            string term = raw.Replace("%27", "").Replace("'", "").Trim();
            int colon = term.IndexOf(':');
            if (colon < 0)
            {
                continue;
            }
            string field = term.Substring(0, colon).Trim();
            string pattern = term.Substring(colon + 1).Trim();
            if (field != "name" && field != "description" && field != "category")
            {
                continue;
            }
            string value = (string)scenario[field] ?? "";
            bool contains = pattern.StartsWith("*") || pattern.EndsWith("*");
            pattern = pattern.Trim('*');
            if (contains ? value.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0
                : value.Equals(pattern, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>Sort properties: name, viewCount, likedCount, lastPublish. Others leave the seed order (by id).</summary>
    static List<JObject> Sort(List<JObject> list, string sort)
    {
        if (string.IsNullOrEmpty(sort))
        {
            return list;
        }
        string[] parts = sort.Split(',');
        string property = parts[0].Trim();
        bool desc = parts.Length > 1 && parts[1].Trim().Equals("desc", StringComparison.OrdinalIgnoreCase);
        Func<JObject, IComparable> key;
        if (property == "name")
        {
            key = s => ((string)s["name"]).ToLowerInvariant();
        }
        else if (property == "viewCount" || property == "likedCount")
        {
            key = s => (int)s[property];
        }
        else if (property == "lastPublish")
        {
            key = s => DateTime.Parse((string)s["lastPublish"], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }
        else
        {
            return list;
        }
        return (desc ? list.OrderByDescending(key) : list.OrderBy(key)).ToList();
    }

    /// <summary>The Scenario JSON of the contract, as seen by this user.</summary>
    JObject View(JObject s, JObject user)
    {
        string email = (string)user["email"];
        int id = (int)s["id"];
        bool owner = Same((string)s["owner"], email);
        return new JObject
        {
            ["id"] = id,
            ["name"] = s["name"],
            ["description"] = s["description"],
            ["organizationName"] = s["organizationName"],
            ["thumbnail"] = thumbnails.ContainsKey(id) ? Url + "/files/thumbnails/" + id + ".jpg" : "",
            ["downloadUrl"] = zips.ContainsKey(id) ? Url + "/files/scenarios/" + id + ".zip" : "",
            ["lastPublish"] = s["lastPublish"],
            ["viewCount"] = s["viewCount"],
            ["likedCount"] = s["likedCount"],
            ["liked"] = Contains(s["likedBy"], email),
            ["owner"] = owner,
            ["ownerAssigned"] = owner && Contains(s["assignedTo"], email),
            ["category"] = s["category"]
        };
    }

    /// <summary>A JWT-shaped token: claims email, fullName, role, publicOrg, exp; HMAC-SHA256 signature with the server's secret.</summary>
    string MakeToken(JObject user)
    {
        JObject org = Organisation(user);
        var payload = new JObject
        {
            ["email"] = user["email"],
            ["fullName"] = ((string)user["firstName"] + " " + (string)user["lastName"]).Trim(),
            ["role"] = user["role"],
            ["publicOrg"] = org != null && (bool)org["publicOrg"],
            ["exp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + TokenSeconds
        };
        string head = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
        string body = Base64Url(Encoding.UTF8.GetBytes(payload.ToString(Formatting.None)));
        return head + "." + body + "." + Sign(head + "." + body);
    }

    /// <summary>The user of a valid, unexpired bearer token signed by this server; null otherwise.</summary>
    JObject UserFromToken(string authorization)
    {
        if (authorization == null || !authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }
        string[] parts = authorization.Substring("Bearer ".Length).Trim().Split('.');
        if (parts.Length != 3 || parts[2] != Sign(parts[0] + "." + parts[1]))
        {
            return null;
        }
        string b64 = parts[1].Replace('-', '+').Replace('_', '/');
        b64 += new string('=', (4 - b64.Length % 4) % 4);
        JObject payload = ParseObject(Encoding.UTF8.GetString(Convert.FromBase64String(b64)));
        if (payload == null || (long)payload["exp"] < DateTimeOffset.UtcNow.ToUnixTimeSeconds())
        {
            return null;
        }
        return FindUser((string)payload["email"]);
    }

    static string Sign(string data)
    {
        using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(Secret)))
        {
            return Base64Url(hmac.ComputeHash(Encoding.UTF8.GetBytes(data)));
        }
    }

    static string Base64Url(byte[] bytes)
    {
        return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }

    IEnumerable<JObject> Scenarios()
    {
        return scenarios.Cast<JObject>();
    }

    JObject FindScenario(int id)
    {
        return Scenarios().FirstOrDefault(s => (int)s["id"] == id);
    }

    JObject FindUser(string email)
    {
        return users.Cast<JObject>().FirstOrDefault(u => Same((string)u["email"], email?.Trim()));
    }

    JObject Organisation(JObject user)
    {
        return organisations.Cast<JObject>().FirstOrDefault(o => (long)o["id"] == (long)user["organizationId"]);
    }

    /// <summary>Emails compare without case.</summary>
    static bool Same(string a, string b)
    {
        return a != null && b != null && a.Equals(b, StringComparison.OrdinalIgnoreCase);
    }

    static bool Contains(JToken emails, string email)
    {
        return emails != null && emails.Any(e => Same((string)e, email));
    }
}
