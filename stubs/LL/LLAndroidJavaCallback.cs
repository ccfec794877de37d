// Stand-in for the company's Android bridge plug-in (LLAndroidJavaCallback): the proxy handed to Java is the C# callback itself.
using System;

public static class LLAndroidJavaCallback
{
	public static object ProxyCallback(Action callback)
	{
		return callback;
	}

	public static object ProxyCallback(Action<bool> callback)
	{
		return callback;
	}
}
