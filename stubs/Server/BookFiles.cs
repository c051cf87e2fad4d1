// Part of the server replacement (stand-in for the Lorleria backend): book zips, generated media (PNG, silent MP3)
// under /files/.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Lorleria.Server
{
    public partial class LorleriaServer
    {
        readonly Dictionary<string, byte[]> zips = new Dictionary<string, byte[]>();

        // Page audio timing: 0.25 s lead, 0.5 s per word, 0.25 s tail (overlay word/sentence times can follow WordSpan).
        public static double PageSeconds(string text) => 0.5 + 0.5 * Words(text).Length;
        public static (double start, double end) WordSpan(int wordIndex) => (0.25 + 0.5 * wordIndex, 0.75 + 0.5 * wordIndex);
        public static string[] Words(string text) => (text ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);

        void MapBookFiles()
        {
            MapFile("cover/", n => Png(6, 8, n));
            MapFile("badge/", n => Png(8, 8, n));
            MapFile("icon/", n => Png(8, 8, n));
            MapFile("image/", n => Png(8, 8, n));
            MapFile("audio/", n => Mp3(1));
            MapFile("book/", n =>
            {
                var b = Books.FirstOrDefault(x => x.isbn + ".zip" == n);
                if (b == null) return null;
                var key = b.isbn + "/" + b.version;
                return zips.TryGetValue(key, out var z) ? z : zips[key] = BookZip(b);
            });
        }

        /// <summary>{isbn}.AVD (AES(base64(XML))), cover.png, pNNN.img (AES(base64(PNG))), pNNN.mp3 (silent, as long as the page text).</summary>
        byte[] BookZip(Book b) => Zip(Add =>
        {
            var pages = new XElement("Pages");
            for (int i = 0; i < b.pages.Count; i++)
            {
                var n = "p" + (i + 1).ToString("000");
                pages.Add(new XElement("Page", new XElement("Idx", i + 1), new XElement("ImagePath", "/" + n + ".img"),
                    new XElement("AudioPath", "/" + n + ".mp3"), new XElement("DataPath", "")));
                Add(n + ".img", Encoding.UTF8.GetBytes(AesEncrypt(Convert.ToBase64String(Png(8, 6, b.isbn + n)), b.encKey)));
                Add(n + ".mp3", Mp3(PageSeconds(b.pages[i])));
            }
            var xml = new XElement("StemBookXml", new XElement("Books", new XElement("Book",
                new XElement("Info", new XElement("Title", b.title), new XElement("Publishing", b.publishing), new XElement("Author", b.author),
                    new XElement("Grade", ""), new XElement("Cover", "/cover.png"), new XElement("TotalPages", b.pages.Count)),
                pages)));
            Add(b.isbn + ".AVD", Encoding.UTF8.GetBytes(AesEncrypt(Convert.ToBase64String(Encoding.UTF8.GetBytes(xml.ToString())), b.encKey)));
            Add("cover.png", Png(6, 8, b.isbn + ".png"));
        });

        /// <summary>A zip of the entries that fill adds.</summary>
        static byte[] Zip(Action<Action<string, byte[]>> fill)
        {
            var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                fill((name, data) => { using var s = zip.CreateEntry(name).Open(); s.Write(data, 0, data.Length); });
            return ms.ToArray();
        }

        /// <summary>A w x h PNG of one colour taken from the name.</summary>
        public static byte[] Png(int w, int h, string name)
        {
            uint c = Fnv(name);
            var raw = new byte[h * (1 + 3 * w)];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int p = y * (1 + 3 * w) + 1 + 3 * x;
                    raw[p] = (byte)(c >> 16); raw[p + 1] = (byte)(c >> 8); raw[p + 2] = (byte)c;
                }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            void Chunk(string type, byte[] data)
            {
                var t = Encoding.ASCII.GetBytes(type);
                png.Write(BigEndian((uint)data.Length)); png.Write(t); png.Write(data);
                png.Write(BigEndian(Crc32(t.Concat(data).ToArray())));
            }
            Chunk("IHDR", BigEndian((uint)w).Concat(BigEndian((uint)h)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
            Chunk("IDAT", z.ToArray());
            Chunk("IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>Silent MP3: MPEG-1 Layer III, 32 kHz mono, 32 kbit/s; 144-byte frames of 1152 samples with zeroed side info.</summary>
        public static byte[] Mp3(double seconds)
        {
            int frames = (int)Math.Ceiling(seconds * 32000 / 1152);
            var data = new byte[frames * 144];
            for (int i = 0; i < frames; i++) { data[i * 144] = 0xFF; data[i * 144 + 1] = 0xFB; data[i * 144 + 2] = 0x18; data[i * 144 + 3] = 0xC0; }
            return data;
        }

        static byte[] BigEndian(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var d in data)
            {
                crc ^= d;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }
    }
}
