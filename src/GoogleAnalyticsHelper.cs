/*
 * Sends one Google Analytics pageview or event as a GET request for the tracking pixel. The utm
 * cookie and query parameters are built from random ids, the current epoch time and the screen
 * resolution. Settings must give a non-empty domain first, or LogEvent does nothing. SendEvent
 * applies fixed settings on each call and sends only when the network is reachable.
 */
using UnityEngine;
using System.Collections;

public static class GoogleAnalyticsHelper
{
	private static string domain = string.Empty;
	private static string accountid;
	/// <summary>
	/// Shared by every call and cleared at the start of each, because adding a key that is already
	/// present would throw.
	/// </summary>
	private static Hashtable requestParams = new Hashtable();

	public static void Settings(string p_accountid, string p_domain)
	{
		GoogleAnalyticsHelper.domain = p_domain;
		GoogleAnalyticsHelper.accountid = p_accountid;
	}

	public static void LogPage(string page)
	{
		GoogleAnalyticsHelper.LogEvent(page, string.Empty, string.Empty, string.Empty, 0);
	}

	public static void LogEvent(string page, string category, string action, string opt_label, int opt_value)
	{
		if (GoogleAnalyticsHelper.domain.Length == 0)
			return;

		long RANDOM = Random.Range(10000000, 99999999);
		long RANDOM_ID = Random.Range(1000000000, 2000000000);

		long UTMTIME = GoogleAnalyticsHelper.GetEpochTime();

		// __utma
		string utma_equal = "%3D";
		string utma_and = "%7C";
		string utma = RANDOM + "." + RANDOM_ID + "." + UTMTIME + "." + UTMTIME + "." + UTMTIME + ".2" + WWW.EscapeURL(";") + WWW.EscapeURL("+");

		// __utmz
		string c_source = "utmcsr" + utma_equal + "(direct)" + utma_and + "utmccn" + utma_equal + "(direct)" + utma_and + "utmcmd" + utma_equal + "(none)" + WWW.EscapeURL(";");
		string utmz = RANDOM + "." + UTMTIME + ".2.2.2." + c_source;

		// An empty page name falls back to the name of the loaded scene.
		if (page.Length == 0)
			page = Application.loadedLevelName;

		requestParams.Clear();
		requestParams.Add("utmwv", "4.6.5");
		requestParams.Add("utmn", RANDOM_ID.ToString());
		requestParams.Add("utmhn", WWW.EscapeURL(GoogleAnalyticsHelper.domain));
		requestParams.Add("utmcs", "ISO-8859-1");
		requestParams.Add("utmsr", Screen.currentResolution.width.ToString() + "x" + Screen.currentResolution.height.ToString());
		requestParams.Add("utmsc", "24-bit");
		requestParams.Add("utmul", "nl");
		requestParams.Add("utmje", "0");
		requestParams.Add("utmfl", "-");
		requestParams.Add("utmdt", WWW.EscapeURL(page));
		requestParams.Add("utmhid", RANDOM_ID.ToString());
		requestParams.Add("utmr", "-");
		requestParams.Add("utmp", WWW.EscapeURL(page));
		requestParams.Add("utmac", GoogleAnalyticsHelper.accountid);
		requestParams.Add("utmcc", "__utma" + utma_equal + utma + "__utmz" + utma_equal + utmz);
		if (category.Length > 0 && action.Length > 0)
		{
			// The event value is 5(category*action*label)(value), or 5(category*action) without a
			// label. It and the event type are sent only if both category and action are
			// non-empty.
			string t = "5(" + category + "*" + action;
			if (opt_label.Length > 0)
				t += "*" + opt_label + ")(" + opt_value.ToString() + ")";
			else
				t += ")";
			requestParams.Add("utme", WWW.EscapeURL(t));

			requestParams.Add("utmt", "event");
		}

		ArrayList reqParamArray = new ArrayList();
		foreach (string key in requestParams.Keys)
		{
			reqParamArray.Add(key + "=" + requestParams[key]);
		}
		string url = "http://www.google-analytics.com/__utm.gif?" + string.Join("&", (string[])reqParamArray.ToArray(typeof(string)));

		// Constructing WWW starts the request; the response is never read.
		var req = new WWW(url);
	}

	public static void SendEvent(string _category, string _action, int _value = 0)
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			Settings("UA-XXXXXXXX-X", "http://games-studio.example/symmetria");
			LogEvent("FendaLor", "Symmetria", _category, _action, _value);
		}
	}

	private static long GetEpochTime()
	{
		System.DateTime d1 = System.DateTime.UtcNow;
		System.DateTime d2 = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		System.TimeSpan ts = d1.Subtract(d2);
		// Whole seconds since the Unix epoch, with milliseconds dropped: 1 day, 2 hours and 5
		// seconds gives (24 + 2) * 3600 + 5 = 93605.
		long tse = ((ts.Days * 24 + ts.Hours) * 60 + ts.Minutes) * 60 + ts.Seconds;
		return tse;
	}
}
