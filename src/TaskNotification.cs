using System;
using UnityEngine;

/// <summary>
/// Advances the daily tasks that DailyTasks keeps (tasks 0 and 1, keys suffixed by the index) with the
/// round's kills and heals, and pays a task's reward once its goal is reached.
/// </summary>
public class TaskNotification : MonoBehaviour {
	public static TaskNotification instance;
	public GameObject notice; //Shown when a task is completed

	void Awake () {
		instance = this;
	}

	/// <summary>
	/// Type is the enemy's starting health, or 0 for a heal. Only open tasks ("no" date) advance.
	/// </summary>
	public void IncrementTask (int type) {
		for (int index = 0; index < 2; index++) {
			if (ZPlayerPrefs.GetString ("lastTaskDate" + index) != "no" || ZPlayerPrefs.GetInt ("type" + index) != type)
				continue;
			int progress = ZPlayerPrefs.GetInt ("progress" + index) + 1;
			ZPlayerPrefs.SetInt ("progress" + index, progress);
			if (progress >= ZPlayerPrefs.GetInt ("goal" + index)) {
				ZPlayerPrefs.SetInt ("money", ZPlayerPrefs.GetInt ("money") + ZPlayerPrefs.GetInt ("reward" + index));
				ZPlayerPrefs.SetString ("lastTaskDate" + index, DateTime.Now.ToString ("s"));
				notice.SetActive (true);
				Audio.instance.Win ();
				NotificationsManager.SetDaily ();
			}
		}
	}

	public void SaveTasks () {
		ZPlayerPrefs.Save ();
	}
}
