using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Analytics;

public class EventManager : SingletonMonoBehaviour<EventManager>
{
	#region Public functions
	public void SendTrackEvent(string key, string param)
	{
		LLAppsflyerManager.LogEvent(key, param ?? string.Empty);
		Analytics.CustomEvent(key, string.IsNullOrEmpty(param) ? null : new Dictionary<string, object> { { "value", param } });
	}

	public void SendTrackPurchase(string key, StoreItem item)
	{
		if (item != null)
		{
			string revenue = item.PriceTier.ToString(CultureInfo.InvariantCulture);
			LLAppsflyerManager.LogRichEvent(key, new Dictionary<string, string>
			{
				{ "af_revenue", revenue },
				{ "af_content_id", item.ShopItemID },
				{ "af_currency", "USD" }
			});
			Analytics.CustomEvent(key, new Dictionary<string, object> { { "item", item.ShopItemID }, { "revenue", revenue } });
		}
	}
	#endregion
}
