// Stand-in for the Unity engine (UnityEngine): AOT.MonoPInvokeCallbackAttribute, and the UnityEngine.UI namespace that the game names without using any of its types. Not Unity's code; written from the game's calls.
using System;

namespace AOT
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type) { }
	}
}

namespace UnityEngine.UI
{
}
