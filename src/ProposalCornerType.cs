public enum ProposalCornerType
{
	None,
	Gift,
	FreeChest,
	Starter,
	Sale,
	TimerChest,
	PremiumChest
}
