public enum ProposalResultType
{
	None,
	VideoChest,
	TutorialChest,
	PayedVersionChest
}
