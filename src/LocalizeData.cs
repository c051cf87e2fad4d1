/*
 * Maps string keys to localized text, loaded lazily from a JSON dictionary beside the app. An
 * unknown key returns the key itself, and GetFormatString passes that result to string.Format.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

public static class LocalizeData
{
    static Dictionary<string, string> dicString;

    public static void LoadResource()
    {
        string path = Path.Combine(AppContext.BaseDirectory, "Resources/Localize/strings.json");
        dicString = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path));
    }

    public static string GetString(string key)
    {
        if (dicString == null) LoadResource();
        return dicString.TryGetValue(key, out string value) ? value : key;
    }

    public static string GetFormatString(string key, params object[] args)
    {
        return string.Format(GetString(key), args);
    }
}
