// Part of the server replacement (stand-in for the Lorleria backend): version check, init, resource lists, login, interests.
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lorleria.Server
{
    public partial class LorleriaServer
    {
        void MapStart()
        {
            // Form POST (osType, appVersion, appId, developYn); answer: HTML whose <body> holds base64 JSON, cut as LoadingScript cuts it.
            Map("GetAppBaseURL", (req, _) =>
            {
                var v = (string)req["appVersion"] ?? "";
                var code = App.checkMsg != "" ? "04" : CompareVersion(v, App.minVersion) < 0 ? "02" : CompareVersion(v, App.version) < 0 ? "03" : "00";
                var json = new JObject
                {
                    ["result"] = Result(code, "", null),
                    ["appInfo"] = new JObject
                    {
                        ["appId"] = (string)req["appId"] ?? "", ["osType"] = (string)req["osType"] ?? "", ["developYn"] = (string)req["developYn"] ?? "",
                        ["version"] = App.version, ["timeout"] = App.timeout, ["updateUrl"] = App.updateUrl,
                        ["compulsionMsg"] = App.compulsionMsg, ["choiceMsg"] = App.choiceMsg, ["checkMsg"] = App.checkMsg
                    }
                };
                var b64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(json.ToString(Formatting.None)));
                return new Raw("text/html; charset=UTF-8", Encoding.UTF8.GetBytes("<html><body>\r\n" + b64 + "\n</body></html>"));
            }, false);

            Map("InitURL", (req, _) => new
            {
                signupUrl = App.signupUrl, findIdUrl = App.findIdUrl, findPwUrl = App.findPwUrl, matchUrl = App.matchUrl,
                resource = new
                {
                    book = ResourceInfo("bookResource", BookResource()), topic = ResourceInfo("topicResource", TopicResource()),
                    series = ResourceInfo("seriesResource", SeriesResource()), course = ResourceInfo("courseResource", CourseResource())
                }
            }, false);
            Map("bookResource", (req, _) => new JObject { ["bookResource"] = BookResource() }, false);
            Map("topicResource", (req, _) => new JObject { ["topicResource"] = TopicResource() }, false);
            Map("seriesResource", (req, _) => new JObject { ["seriesResource"] = SeriesResource() }, false);
            Map("courseResource", (req, _) => new JObject { ["courseResource"] = CourseResource() }, false);

            Map("LoginURL", (req, _) =>
            {
                var id = (string)req["account"]?["id"] ?? "";
                var u = Users.FirstOrDefault(x => x.id == id);
                string code = u == null ? "010002" : u.password != (string)req["account"]?["pw"] ? "010004" : null;
                if (code != null)
                    return new JObject
                    {
                        ["result"] = Result(code, u == null ? "The ID does not exist." : "The password is incorrect.", "STAY"),
                        ["account"] = new JObject(), ["user"] = new JObject()
                    };
                var key = Guid.NewGuid().ToString("N");
                Keys[key] = u;
                return LoginReply(u, key);
            }, false);

            // Auto-login: the body carries the saved (decrypted) accessKey.
            Map("LoginKeyURL", (req, u) => u != null ? LoginReply(u, (string)req["accessKey"])
                : new JObject { ["result"] = Result("010005", "Your login has expired. Please log in again.", "STAY"), ["account"] = new JObject(), ["user"] = new JObject() }, false);

            Map("urlInterestGet", (req, u) => new { interestList = InterestList(u) });
            Map("urlInterestSet", (req, u) =>
            {
                var list = req["interestList"] as JArray ?? new JArray();
                u.State.interests = list.Where(i => (int?)i["check"] > 0)
                    .Select(i => Topics.FirstOrDefault(t => t.code == (string)i["code"] || t.name == (string)i["name"])?.code)
                    .Where(c => c != null).Distinct().ToList();
                return new { interestList = InterestList(u) };
            });
        }

        JObject LoginReply(User u, string key) => new JObject
        {
            ["accessKey"] = key,
            ["account"] = new JObject
            {
                ["accessKey"] = key, ["idx"] = u.idx.ToString(), ["id"] = u.id, ["name"] = u.name, ["code"] = "", ["type"] = u.type,
                ["photo"] = "", ["level"] = "", ["campus"] = ""
            },
            ["user"] = UserJson(u),
            ["commonUrl"] = new JObject { ["manual"] = App.manualUrl }
        };

        public JObject UserJson(User u) => new JObject
        {
            ["id"] = u.id, ["idx"] = u.idx.ToString(), ["myCharater"] = u.myCharater, ["name"] = u.name, ["nick"] = u.nick, ["type"] = u.type,
            ["avatar"] = u.avatar
        };

        JArray InterestList(User u) => new JArray(Topics.OrderBy(t => t.name).Select(t => new JObject
        {
            ["check"] = u.State.interests.Contains(t.code) ? 1 : 0, ["code"] = t.code, ["icon"] = Url("files/icon/" + t.code + ".png"), ["name"] = t.name
        }));

        // Resource lists (no user): the version is a hash of the list, so it changes when the data does.
        object ResourceInfo(string name, JArray list) =>
            new { version = (int)(Fnv(list.ToString(Formatting.None)) & 0x7fffffff), path = BaseUrl + "/api/" + name };

        JArray BookResource() => new JArray(Books.Select(b => BookJson(b, null)));
        JArray TopicResource() => new JArray(Topics.Select(t => TopicJson(t, null, false)));
        JArray SeriesResource() => new JArray(SeriesList.Select(s => SeriesJson(s, null, false)));
        JArray CourseResource() => new JArray(Courses.Select(c => new JObject
        {
            ["idx"] = c.idx, ["name"] = c.name, ["seriesList"] = new JArray(SeriesList.Where(s => s.course == c.idx).Select(s => SeriesJson(s, null, false)))
        }));

        static uint Fnv(string s)
        {
            uint h = 2166136261;
            foreach (var ch in s) h = (h ^ ch) * 16777619;
            return h;
        }

        static int CompareVersion(string a, string b)
        {
            int[] P(string s) => s.Split('.').Select(x => int.TryParse(x, out var n) ? n : 0).ToArray();
            int[] x = P(a), y = P(b);
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                int c = (i < x.Length ? x[i] : 0).CompareTo(i < y.Length ? y[i] : 0);
                if (c != 0) return c;
            }
            return 0;
        }
    }
}
