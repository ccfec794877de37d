// Stand-in for BestHTTP (Best HTTP plug-in): BestHTTP.Forms.HTTPFormUsage. Not the plug-in's code; written from the game's calls.
namespace BestHTTP.Forms
{
	public enum HTTPFormUsage { Multipart, RawJSon }
}
