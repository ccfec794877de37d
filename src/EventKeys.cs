public static class EventKeys
{
	public const string PURCHASE = "af_purchase";
	public const string LEVEL_COMPLETE = "af_level_achieved";
	public const string CHOOSE_CHARCTER = "choose_character";
	public const string INTERSTITIAL_CLOSED = "interstitial_closed";
	public const string VIDEO_CLOSED = "video_closed";
	public const string START_CAMPAIGN = "start_campaign";
	public const string PACK2_OPEN = "pack2_open";
	public const string PACK3_OPEN = "pack3_open";
	public const string PACK5_OPEN = "pack5_open";
	public const string PACK8_OPEN = "pack8_open";
}
