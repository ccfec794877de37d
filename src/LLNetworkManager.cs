using System;
using System.Collections.Generic;
using BestHTTP;
using BestHTTP.Forms;

public static class LLNetworkManager
{
	#region Constants
	private const string BINARY_FIELD_NAME = "data";
	#endregion

	#region Public methods
	public static void Initialize()
	{
		CustomDebug.Log("LLNetworkManager: server " + LLHTTPSettings.ServerURL());
	}

	public static void SendGETRequest(string url, Dictionary<string, string> headers, Action<HTTPResponse> callback)
	{
		CreateRequest(url, HTTPMethods.Get, headers, callback).Send();
	}

	public static void SendPOSTRequest(string url, Dictionary<string, string> fields, byte[] data, HTTPFormUsage formUsage, Action<HTTPResponse> callback, Dictionary<string, string> headers)
	{
		HTTPRequest request = CreateRequest(url, HTTPMethods.Post, headers, callback);
		request.FormUsage = formUsage;
		if (fields != null)
		{
			foreach (var pair in fields)
			{
				request.AddField(pair.Key, pair.Value);
			}
		}
		if (data != null)
		{
			request.AddBinaryData(BINARY_FIELD_NAME, data);
		}
		request.Send();
	}
	#endregion

	#region Private methods
	private static HTTPRequest CreateRequest(string url, HTTPMethods method, Dictionary<string, string> headers, Action<HTTPResponse> callback)
	{
		if (url.StartsWith("/"))
		{
			url = LLHTTPSettings.ServerURL() + url;
		}
		HTTPRequest request = new HTTPRequest(new Uri(url), method, (originalRequest, response) =>
		{
			if (callback != null)
			{
				callback(response);
			}
		});
		if (headers != null)
		{
			foreach (var pair in headers)
			{
				request.AddHeader(pair.Key, pair.Value);
			}
		}
		return request;
	}
	#endregion
}
