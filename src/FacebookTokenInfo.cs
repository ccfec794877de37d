using System;

[Serializable]
public class FacebookTokenInfo
{
	public string tokenAccess;
	public string tokenRefresh;
	public string userId;
}
