// Issue 9: My Diagram and My Vocabulary (under the Course screen) and Settings, driven as a user would.
using System;
using System.IO;
using System.Linq;
using Lorleria.Server;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Lorleria.Tests
{
    public class MyStudySettingTests : AppFixture
    {
        public MyStudySettingTests() : base(false) { }

        // A copy of the server data where kid2 also finished n more Pogo books (match diagrams like book 3's), each a day older.
        internal static string ManyDiagramsData(int n)
        {
            var dir = Path.Combine(Path.GetTempPath(), "lorleria-data-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (var f in Directory.GetFiles(FindData())) File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            JToken Read(string name) => JToken.Parse(File.ReadAllText(Path.Combine(dir, name)), new JsonLoadSettings { CommentHandling = CommentHandling.Ignore });
            JArray books = (JArray)Read("books.json");
            JToken diagrams = Read("diagrams.json"), state = Read("state.json");
            var topics = new[] { "T01", "T02", "T03" };
            for (int i = 1; i <= n; i++)
            {
                int idx = 100 + i;
                var b = (JObject)books[2].DeepClone();
                b["idx"] = b["seq"] = idx;
                b["isbn"] = "97911000" + idx.ToString("D5");
                b["title"] = "Book " + i.ToString("D2");
                b["topic"] = topics[i % 3];
                books.Add(b);
                diagrams["books"][idx.ToString()] = diagrams["books"]["3"].DeepClone();
                state["kid2"]["books"][idx.ToString()] = new JObject { ["status"] = "4", ["readCount"] = 1, ["lastReadDaysAgo"] = 10 + i };
            }
            File.WriteAllText(Path.Combine(dir, "books.json"), books.ToString());
            File.WriteAllText(Path.Combine(dir, "diagrams.json"), diagrams.ToString());
            File.WriteAllText(Path.Combine(dir, "state.json"), state.ToString());
            return dir;
        }
    }
}
