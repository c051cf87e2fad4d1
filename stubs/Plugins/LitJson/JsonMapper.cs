// Stand-in for LitJSON (not the original code): JsonMapper over Newtonsoft.Json with LitJSON's member rules:
// public properties (readable, not indexers) then public instance fields, in declaration order, nulls written.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace LitJson
{
    public static class JsonMapper
    {
        sealed class Resolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var list = new List<JsonProperty>();
                foreach (var p in type.GetProperties())
                    if (p.CanRead && p.GetIndexParameters().Length == 0) list.Add(Member(p, p.CanWrite));
                foreach (var f in type.GetFields())
                    if (!f.IsStatic) list.Add(Member(f, !f.IsInitOnly));
                return list;
            }

            JsonProperty Member(MemberInfo m, bool writable)
            {
                var p = CreateProperty(m, MemberSerialization.Fields);
                p.Readable = true;
                p.Writable = writable;
                p.Ignored = false;
                return p;
            }
        }

        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new Resolver(),
            StringEscapeHandling = StringEscapeHandling.EscapeNonAscii // LitJSON writes \uXXXX for non-ASCII text
        };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, Settings);

        public static T ToObject<T>(string json) => JsonConvert.DeserializeObject<T>(json, Settings);
    }
}
