// Stand-in for BestHTTP (Best HTTP plug-in): HTTPResponse. Not the plug-in's code; written from the game's calls.
using System.Text;

namespace BestHTTP
{
	public class HTTPResponse
	{
		string dataAsText;

		public int StatusCode { get; private set; }
		public string Message { get; private set; }
		public byte[] Data { get; private set; }
		public string DataAsText { get { return dataAsText ?? (dataAsText = Data == null ? null : Encoding.UTF8.GetString(Data)); } }

		internal HTTPResponse(int statusCode, string message, byte[] data)
		{
			StatusCode = statusCode;
			Message = message;
			Data = data;
		}
	}
}
