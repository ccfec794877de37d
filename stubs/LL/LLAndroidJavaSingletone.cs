// Stand-in for the company's Android bridge plug-in (LLAndroidJavaSingletone<T>): no Java side here; each call is logged and returns the type's default.
using System.Linq;
using UnityEngine;

public static class LLAndroidJavaSingletone<T>
{
	public static void CallStatic(string method, params object[] args)
	{
		Log(method, args);
	}

	public static R CallStatic<R>(string method, params object[] args)
	{
		Log(method, args);
		return default(R);
	}

	static void Log(string method, object[] args)
	{
		Debug.Log(typeof(T).Name + ": " + method + "(" + string.Join(", ", args.Select(a => a == null ? "null" : a.ToString())) + ")");
	}
}
