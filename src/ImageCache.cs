using UnityEngine;
using System.IO;
using System;

public static class ImageCache
{

    public static readonly string CACHE_PATH = Application.temporaryCachePath;

    

    /* ==== Static Methods ==== */

    public static string URLToFileUrl(string url)
    {
        Uri uri = new Uri(url);
        return string.Format("file://{0}/{1}", CACHE_PATH, string.Join(string.Empty, uri.Segments));
    }
    public static string URLToFilePath(string url)
    {
        if (url.StartsWith("http"))
        {
            Uri uri = new Uri(url);
            return CACHE_PATH + string.Join(string.Empty, uri.Segments);
        }
        else
        {
            return url.Replace("file://", string.Empty);;
        }
    }

	public static bool URLisCached(string URL)
	{
		
		var key = URLToFilePath(URL);
		
		if(File.Exists(key))
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
    public static byte[] GetCachedData(string url)
    {
        string path = URLToFilePath(url);
        if (File.Exists(path))
        {
            return File.ReadAllBytes(path);
        }
        return null;
    }


    /// <summary>
    /// Creates missing parent directories, then writes to a randomly named file in CACHE_PATH and
    /// moves it into place only after all bytes are written; if the target already exists, the new
    /// copy is deleted.
    /// </summary>
    public static void writeCache(string url, byte[] bytes, Action action)
    {
        if (bytes.Length <= 0) return;
        var filename = URLToFilePath(url);

        Uri uri = new Uri(filename);
        string path = string.Empty;

        for (int i = 0; i < uri.Segments.Length - 1; ++i)
        {
            path += uri.Segments[i];
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
                Debug.LogWarning("Create Directory:" + path);
            }
        }

        string tmpFilename =
            Convert.ToString(Time.time * 1000) + "_" + UnityEngine.Random.Range(0, 1000) + "_" + UnityEngine.Random.Range(0, 1000);

        string dstFilename = CACHE_PATH + "/" + tmpFilename;

        File.WriteAllBytes(dstFilename, bytes);
        Debug.Log("moving path from " + dstFilename);
        Debug.Log("to path " + filename);
        if (!File.Exists(filename)) File.Move(dstFilename, filename);
        else File.Delete(dstFilename);
    }
}
