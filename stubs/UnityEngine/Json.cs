// Stand-in for Unity's JsonUtility (not the real engine): Unity's field rules, the JSON work handed on to Newtonsoft.Json
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static partial class JsonUtility
    {
        // Public fields and [SerializeField] fields of Unity-serializable types; no properties, no Dictionary, no [NonSerialized].
        sealed class UnityRules : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t)
            {
                var r = new List<MemberInfo>();
                if (Engine.ElementType(t) is not null) return r;
                foreach (var f in Engine.SerializedFields(t))
                    if (Engine.IsSerializable(f.FieldType) && !typeof(Object).IsAssignableFrom(f.FieldType)) r.Add(f);
                return r;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        /// <summary>
        /// Null fields are left out of ToJson's output in this stub, unlike Unity, which writes
        /// every serialized field.
        /// </summary>
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityRules(),
            NullValueHandling = NullValueHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // Nothing checks the target type here: in this stub a MonoBehaviour or
            // ScriptableObject type is handed on to Newtonsoft like any other, while Unity's
            // FromJson throws an ArgumentException for types derived from UnityEngine.Object.
            var o = JsonConvert.DeserializeObject(json, type, settings);
            FillNulls(o, 0);
            return o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
            FillNulls(objectToOverwrite, 0);
        }
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) =>
            obj is null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);

        // After reading, fields of [Serializable] class types, Lists and arrays are never null (as Unity leaves them).
        // strings = true: null strings become "" too, as a scene holds them
        internal static object NewFilled(Type t, int depth, bool strings = false)
        {
            object o;
            if (t.IsArray) o = Array.CreateInstance(t.GetElementType(), 0);
            else if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) is null) return null;
            else o = Activator.CreateInstance(t, true);
            FillNulls(o, depth + 1, strings);
            return o;
        }

        static void FillNulls(object o, int depth, bool strings = false)
        {
            if (o is null || depth > 10) return;
            var t = o.GetType();
            if (o is IList l) { if (!t.IsArray || !t.GetElementType().IsPrimitive) foreach (var e in l) FillNulls(e, depth + 1); return; }
            if (t.IsPrimitive || t == typeof(string) || o is Object || (depth > 0 && !Engine.IsSerializable(t))) return;
            foreach (var f in Engine.SerializedFields(t))
            {
                var ft = f.FieldType;
                if (strings && ft == typeof(string) && f.GetValue(o) is null) f.SetValue(o, "");
                if (ft == typeof(string) || ft.IsValueType || typeof(Object).IsAssignableFrom(ft) || !Engine.IsSerializable(ft)) continue;
                var v = f.GetValue(o);
                if (v is null) { if (depth < 10) f.SetValue(o, NewFilled(ft, depth, strings)); }
                else FillNulls(v, depth + 1, strings);
            }
        }
    }
}
