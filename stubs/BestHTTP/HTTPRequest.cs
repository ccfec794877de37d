// Stand-in for BestHTTP (Best HTTP plug-in): HTTPRequest, HTTPMethods, OnRequestFinishedDelegate. Not the plug-in's code; written from the game's calls.
// Requests really go out through System.Net.Http; finished ones are queued and their callbacks run on the main thread, from the player loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using BestHTTP.Forms;
using Newtonsoft.Json;
using UnityEngine;

namespace BestHTTP
{
	public enum HTTPMethods { Get, Post }

	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	public class HTTPRequest
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
		internal static readonly ConcurrentQueue<Action> finished = new ConcurrentQueue<Action>();
		static HTTPDispatcher dispatcher;

		readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		readonly List<KeyValuePair<string, byte[]>> binaries = new List<KeyValuePair<string, byte[]>>();

		readonly Uri uri;
		readonly HTTPMethods method;
		readonly OnRequestFinishedDelegate callback;
		public HTTPFormUsage FormUsage { get; set; }

		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
		{
			this.uri = uri;
			method = methodType;
			this.callback = callback;
		}

		public void AddHeader(string name, string value) { headers.Add(new KeyValuePair<string, string>(name, value)); }

		public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value)); }

		public void AddBinaryData(string fieldName, byte[] content) { binaries.Add(new KeyValuePair<string, byte[]>(fieldName, content)); }

		public void Send()
		{
			if (dispatcher == null)
			{
				GameObject go = new GameObject("BestHTTP");
				go.hideFlags = HideFlags.HideAndDontSave;
				UnityEngine.Object.DontDestroyOnLoad(go);
				dispatcher = go.AddComponent<HTTPDispatcher>();
			}
			HttpRequestMessage message = new HttpRequestMessage(method == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, uri);
			if (method == HTTPMethods.Post)
			{
				message.Content = CreateContent();
			}
			foreach (var pair in headers)
			{
				if (!message.Headers.TryAddWithoutValidation(pair.Key, pair.Value) && message.Content != null)
				{
					message.Content.Headers.Remove(pair.Key);
					message.Content.Headers.TryAddWithoutValidation(pair.Key, pair.Value);
				}
			}
			Task.Run(() => Run(message));
		}

		HttpContent CreateContent()
		{
			if (FormUsage == HTTPFormUsage.RawJSon)
			{
				var json = new Dictionary<string, string>();
				foreach (var pair in fields)
				{
					json[pair.Key] = pair.Value;
				}
				return new StringContent(JsonConvert.SerializeObject(json), Encoding.UTF8, "application/json");
			}
			MultipartFormDataContent content = new MultipartFormDataContent();
			foreach (var pair in fields)
			{
				content.Add(new StringContent(pair.Value ?? string.Empty, Encoding.UTF8), pair.Key);
			}
			foreach (var pair in binaries)
			{
				content.Add(new ByteArrayContent(pair.Value ?? new byte[0]), pair.Key, pair.Key);
			}
			return content;
		}

		async Task Run(HttpRequestMessage message)
		{
			HTTPResponse response = null;
			try
			{
				using (HttpResponseMessage answer = await client.SendAsync(message).ConfigureAwait(false))
				{
					response = new HTTPResponse((int)answer.StatusCode, answer.ReasonPhrase, await answer.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
				}
			}
			catch (Exception e)
			{
				finished.Enqueue(() => Debug.LogWarning("BestHTTP: " + method + " " + uri + " failed: " + e.Message));
			}
			finally
			{
				message.Dispose();
			}
			finished.Enqueue(() =>
			{
				if (callback != null)
				{
					callback(this, response);
				}
			});
		}
	}

	class HTTPDispatcher : MonoBehaviour
	{
		void Update()
		{
			Action action;
			for (int n = HTTPRequest.finished.Count; n > 0 && HTTPRequest.finished.TryDequeue(out action); n--)
			{
				action();
			}
		}
	}
}
