/*
 * Anchors a RectTransform at one of nine preset points, with a pixel offset.
 */
using UnityEngine;

public enum AnchorPresets
{
    TopLeft, TopCenter, TopRight,
    MiddleLeft, MiddleCenter, MiddleRight,
    BottomLeft, BottomCenter, BottomRight,
}

public static class RectTransformExtensions
{
    public static void SetAnchor(this RectTransform source, AnchorPresets align, int offsetX = 0, int offsetY = 0)
    {
        // Column is index % 3 and row is index / 3; for example, BottomRight (8) gives anchor (1,
        // 0).
        Vector2 _anchor = new Vector2((int)align % 3 * 0.5f, 1 - (int)align / 3 * 0.5f);
        source.anchorMin = _anchor;
        source.anchorMax = _anchor;
        source.anchoredPosition = new Vector2(offsetX, offsetY);
    }
}
