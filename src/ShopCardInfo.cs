public class ShopCardInfo
{
	public ShopCardType type;
	public string id;
}
