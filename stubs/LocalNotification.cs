// Stand-in for LocalNotification, the plug-in that hands notifications to the device: it keeps one scheduled
// notification per id, a later one with the same id replacing it, and prints when it is due.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification {
	public static readonly Dictionary<int, (DateTime due, string title, string message)> scheduled = new();

	public static void SendNotification(int id, TimeSpan delay, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon) {
		scheduled[id] = (DateTime.Now + delay, title, message);
		Console.WriteLine($"Notification {id} due {scheduled[id].due:yyyy-MM-dd HH:mm}: {title}: {message}");
	}
}
