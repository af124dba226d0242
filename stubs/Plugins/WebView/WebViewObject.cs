// Stand-in for the web-view plug-in's WebViewObject (with the in-house SetCookie): there is no browser behind it;
// it keeps what it is given (callback, margins, cookies, address, visibility) and shows nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	private Action<string> m_callback;
	private int m_marginLeft;
	private int m_marginTop;
	private int m_marginRight;
	private int m_marginBottom;
	private Dictionary<string, string> m_cookies = new Dictionary<string, string>();
	private string m_url;
	private bool m_visibility;

	public void Init(Action<string> cb = null, string err = "", string ld = "", string ua = "")
	{
		m_callback = cb;
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		m_marginLeft = left;
		m_marginTop = top;
		m_marginRight = right;
		m_marginBottom = bottom;
	}

	// Cookies are kept per host: "host name" -> value.
	public void SetCookie(string host, string name, string value)
	{
		m_cookies[host + " " + name] = value;
	}

	public void LoadURL(string url)
	{
		m_url = url;
	}

	public void SetVisibility(bool visibility)
	{
		m_visibility = visibility;
	}
}
