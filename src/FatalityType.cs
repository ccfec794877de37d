// Ids of the fatality CSV (id, probability %).
public enum FatalityType
{
	None,
	Fatality1,
	Fatality2,
	Fatality3
}
