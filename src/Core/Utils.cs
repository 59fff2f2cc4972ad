/*
 * Holds small helpers shared across the game. Only SpriteLoader keeps state: a cache of loaded
 * Resources folders that lasts for the life of the process.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class GardaroConstants
{
    public const string MainWorldMap = "MainWorldMap";
    public const string iCloudHelpURL = "https://example.com/cloud-help";
}

public static class Formula
{
    /// <summary>Lower on screen draws on top: y 1.5 gives -150, y -2 gives 200.</summary>
    public static int GetSortingOrder(float y)
    {
        // The cast truncates toward zero, so y 0.005 and y -0.005 both give 0 and tie.
        return -(int)(y * 100f);
    }
}

/// <summary>
/// Sprites by name from a Resources folder (an atlas), each folder loaded once.
/// </summary>
public static class SpriteLoader
{
    static readonly Dictionary<string, Sprite[]> atlases = new Dictionary<string, Sprite[]>();

    public static Sprite Get(string atlas, string name)
    {
        Sprite[] sprites;
        // A folder with no sprites is cached as an empty array too, so it is not reloaded and
        // every name in it misses.
        if (!atlases.TryGetValue(atlas, out sprites))
        {
            atlases[atlas] = sprites = Resources.LoadAll<Sprite>(atlas);
        }
        // Linear scan: the first sprite with a matching name wins, and null means no sprite had
        // that name.
        foreach (var s in sprites)
        {
            if (s.name == name) return s;
        }
        return null;
    }
}

public static class AlphaExtensions
{
    public static void SetAlpha(this Graphic graphic, float alpha)
    {
        // Color is a struct, so the copy is changed and then assigned back; setting
        // graphic.color.a directly would not compile.
        var c = graphic.color;
        c.a = alpha;
        graphic.color = c;
    }

    public static void SetAlpha(this SpriteRenderer renderer, float alpha)
    {
        var c = renderer.color;
        c.a = alpha;
        renderer.color = c;
    }

    public static float GetAlpha(this Graphic graphic)
    {
        return graphic.color.a;
    }
}
