/*
 * Static helpers for PNG files and Unix times: textures are read from or written to files as PNG
 * bytes, with the folder created on save, and Unix seconds are turned into local time.
 */
using System;
using System.IO;
using UnityEngine;

public class Utils
{
    /// <summary>
    /// 读取本地PNG, 没有或无法解码时返回null
    /// </summary>
    public static Texture2D FileStreamLoadTexture(string path)
    {
        if (!File.Exists(path))
        {
            return null;
        }
        Texture2D texture = new Texture2D(2, 2);
        return texture.LoadImage(File.ReadAllBytes(path)) ? texture : null;
    }

    public static void SavePictureToPath(Texture2D texture, string path)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, texture.EncodeToPNG());
    }

    public static DateTime UnixTimeStampToDateTime(long seconds)
    {
        return DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime;
    }
}
