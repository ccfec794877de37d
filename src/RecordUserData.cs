/// <summary>
/// Holds a user's name, country code and raw byte data.
/// </summary>
public class RecordUserData
{
    public string userName;
    public string countryCode;
    public byte[] data;
}
