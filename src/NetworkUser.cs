public class NetworkUser
{
	#region Properties
	public string Nickname { get; private set; }
	public int Rating { get; private set; }
	public string CountryCode { get; private set; }
	#endregion

	#region Public methods
	public static NetworkUser Create(NetworkUserDataInfo info)
	{
		if (info == null || string.IsNullOrEmpty(info._id))
		{
			return null;
		}
		return new NetworkUser { Nickname = info.nickname_HR, Rating = info.rating_HR, CountryCode = info.countryCode ?? string.Empty };
	}
	#endregion
}
