public enum ShopCardType
{
	None,
	Character,
	Rate,
	Offer,
	SecretCharacter
}
