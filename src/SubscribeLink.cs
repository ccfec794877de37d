using System;
using UnityEngine;

/// <summary>
/// Класс с информацией о ссылках для переходов
/// </summary>
[Serializable]
public class SubscribeLink
{
	/// <summary>
	/// Ключ для поиска ссылок
	/// </summary>
	public SubscribeType subscribeType;

	/// <summary>
	/// Ссылка для мобилки
	/// </summary>
	public string applicationLink;
	
	/// <summary>
	/// Ссылка для заказа покупки из интернета
	/// </summary>
	public string internetLink;
}
