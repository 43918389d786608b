/*
 * Drives the main menu. On first run it seeds the saved upgrade levels (ammo, health, boom) at 1
 * and a starting money balance, shows them, and lets the player buy or sell upgrade levels at
 * doubling prices. Three slide-in menus are toggled so that at most one is open, with an overlay
 * shown behind whichever is open. It also signs in to Google Play Games and opens the achievements
 * and leaderboard screens.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GooglePlayGames;
using System;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

public class MainMenuScript : MonoBehaviour {

	public string leaderboard;

	public Animator dailyMenuAnimator;
	public bool dailyMenuOpen = false;

	public Animator upgradeMenuAnimator;
	public bool upgradeMenuOpen = false;

	public Animator donateMenuAnimator;
	public bool donateMenuOpen = false;

	string[] statsKeys = {"ammo", "health", "boom"};
	public Text[] stats;
	public GameObject[] statUp;
	public GameObject[] statDown;
	public Text[] statCost;

	public Text[] moneyText;

	public static MainMenuScript instance;

	public GameObject overlay;


	/// <summary>
	/// Keeps the newest instance in the static field and destroys the previous component.
	/// ZPlayerPrefs is initialized here so it is ready before Start reads it.
	/// </summary>
	void Awake(){
		if (instance != this) {
			Destroy (instance);
			instance = this;
		}
		ZPlayerPrefs.Initialize ("HoboDefense", "defendprefs");
	}

	void Start(){

		//Set shared preferences
		for (int i = 0; i < statsKeys.Length; i++) {
			if (!ZPlayerPrefs.HasKey (statsKeys [i])) {
				ZPlayerPrefs.SetInt (statsKeys[i], 1);
			}
		}
		if (!ZPlayerPrefs.HasKey ("money")) {
			ZPlayerPrefs.SetInt ("money", 888888888);
		}
		ZPlayerPrefs.Save ();


		//Update money and stats
		UpdateMoney ( ZPlayerPrefs.GetInt ("money", 0));
		UpdateStats ();

		PlayGamesPlatform.Activate (); // Activate the Play Games platform. 
		//Check authentication
		if (!Social.localUser.authenticated) {
			Login ();
		}
	}

	public void StartGame(){
		SceneManager.LoadScene ("MainScene", LoadSceneMode.Single);
	}


	public void Login(){
		Social.localUser.Authenticate((bool success) => {if (success) { Debug.Log("Login sucess"); } else { Debug.Log ("Login failed"); } });
	}

	public void ShowAchievements(){
		if (Social.localUser.authenticated) {
			((PlayGamesPlatform) Social.Active).ShowAchievementsUI();
		} else {
			Login ();
		}
	}

	public void Click()
	{
		//Click sound
		Audio.instance.Tap ();
	}

	public void CloseAllMenus(){
		// Each menu method toggles its own flag, so calling it for a menu that is open closes that
		// menu.
		if (upgradeMenuOpen)
			UpgradeMenu ();
		if (donateMenuOpen)
			DonateMenu ();
		if (dailyMenuOpen)
			DailyMenu ();
	}


	public void DonateMenu(){
		// Opening one menu first closes the others, so at most one is open; the overlay shows
		// while any menu is open.
		if (dailyMenuOpen) {
			DailyMenu ();
		}
		if (upgradeMenuOpen) {
			UpgradeMenu ();
		}
		donateMenuOpen = !donateMenuOpen;
		donateMenuAnimator.SetBool ("Open", donateMenuOpen);

		if (overlay != null) {
			overlay.SetActive (dailyMenuOpen || upgradeMenuOpen || donateMenuOpen);
		}
	}

	public void DailyMenu(){
		if (upgradeMenuOpen) {
			UpgradeMenu ();
		}
		if (donateMenuOpen) {
			DonateMenu ();
		}
		dailyMenuOpen = !dailyMenuOpen;
		dailyMenuAnimator.SetBool ("Open", dailyMenuOpen);

		if (overlay != null) {
			overlay.SetActive (dailyMenuOpen || upgradeMenuOpen || donateMenuOpen);
		}
	}

	public void UpgradeMenu(){
		if (dailyMenuOpen) {
			DailyMenu ();
		}
		if (donateMenuOpen) {
			DonateMenu ();
		}
		upgradeMenuOpen = !upgradeMenuOpen;
		upgradeMenuAnimator.SetBool ("Open", upgradeMenuOpen);

		if (overlay != null) {
			overlay.SetActive (dailyMenuOpen || upgradeMenuOpen || donateMenuOpen);
		}
	}

	public void Upgrade(string stat){
		ChangeStat (stat, 1);
	}

	public void Downgrade(string stat){
		ChangeStat (stat, -1);
	}

	void ChangeStat(string stat, int value){
		int curStatValue = ZPlayerPrefs.GetInt (stat, 1);
		int money = ZPlayerPrefs.GetInt ("money", 0);

		int statUpFinalValue;
		if (value < 0) {//downgrade
			// Going from level n to n+1 costs 10·2^(n−1), so upgrading from level 3 costs 40. A
			// downgrade refunds 10·2^(n−2), the price paid for the current level, so level 3
			// returns 20. At level 1 the int cast of 0.5 gives 0.
			statUpFinalValue = 10 * (int)Mathf.Pow (2, curStatValue - 2);
		}
		else {//Upgrade
			statUpFinalValue = - 10 * (int)Mathf.Pow (2, curStatValue - 1); //Negative value, that price
		}

		// Compares money with the cost. For a downgrade the cost is negative, so the check passes
		// whenever money is not below it. Level bounds are not checked here; UpdateStats hides the
		// buttons at levels 1 and 5.
		if (money >= -statUpFinalValue) {
			ZPlayerPrefs.SetInt (stat, curStatValue + value);
			ZPlayerPrefs.SetInt ("money", money + statUpFinalValue);
			ZPlayerPrefs.Save ();
			UpdateStats ();
			UpdateMoney (money + statUpFinalValue);
		}
	}

	public void UpdateMoney(int newVal){
		moneyText [0].text = newVal + "$";
		moneyText [1].text = newVal + "$";
	}

	void UpdateStats(){
		// stats, statUp, statDown and statCost are indexed in step with statsKeys, so the other
		// three arrays need at least as many entries as stats, and stats can have no more than
		// three.
		for (int i = 0; i < stats.Length; i++) {
			int val = ZPlayerPrefs.GetInt (statsKeys [i], 1);

			stats [i].text = val.ToString();
			if (val > 1)
				statDown [i].SetActive (true);
			if (val < 5)
				statUp [i].SetActive (true);
			if (val == 5)
				statUp [i].SetActive (false);
			if (val == 1)
				statDown [i].SetActive (false);

			if (val < 5) {
				// Shows the next upgrade price, 10·2^(val−1), matching ChangeStat. Level 5 shows
				// no price.
				statCost [i].text = 10 * (int)Mathf.Pow (2,val - 1) + "$";
			} else {
				statCost [i].text = string.Empty;
			}
		}
	}

	public void ShowLeaderBoard(){
		if (Social.localUser.authenticated) {
			((PlayGamesPlatform) Social.Active).ShowLeaderboardUI(leaderboard);
		} else {
			Login ();
		}
	}
}
