// Part of the plain stand-in for the Unity engine: WWW, reading file:// URLs and fetching http:// ones on a background task.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		volatile bool _isDone;
		byte[] _bytes = new byte[0];
		string _error;

		/// <summary>Starts the request at once; isDone turns true when it has ended, with error null on success.</summary>
		public WWW(string url)
		{
			Task.Run(() => Fetch(url));
		}

		public bool isDone { get { return _isDone; } }
		public ThreadPriority threadPriority { get; set; } = ThreadPriority.Normal;
		public string error { get { return _isDone ? _error : null; } }
		public byte[] bytes { get { return _isDone ? _bytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

		/// <summary>The request holds nothing that needs releasing; a running fetch simply ends on its own.</summary>
		public void Dispose()
		{
		}

		async Task Fetch(string url)
		{
			try
			{
				var uri = new Uri(url);
				if (uri.IsFile)
				{
					_bytes = await File.ReadAllBytesAsync(uri.LocalPath);
				}
				else
				{
					using (HttpResponseMessage response = await _client.GetAsync(uri))
					{
						_bytes = await response.Content.ReadAsByteArrayAsync();
						if (!response.IsSuccessStatusCode)
							_error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				_error = e.Message;
				_bytes = new byte[0];
			}
			_isDone = true;
		}
	}
}
