// Stand-in for ootii's Message Dispatcher (com.ootii.Messages): listeners by message type, messages delivered at once. Not its code.
// The game only names the namespace (ResultScreenPayedVersion.cs); this is the smallest working dispatcher.
using System.Collections.Generic;

namespace com.ootii.Messages
{
	public interface IMessage
	{
		string Type { get; }
		object Data { get; }
	}

	public class Message : IMessage
	{
		public string Type { get; set; }
		public object Data { get; set; }
	}

	public delegate void MessageHandler(IMessage message);

	public static class MessageDispatcher
	{
		static readonly Dictionary<string, MessageHandler> handlers = new Dictionary<string, MessageHandler>();

		public static void AddListener(string type, MessageHandler handler)
		{
			MessageHandler current;
			handlers.TryGetValue(type, out current);
			handlers[type] = current + handler;
		}

		public static void RemoveListener(string type, MessageHandler handler)
		{
			MessageHandler current;
			if (handlers.TryGetValue(type, out current))
			{
				handlers[type] = current - handler;
			}
		}

		public static void SendMessage(string type, object data = null)
		{
			MessageHandler current;
			if (handlers.TryGetValue(type, out current) && current != null)
			{
				current(new Message { Type = type, Data = data });
			}
		}
	}
}
