// Same order as SubscribeType and InviteManager.InviteType: a character of this kind is got by subscribing or by inviting.
public enum SubscriptionType
{
	NoSubscribe,
	InstagramP,
	InstagramSH
}
