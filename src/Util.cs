/*
 * Small shared helpers: enum parsing of table text, random numbers (Rand's max is inclusive),
 * shuffling, MD5 hex digests for cache names and downloads, the letterboxed camera viewport, atlas
 * materials built from Resources textures, re-binding shaders of objects from asset bundles, and
 * reading back a saved time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Util
{
    static Dictionary<string, Material> s_materials = new Dictionary<string, Material>();

    public static T Parse<T>(string value) where T : struct
    {
        return (T)Enum.Parse(typeof(T), value);
    }

    // Times are saved in the invariant culture; one saved in the device's culture by older versions still reads.
    public static DateTime ParseSavedTime(string value)
    {
        DateTime time;
        return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out time) ? time : DateTime.Parse(value);
    }

    public static int Rand(int min = 0, int max = int.MaxValue - 1)
    {
        return UnityEngine.Random.Range(min, max + 1);
    }

    public static float RandFloat(float min, float max)
    {
        return UnityEngine.Random.Range(min, max);
    }

    public static T[] Shuffle<T>(T[] array)
    {
        for (int i = array.Length - 1; i > 0; i--)
        {
            int j = Rand(0, i);
            T temp = array[i];
            array[i] = array[j];
            array[j] = temp;
        }
        return array;
    }

    public static string MD5(string text)
    {
        return Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
    }

    public static string MD5File(string filePath)
    {
        return Convert.ToHexString(System.Security.Cryptography.MD5.HashData(File.ReadAllBytes(filePath))).ToLowerInvariant();
    }

    // Strings are already UTF-16; this turns "\uXXXX" escapes written in table text into their characters.
    public static string GetUTF16Encoding(string text)
    {
        return text == null ? null : Regex.Replace(text, @"\\u([0-9a-fA-F]{4})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
    }

    public static void SetScissorRect(Camera camera, Rect rect)
    {
        camera.rect = rect;
    }

    public static Material LoadTexture(string path, string name)
    {
        Material material;
        if (!s_materials.TryGetValue(name, out material))
        {
            material = new Material(Shader.Find("Unlit/Transparent Colored"));
            material.mainTexture = Resources.Load(path, typeof(Texture2D)) as Texture2D;
            s_materials[name] = material;
        }
        return material;
    }

    public static void UnloadTexture(string path, string name)
    {
        Material material;
        if (s_materials.TryGetValue(name, out material))
        {
            s_materials.Remove(name);
            UnityEngine.Object.Destroy(material);
        }
    }

    public static void RefreshShader(GameObject gameObject)
    {
        foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
        {
            if (renderer.material)
                renderer.material.shader = Shader.Find(renderer.material.shader.name);
        }
    }
}
