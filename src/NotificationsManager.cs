/*
 * Schedules local reminder notifications through LocalNotification. SetDaily queues one for
 * tomorrow afternoon or evening, and Start queues two more for a week and a month ahead, each at a
 * random evening hour.
 */
using UnityEngine;
using System;

public class NotificationsManager : MonoBehaviour {

	static public void SetDaily()
	{
		DateTime now = DateTime.Now;
		// Integer Range excludes 23, so the reminder lands tomorrow on the hour, between 15:00 and
		// 22:00. The delay passed on is measured from now.
		DateTime newDate = DateTime.Today.AddDays (1).AddHours (UnityEngine.Random.Range (15, 23));
		TimeSpan difference = newDate - now;

		string notificationTitle = "Hobo with a Blastgun";
		string notificationMessage = "New daily tasks are waiting for you!";

		LocalNotification.SendNotification(1, difference, notificationTitle, notificationMessage, new Color32(0xff, 0x44, 0x44, 255), true, true, true, string.Empty);
	}

	// Use this for initialization
	void Start () {
		DateTime now = DateTime.Now;
		DateTime comeBackWeek = DateTime.Today.AddDays (7).AddHours (UnityEngine.Random.Range (18, 23)); //Every 7 days in evening
		DateTime comeBackMonth = DateTime.Today.AddDays (30).AddHours (UnityEngine.Random.Range (18, 23)); //Every 30 days in evening
		TimeSpan differenceWeek = comeBackWeek - now;
		TimeSpan differenceMonth = comeBackMonth - now;

		string notificationTitle = "Hobo with a Blastgun";
		string notificationMessage = "Come back, new tasks are waiting for you!";

		LocalNotification.SendNotification(2, differenceWeek, notificationTitle, notificationMessage, new Color32(0xff, 0x44, 0x44, 255), true, true, true, string.Empty);//week
		LocalNotification.SendNotification(3, differenceMonth, notificationTitle, notificationMessage, new Color32(0xff, 0x44, 0x44, 255), true, true, true, string.Empty);//month
	}
}
