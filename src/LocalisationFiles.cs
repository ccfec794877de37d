namespace Core.LocaliationKeys
{
	public static class LocalisationFiles
	{
		public const string FOLDER = "Localisation";
		public const string DEFAULT_LANGUAGE = "English";
	}
}
