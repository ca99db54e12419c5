/*
 * Static helpers that get the current date from the network. GetInternetTimeSafe runs a coroutine
 * on the caller's MonoBehaviour, reads the JSON field sysTime2 from timeUrl, and passes the parsed
 * date to the callback. On a request error it passes DateTime.MinValue instead. The other methods
 * block the calling thread: they either read the HTTP date header of a fixed URL or check it for a
 * 2xx status.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;

namespace Pet
{
	public class InternetTime : MonoBehaviour
	{
		/// <summary>
		/// JsonUtility maps response keys onto these field names; only sysTime2 is read.
		/// </summary>
		[Serializable]
		public class DateClass
		{
			public string sysTime1;
			public string sysTime2;
		}

		// The time service GetInternetTimeSafe asks; a setting, so a run can point it elsewhere.
		public static string timeUrl = "http://quan.suning.com/getSysTime.do";

		public static void GetInternetTimeSafe(MonoBehaviour instance, Action<DateTime> callback)
		{
			// The coroutine belongs to the given behaviour and stops if that object is disabled or
			// destroyed.
			instance.StartCoroutine(SetRequest(callback));
		}

		private static IEnumerator SetRequest(Action<DateTime> callback)
		{
			UnityWebRequest jsonRequest = new UnityWebRequest(timeUrl);
			jsonRequest.downloadHandler = new DownloadHandlerBuffer();
			yield return jsonRequest.Send();
			DateTime result;
			if (jsonRequest.isError)
			{
				result = DateTime.MinValue;
				Debug.Log(jsonRequest.error);
			}
			else
			{
				DateClass tempClass = JsonUtility.FromJson<DateClass>(jsonRequest.downloadHandler.text);
				// Parsed by DateTime.Parse using the current culture.
				result = DateTime.Parse(tempClass.sysTime2);
			}
			jsonRequest.Dispose();

			if (callback != null)
			{
				callback(result);
			}
		}

		/// <summary>
		/// Fast network time without Callback! WARNING!!! Can return negative latency! USE it only if you exactly know what you do!
		/// </summary>
		public static DateTime GetInternetTimeFast()
		{
			try
			{
				var webRequest = new UnityWebRequest("http://www.google.com");
				webRequest.downloadHandler = new DownloadHandlerBuffer();
				webRequest.Send();
				while (!webRequest.isDone) { }

				if (!webRequest.isError)
				{
					Debug.Log(1);
					var rawDateResponse = webRequest.GetResponseHeader("date");
					//use this code to get the exact date in the correct format.
					const string format = "ddd, dd MMM yyyy HH:mm:ss 'GMT'";
					// The header is in RFC 1123 form. AssumeUniversal reads it as UTC and, without
					// AdjustToUniversal, returns it converted to local time.
					var dateResponse = DateTime.ParseExact(rawDateResponse, format,
						CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.AssumeUniversal);
					return dateResponse;
				}

				Debug.Log(webRequest.error);
			}
			catch (Exception ex)
			{
				Debug.Log("Message: " + ex.Message);
			}

			// Any error or exception falls back to the local clock.
			return DateTime.Now;
		} //getinterneTimefast

		/// <summary>
		/// Fast network time
		/// </summary>
		public static void GetInternetTimeFast(Action<DateTime> callback)
		{
			// If www reports an error, the callback still receives this local time; after an
			// exception it is not called.
			var tempDateTime = DateTime.Now;
			try
			{
				const string url = "http://www.google.com";
				var form = new WWWForm();
				var www = new WWW(url, form);
				while (!www.isDone) { }

				if (www.error != null)
				{
					print(www.error);
				}
				else
				{
					print(www.text);
					var rawDateResponse = www.responseHeaders["date"];
					//use this code to get the exact date in the correct format.
					var format = "ddd, dd MMM yyyy HH:mm:ss 'GMT'";
					var dateResponse = DateTime.ParseExact(rawDateResponse, format,
						CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.AssumeUniversal);
					tempDateTime = dateResponse;
				}

				if (callback != null)
				{
					callback(tempDateTime);
				}
			}
			catch (Exception ex)
			{
				Debug.Log("Message: " + ex.Message);
			}
		} //getinterneTimefast

		public static long DateTimeToSeconds(DateTime dateTime)
		{
			// Counts whole seconds since DateTime.MinValue, year 1, which fits in a long.
			var seconds = (long)dateTime.Subtract(DateTime.MinValue).TotalSeconds;
			return seconds;
		}

		public static bool CheckInternetConnection()
		{
			const string url = "http://www.google.com";
			var webRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
			try
			{
				using (var response = (System.Net.HttpWebResponse)webRequest.GetResponse())
				{
					// Returns true for status codes 200 through 298; exceptions from GetResponse
					// are logged and give false.
					if (response.StatusCode < (System.Net.HttpStatusCode)299
						&& response.StatusCode >= (System.Net.HttpStatusCode)200)
					{
						return true;
					}
				}
			}
			catch (Exception ex)
			{
				Debug.Log(ex.Message);
			}

			return false;
		}

		public static bool CheckInternetConnectionCallback(Action callback)
		{
			const string url = "http://www.google.com";
			var webRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
			try
			{
				using (var response = (System.Net.HttpWebResponse)webRequest.GetResponse())
				{
					if (response.StatusCode < (System.Net.HttpStatusCode)299
						&& response.StatusCode >= (System.Net.HttpStatusCode)200)
					{
						// The callback runs only when the status check passes.
						if (callback != null)
						{
							callback();
						}

						return true;
					}
				}
			}
			catch (Exception ex)
			{
				Debug.Log(ex.Message);
			}

			return false;
		}
	} //class
}
