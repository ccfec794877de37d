public enum ResultPlace
{
	Gold,
	Silver,
	Brounze,
	Violet
}
