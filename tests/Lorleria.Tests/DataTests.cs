using System.Linq;
using System.Reflection;
using Lorleria.Http;
using Newtonsoft.Json.Linq;

namespace Lorleria.Tests
{
    // The data layer's own (internal) Serialize / DeSerialize.
    public class DataTests
    {
        static object Call(object dao, string method, params object[] args) =>
            dao.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dao, args);

        [Fact]
        public void ResponseReadLeavesNoMissingObjectNull()
        {
            var res = new ResponseDao();
            Call(res, "DeSerialize", "{\"result\":{\"resultCode\":\"010004\",\"message\":\"no\"},\"accessKey\":\"k1\",\"interestList\":[{\"name\":\"Animals\",\"check\":1}]}");
            Assert.Equal("010004", res.result.resultCode);
            Assert.Equal("k1", res.accessKey);
            Assert.Equal(1, res.interestList.Single().check);
            Assert.NotNull(res.user);
            Assert.NotNull(res.account);
            Assert.NotNull(res.bookResource);
            Assert.False(ResultDao.IsSucess(res.result));
        }

        [Fact]
        public void RequestWritesEveryFieldNullsToo()
        {
            var req = new RequestDao { accessKey = "k1", version = 7, account = new RequestAccountDao { id = "kid1", pw = "pass1234" } };
            var json = JObject.Parse((string)Call(req, "Serialize"));
            Assert.All(typeof(RequestDao).GetFields(), f => Assert.True(json.ContainsKey(f.Name), f.Name));
            Assert.Equal("k1", (string)json["accessKey"]);
            Assert.Equal(7, (int)json["version"]);
            Assert.Equal("kid1", (string)json["account"]["id"]);
            Assert.Equal(JTokenType.Null, json["interestList"].Type);
        }

        [Fact]
        public void BookXmlReadsInfoAndPages()
        {
            var xml = new CLBookXml();
            Call(xml, "DeSerialize", "<StemBookXml><Books><Book><Info><Title>The Busy Bee</Title><Author>Ana Reed</Author><TotalPages>2</TotalPages></Info>"
                + "<Pages><Page><Idx>1</Idx><ImagePath>p001.png</ImagePath><AudioPath>p001.mp3</AudioPath></Page><Page><Idx>2</Idx><ImagePath>p002.png</ImagePath></Page></Pages>"
                + "</Book></Books></StemBookXml>");
            var book = xml.Books.Book;
            Assert.Equal("The Busy Bee", book.Info.Title);
            Assert.Equal("2", book.Info.TotalPages);
            Assert.Equal(new[] { "p001.png", "p002.png" }, book.Pages.Select(p => p.ImagePath));
            Assert.Equal("p001.mp3", book.Pages[0].AudioPath);
        }
    }
}
