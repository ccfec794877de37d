public enum RagdollSexType
{
	Male,
	Female
}
