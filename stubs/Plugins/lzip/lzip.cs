// Stand-in for the lzip zip plugin (not the original code): decompress_File really unzips with System.IO.Compression.
#pragma warning disable CS8981 // the plugin's own lower-case class name
using System.IO;
using System.IO.Compression;

public static class lzip
{
    // Unzips the archive file, or FileBuffer when given, into outPath. progress[0] counts the files done,
    // proc[0] their bytes. Returns 1 on success, -1 if the archive can't be opened, -2 if extraction fails.
    public static int decompress_File(string zipArchive, string outPath, int[] progress, byte[] FileBuffer, ulong[] proc)
    {
        ZipArchive zip;
        try { zip = new ZipArchive(FileBuffer != null ? new MemoryStream(FileBuffer) : File.OpenRead(zipArchive), ZipArchiveMode.Read); }
        catch { return -1; }
        using (zip)
        {
            try
            {
                foreach (var entry in zip.Entries)
                {
                    string dest = Path.Combine(outPath, entry.FullName);
                    if (entry.FullName.EndsWith("/")) { Directory.CreateDirectory(dest); continue; }
                    Directory.CreateDirectory(Path.GetDirectoryName(dest));
                    entry.ExtractToFile(dest, true);
                    if (progress != null) progress[0]++;
                    if (proc != null) proc[0] += (ulong)entry.Length;
                }
            }
            catch { return -2; }
        }
        return 1;
    }
}
