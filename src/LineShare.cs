/*
 * Builds share links from either a web template or a line-scheme template. Each method fills in
 * the content type and content, logs the link and passes it to Application.OpenURL.
 */
using System;

using UnityEngine;

public class LineShare
{
    /// <summary>
    /// Placeholders are swapped by plain Replace; the message is URL-encoded first, so spaces,
    /// "&amp;" or "#" in it do not change the link.
    /// </summary>
    private const string HTTP_URL = "http://line.me/R/msg/<CONTENT_TYPE>/?<CONTENT_KEY>";
    private const string LINE_URL = "line://msg/<CONTENT_TYPE>/<CONTENT_KEY>";

    public static void SendMessageByHttp(string message)
    {
        string link = HTTP_URL;

        link = link.Replace("<CONTENT_TYPE>", "text");
        link = link.Replace("<CONTENT_KEY>", Uri.EscapeDataString(message));

        Debug.Log("SendMessageByHttp: " + link);

        Application.OpenURL(link);
    }

    public static void SendMessageByLine(string message)
    {
        string link = LINE_URL;

        link = link.Replace("<CONTENT_TYPE>", "text");
        link = link.Replace("<CONTENT_KEY>", Uri.EscapeDataString(message));

        Debug.Log("SendImageByLine: " + link);

        Application.OpenURL(link);
    }

    public static void SendImageByLine(string imageLocalPath)
    {
        string link = LINE_URL;

        link = link.Replace("<CONTENT_TYPE>", "image");
        // Unlike the message methods, this inserts the path unescaped, so its characters appear in
        // the link exactly as given.
        link = link.Replace("<CONTENT_KEY>", imageLocalPath);

        Debug.Log("SendImageByLine: " + link);

        Application.OpenURL(link);
    }
}
