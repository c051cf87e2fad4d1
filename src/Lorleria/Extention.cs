/*
 * Gathers stateless extension helpers for colors, textures, strings, lists and Spine graphics.
 * Each helper works only on its arguments, except the localization and link helpers, which go
 * through LocalizeData and the AppManager singleton.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Spine.Unity;
using UnityEngine;

namespace Lorleria
{
    public static class Extention
    {
        public static Color hexToColor(this string hex)
        {
            // Only the first six hex digits after any leading '#' are read, so an alpha pair is
            // ignored and the Color constructor leaves alpha at 1. Fewer than six digits makes
            // Substring throw. For example, "FF8000" gives (1, 0.502, 0).
            hex = hex.TrimStart('#');
            float r = Convert.ToInt32(hex.Substring(0, 2), 16) / 255f;
            float g = Convert.ToInt32(hex.Substring(2, 2), 16) / 255f;
            float b = Convert.ToInt32(hex.Substring(4, 2), 16) / 255f;
            return new Color(r, g, b);
        }

        public static void Shuffle<T>(this List<T> list)
        {
            // Uses a Fisher–Yates shuffle: each index, from the end down, swaps with a random
            // index at or below it. Range with int bounds excludes its max, hence i + 1. A list of
            // zero or one element is left unchanged.
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T temp = list[i];
                list[i] = list[j];
                list[j] = temp;
            }
        }

        public static string ConvertFromBase64(this string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }

        public static Sprite SpriteFromTexture2D(this Texture2D texture)
        {
            return Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100.0f);
        }

        public static Color32 AverageColorFromTexture(this Texture2D texture)
        {
            Color32[] pixels = texture.GetPixels32();
            // An empty pixel array returns fully transparent black instead of dividing by zero.
            if (pixels.Length == 0) return new Color32(0, 0, 0, 0);

            // Sums are kept in long so totals over many pixels cannot overflow. Each channel's
            // mean is then truncated by integer division.
            long r = 0, g = 0, b = 0, a = 0;
            foreach (Color32 c in pixels)
            {
                r += c.r; g += c.g; b += c.b; a += c.a;
            }
            int n = pixels.Length;
            return new Color32((byte)(r / n), (byte)(g / n), (byte)(b / n), (byte)(a / n));
        }

        public static void ChangeAnimation(this SkeletonGraphic skeletonGraphic, string animName, bool loop = false)
        {
            skeletonGraphic.AnimationState.SetAnimation(0, animName, loop);
        }

        public static string Local(string key)
        {
            return LocalizeData.GetString(key);
        }

        // MVA(단어 앱) 열기
        public static void OpneMVA()
        {
            if (!string.IsNullOrEmpty(AppManager.Instance.matchUrl))
                Application.OpenURL(AppManager.Instance.matchUrl);
        }

        public static string ReplaceHighlightString(this string source, string keyword, StringComparison comparison)
        {
            if (string.IsNullOrEmpty(keyword)) return source;

            StringBuilder sb = new StringBuilder();
            int start = 0, idx;
            // The search resumes after the end of each match, so overlapping matches are not
            // wrapped: with "ana" in "banana", only the hit at index 1 is colored. The source's
            // own casing is kept inside the tag.
            while ((idx = source.IndexOf(keyword, start, comparison)) >= 0)
            {
                sb.Append(source, start, idx - start).Append("<color=#FF7A00>").Append(source, idx, keyword.Length).Append("</color>");
                start = idx + keyword.Length;
            }
            return sb.Append(source, start, source.Length - start).ToString();
        }
    }
}
