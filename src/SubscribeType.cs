public enum SubscribeType
{
	None,
	InstagramP,
	InstagramSH
}
