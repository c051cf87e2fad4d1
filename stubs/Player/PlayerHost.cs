// Stand-in for the Unity player (host program): makes the start scene, prints the screen, takes touches as text commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Lorleria.Player
{
    public class PlayerHost
    {
        public bool Quit { get; private set; }

        public void Start()
        {
            var platform = Environment.GetEnvironmentVariable("LORLERIA_PLATFORM");
            if (!string.IsNullOrEmpty(platform)) Engine.Platform = Enum.Parse<RuntimePlatform>(platform, true);
            // the device's network state, as the phone reports it (LORLERIA_NETWORK=NotReachable plays a device offline)
            var network = Environment.GetEnvironmentVariable("LORLERIA_NETWORK");
            if (!string.IsNullOrEmpty(network)) Engine.InternetReachability = Enum.Parse<NetworkReachability>(network, true);
            Engine.StartScene = () => new GameObject("AppManager").AddComponent<Lorleria.AppManager>();
            Engine.LoadStartScene();
            Engine.Run(0.1f);
        }

        public string Execute(string commandLine)
        {
            var line = (commandLine ?? "").Trim();
            int sp = line.IndexOf(' ');
            string cmd = sp < 0 ? line : line.Substring(0, sp), rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            try
            {
                string result;
                switch (cmd)
                {
                    case "": return "";
                    case "screen": return Screen();
                    case "wait": Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture)); return "";
                    case "quit": Quit = true; return "";
                    case "tap": result = Tap(Unquote(rest)); break;
                    case "type": result = TypeText(rest); break;
                    case "call": result = Call(rest); break;
                    case "key": Engine.SetKeyDown(Enum.Parse<KeyCode>(rest, true)); result = ""; break;
                    default: return "error: unknown command '" + cmd + "' (screen, tap, type, key, call, wait, quit)";
                }
                Engine.Run(0.1f);
                return result;
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                return "error: " + e.GetType().Name + ": " + e.Message;
            }
        }

        // The active objects in hierarchy order, with their paths and depths.
        static List<(GameObject go, string path, int depth)> Active()
        {
            var list = new List<(GameObject, string, int)>();
            void Walk(IList<GameObject> objs, string parent, int depth)
            {
                var seen = new Dictionary<string, int>();
                foreach (var go in objs)
                {
                    if (go == null) continue;
                    seen[go.name] = seen.TryGetValue(go.name, out var n) ? n + 1 : 1;
                    if (!go.activeInHierarchy) continue;
                    var name = seen[go.name] > 1 ? go.name + "#" + seen[go.name] : go.name;
                    var path = parent == null ? name : parent + "/" + name;
                    list.Add((go, path, depth));
                    var t = go.transform;
                    Walk(Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).gameObject).ToList(), path, depth + 1);
                }
            }
            Walk(Engine.Roots.ToList(), null, 0);
            return list;
        }

        static T Get<T>(GameObject go) where T : Component => go.GetComponents<Component>().OfType<T>().FirstOrDefault();

        public string Screen()
        {
            var sb = new StringBuilder();
            foreach (var (go, path, depth) in Active())
            {
                sb.Append(' ', depth * 2).Append(path);
                foreach (var c in go.GetComponents<Component>())
                {
                    switch (c)
                    {
                        case TMP_Text t when !string.IsNullOrEmpty(t.text): sb.Append("  ").Append(Quote(t.text)); break;
                        case TMP_InputField f: sb.Append("  [input ").Append(Quote(go.name)).Append(" = ").Append(Quote(f.text)).Append(']'); break;
                        case Toggle g: sb.Append(g.isOn ? "  [toggle on" : "  [toggle off").Append(g.interactable ? "]" : " disabled]"); break;
                        case Button b: sb.Append(b.interactable ? "  [button]" : "  [button disabled]"); break;
                        case Slider s: sb.Append("  [slider ").Append(s.value.ToString(CultureInfo.InvariantCulture)).Append(']'); break;
                        case MonoBehaviour m when m.GetType().Assembly != typeof(GameObject).Assembly: sb.Append("  <").Append(m.GetType().Name).Append('>'); break;
                    }
                }
                sb.Append('\n');
            }
            return sb.ToString().TrimEnd('\n');
        }

        // The one active object at PATH (full path or a unique tail) that has a T.
        static T Find<T>(string path, out string error) where T : Component
        {
            var all = Active();
            var hits = all.Where(a => (a.path == path || a.path.EndsWith("/" + path)) && Get<T>(a.go) != null).ToList();
            var exact = hits.Where(a => a.path == path).ToList();
            if (exact.Count == 1) hits = exact;
            error = null;
            if (hits.Count == 1) return Get<T>(hits[0].go);
            var what = typeof(T).Name;
            if (hits.Count > 1) error = "error: '" + path + "' is ambiguous: " + string.Join(", ", hits.Select(h => h.path));
            else if (all.Any(a => a.path == path || a.path.EndsWith("/" + path))) error = "error: no active " + what + " at '" + path + "'";
            else
            {
                var last = path.Split('/').Last();
                var near = all.Where(a => a.go.name.Contains(last, StringComparison.OrdinalIgnoreCase) && Get<T>(a.go) != null).Select(a => a.path).Take(10).ToList();
                error = "error: nothing active at '" + path + "'" + (near.Count > 0 ? "; candidates: " + string.Join(", ", near) : "");
            }
            return null;
        }

        string Tap(string path)
        {
            var sel = Find<Selectable>(path, out var error);
            if (sel == null)
            {
                if (error.StartsWith("error: no active")) error = "error: no button or toggle at '" + path + "'";
                return error;
            }
            if (!sel.interactable) return "error: '" + path + "' is not interactable";
            switch (sel)
            {
                // Invokes onClick directly, so unlike a touch on a device, an object drawn over
                // the button cannot block the tap.
                case Button b: b.onClick.Invoke(); return "";
                case Toggle t: t.isOn = !t.isOn; return "";
                default: return "error: '" + path + "' is a " + sel.GetType().Name + ", not a button or toggle";
            }
        }

        string TypeText(string rest)
        {
            var args = Split(rest);
            if (args.Count == 0) return "error: type PATH TEXT";
            var text = args.Count > 1 ? rest.Substring(rest.IndexOf(args[0].raw, StringComparison.Ordinal) + args[0].raw.Length).Trim() : "";
            text = Unquote(text);
            var field = Find<TMP_InputField>(args[0].value, out var error);
            if (field == null) return error;
            field.ActivateInputField(); // a tap on the field gives it the focus
            field.text = text;
            // Unlike typing on a device, the whole text is set at once, and onEndEdit fires right
            // away without the field losing focus or being submitted.
            field.onEndEdit.Invoke(field.text);
            return "";
        }

        string Call(string rest)
        {
            var args = Split(rest);
            if (args.Count == 0) return "error: call SCRIPT.METHOD [ARG...]";
            var target = args[0].value;
            string path = null;
            int colon = target.LastIndexOf(':');
            if (colon >= 0) { path = target.Substring(0, colon); target = target.Substring(colon + 1); }
            int dot = target.LastIndexOf('.');
            if (dot < 0) return "error: call SCRIPT.METHOD [ARG...]";
            string script = target.Substring(0, dot), method = target.Substring(dot + 1);
            var values = args.Skip(1).Select(a => a.value).ToArray();
            var script1 = Active().Where(a => path == null || a.path == path || a.path.EndsWith("/" + path))
                .SelectMany(a => a.go.GetComponents<MonoBehaviour>())
                .FirstOrDefault(m => m != null && m.enabled && m.GetType().Name == script);
            if (script1 == null) return "error: no active " + script + (path == null ? "" : " at '" + path + "'");
            var methods = script1.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .Where(m => m.Name == method).ToList();
            foreach (var m in methods)
            {
                var ps = m.GetParameters();
                if (values.Length > ps.Length || ps.Skip(values.Length).Any(p => !p.IsOptional)) continue;
                var conv = new object[ps.Length];
                try { for (int i = 0; i < ps.Length; i++) conv[i] = i < values.Length ? ConvertArg(values[i], ps[i].ParameterType) : ps[i].DefaultValue; }
                catch (Exception) { continue; }
                var ret = m.Invoke(m.IsStatic ? null : script1, conv);
                return m.ReturnType == typeof(void) ? "" : "= " + (ret == null ? "null" : ret.ToString());
            }
            return methods.Count == 0 ? "error: " + script + " has no public method " + method
                : "error: no " + script + "." + method + " takes (" + string.Join(", ", values) + ")";
        }

        static object ConvertArg(string s, System.Type t)
        {
            if (t == typeof(string)) return s;
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (t == typeof(bool)) return bool.Parse(s);
            return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }

        // Words, or "quoted words"; raw keeps the quotes.
        static List<(string value, string raw)> Split(string s)
        {
            var list = new List<(string, string)>();
            for (int i = 0; i < s.Length;)
            {
                if (s[i] == ' ') { i++; continue; }
                int end = s[i] == '"' ? s.IndexOf('"', i + 1) : s.IndexOf(' ', i);
                if (end < 0) end = s.Length - 1; else if (s[i] != '"') end--;
                var raw = s.Substring(i, end - i + 1);
                list.Add((Unquote(raw), raw));
                i = end + 1;
            }
            return list;
        }

        static string Unquote(string s) => s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;

        static string Quote(string s) => "\"" + s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "").Replace("\"", "\\\"") + "\"";
    }
}
