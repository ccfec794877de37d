public enum ProposalPopupType
{
	None,
	Rate,
	Sale,
	Starter,
	Double,
	Vip,
	PurchaseCoins,
	ChosenCharacter
}
