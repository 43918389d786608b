/*
 * Keeps two daily tasks in ZPlayerPrefs, under keys suffixed with slot index 0 or 1. On start,
 * each slot is regenerated if it has no data, or if its stored date is at least a day old. It is
 * then shown either as an open goal with its reward or as a countdown clock. lastTaskDate holds
 * "no" while a task is open and a date string otherwise. ShowClock counts one day forward from
 * that date, then generates and shows a new task.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class DailyTasks : MonoBehaviour {
	public GameObject[] taskTypes;
	public Text[] taskReward;
	public Text[] taskGoal;
	public GameObject[] task;
	public GameObject[] taskTypesLogo;
	public Text[] time;

	// Use this for initialization
	void Start () {
		CheckTask(0);
		CheckTask(1);
		ShowTask(0);
		ShowTask(1);
	}

	void CheckTask (int index) {
		if (ZPlayerPrefs.HasKey("progress" + index)) {
			int progress = ZPlayerPrefs.GetInt("progress" + index);
			int goal = ZPlayerPrefs.GetInt("goal" + index);
			string lastTaskDate = ZPlayerPrefs.GetString("lastTaskDate" + index);
			// A slot still marked "no" whose progress is below its goal is left untouched.
			if (progress >= goal || lastTaskDate != "no") {
				DateTime lastTask = DateTime.Parse(lastTaskDate);
				if ((DateTime.Now - lastTask).TotalDays >= 1) GenerateNewTask(index);
			}
		}
		else {
			GenerateNewTask(index);
		}		
	}

	void GenerateNewTask (int index) {
		int newType = UnityEngine.Random.Range(0, 5);
		// Higher types get fewer goal options. Type 0 draws from 10, 20, 30, 40 or 50, while type
		// 4 is always 10.
		int newGoal = (UnityEngine.Random.Range(0, 5-newType) + 1) * 10;
		// For example, type 2 with goal 30 gives (2+1)*30/2 = 45.
		int newReward = (newType + 1) * newGoal / 2;
		ZPlayerPrefs.SetInt("type" + index, newType);
		ZPlayerPrefs.SetInt("goal" + index, newGoal);
		ZPlayerPrefs.SetInt("reward" + index, newReward);
		ZPlayerPrefs.SetInt("progress" + index, 0);
		ZPlayerPrefs.SetString("lastTaskDate" + index, "no");
		ZPlayerPrefs.Save();
	}

	void ShowTask (int index) {
		int progress = ZPlayerPrefs.GetInt("progress" + index);
		int goal = ZPlayerPrefs.GetInt("goal" + index);
		string lastTaskDate = ZPlayerPrefs.GetString("lastTaskDate" + index);
		if (lastTaskDate == "no") {
			int type = ZPlayerPrefs.GetInt("type" + index);
			int reward = ZPlayerPrefs.GetInt("reward" + index);
			// taskTypes holds five objects per slot, so slot 1 with type 3 turns on index 8.
			// taskTypesLogo holds two objects per slot, and the second one is used only for type
			// 0.
			taskTypes[index*5 + type].SetActive(true);
			taskReward[index].text = reward.ToString() + "$";
			taskGoal[index].text = "x" + (goal - progress).ToString();
			if (type == 0) taskTypesLogo[index*2+1].SetActive(true);
			else taskTypesLogo[index*2].SetActive(true);
		}
		else {
			StartCoroutine(ShowClock(index));
		}
	}

	IEnumerator ShowClock(int index){
		string taskDate = ZPlayerPrefs.GetString("lastTaskDate" + index);
		DateTime taskDateTime = DateTime.Parse(taskDate); 
		DateTime nextTaskDate = taskDateTime.AddDays(1); 
		TimeSpan interval;
		do {
			interval = nextTaskDate - DateTime.Now;
			// Only hours, minutes and seconds are formatted, since the target is at most one day
			// after the stored date.
			string timeString = string.Format("{0:00}:{1:00}:{2:00}", interval.Hours, interval.Minutes, interval.Seconds);
			time[index].text = timeString;
			yield return new WaitForSeconds(1);
		} while (interval.TotalSeconds > 0);
		// This runs once the remaining interval is zero or less; the slot is then refilled and
		// redrawn in place.
		GenerateNewTask(index);
		time[index].text = string.Empty;
		ShowTask(index);
	}
}
