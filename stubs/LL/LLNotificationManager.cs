// Stand-in for the company's local notifications plug-in (LLNotificationManager): scheduled notifications are kept in a list and logged; cancel removes them.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LLNotificationManager
{
	public static readonly List<(string key, string id, string title, string body, DateTime fireDate)> Scheduled = new List<(string, string, string, string, DateTime)>();

	public static void ScheduleLocalNotification(string key, string id, string title, string body, DateTime fireDate)
	{
		Scheduled.Add((key, id, title, body, fireDate));
		Debug.Log("LLNotificationManager.ScheduleLocalNotification(" + key + ", " + id + ", " + title + ", " + body + ", " + fireDate.ToString("yyyy-MM-dd HH:mm") + ")");
	}

	public static void CancelAllLocalNotification(string key)
	{
		int count = Scheduled.RemoveAll(n => n.key == key);
		Debug.Log("LLNotificationManager.CancelAllLocalNotification(" + key + "): " + count + " removed");
	}
}
