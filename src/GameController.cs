/*
 * Runs one round of play. It reads the screen edges, loads a random background, then after a
 * one-second delay starts coroutines that spawn enemies and friendlies aimed at the player and
 * that recharge the area-blast ("boom") button. Update raises the wave every 30 seconds and
 * rewrites the spawn probability table that Choose reads. Score comes in through AddScore and
 * RemoveScore, which refresh every score label and show a popup. GameOver sets the shared gameOver
 * flag, which ends the spawn and recharge loops, turns score into saved money and reports the
 * score to the Google Play Games leaderboard.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

public class GameController : MonoBehaviour {

	public int boomMult = 1;
	public int wave = 1;

	public List<GameObject> enemies; //Holds enemy prefabs
	public GameObject restartButton; //Restart Button

	public GameObject scoreButton;
	public GameObject backButton;

	//Scoring
	public static int score = 0;
	public GameObject scorePrefab; //Score Popup UI Element
	public List<Text> scoreText; //List of text to apply score to

	public Image boomButton;//Reference to boom fill-amount to create a cooldown

	public string leaderboard;

	bool gameOver = false;


	public int enemyInterval = 1;//interval for spawning enemies
	public int friendlyInterval = 20;//interval for spawning friendlies

	public float spawnFrequency = 0.02f;//How much to increase difficulty every x seconds
	public float speedAcceleration;//How many percents to increse speed of enemies every x seconds
	float timestampWave;

	public Text[] moneyText;

	//Probability for spawning enemy
	float[] probability = {30, 90, 100, 100};//better cache probability values

	public GameObject friendPrefab;//Prefab for friendly-spawning
	public GameObject boomPrefab;
	GameObject boom;

	private static GameController s_Instance = null;

	/// <summary>
	/// Holds each spawned mob that has an Enemy component. CreateBoom hits each non-null entry, and
	/// CreateMob skips spawning while the list holds 50 or more.
	/// </summary>
	public List<Enemy> spawnedEnemies;

	/// <summary>
	/// Gets or sets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static GameController instance {
		get {
			// On first access this looks up the scene object named GameController, so that object
			// must keep this exact name.
			if (s_Instance == null) {
				s_Instance = GameObject.Find ("GameController").GetComponent<GameController> ();
			}
			return s_Instance;
		}
		set {
			s_Instance = value;
		}
	}


	/// <summary>
	/// Start sets these from the bottom-left screen corner, so they are the left and bottom edges.
	/// The spawn code uses their negations as the right and top edges. third is a third of the
	/// half-width.
	/// </summary>
	float xboundary = 0.0f; //Used to know the screen width in world units
	float yboundary = 0.0f;
	float third = 0.0f;


	/// <summary>
	/// Creates popup for score above the enemy
	/// </summary>
	/// <param name="value">Value.</param>
	/// <param name="position">Position.</param>
	public void ScorePopup(string value, Vector3 position)
	{
		GameObject popup = (GameObject)Instantiate (scorePrefab);
		// Assigning parent keeps the world transform, so localScale is reset to 1 afterwards to
		// make the popup take the canvas scale. z is zeroed so the popup sits on the canvas plane.
		popup.transform.parent = GameObject.Find ("Canvas").transform;
		position.z = 0;
		popup.transform.position = position;
		popup.transform.localScale = new Vector3 (1, 1, 1);

		List<Text> texts = new List<Text>( popup.GetComponentsInChildren<Text>() );

		foreach ( Text t in texts ){
			t.text = value;
		}
	}

	/// <summary>
	/// Adds the score.
	/// </summary>
	/// <param name="value">Value.</param>
	public void AddScore(int value, Vector3 position)
	{
		// Current player health is the score multiplier, capped at 3. Value 10 at health 5 adds 30
		// and shows "3x10"; at health 1 it adds 10 and shows just "10".
		int health = PlayerController.instance.health;
		if (health > 3)
			health = 3;

		score += value * health;

		foreach (Text t in scoreText) {
			t.text = score.ToString();
		}

		string popupText = value.ToString ();
		if (health > 1)
			popupText = health.ToString () + "x" + popupText;
		ScorePopup ( popupText, position );
	}

	public void CreateBoom(){
		// Image clamps fillAmount to 0..1, so it reaches exactly 0 only after RechargeBoom has
		// drained it. That makes this test the cooldown check.
		if (boomButton.fillAmount == 0 && !gameOver) {
			boom = (GameObject)Instantiate (boomPrefab, new Vector3 (0, 0, 0), transform.rotation);
			Audio.instance.Boom ();
			// Removes the blast effect after 3 seconds. Invoke finds DestroyBoom by name, so
			// renaming the method means updating this string.
			Invoke ("DestroyBoom", 3);
			foreach (Enemy e in spawnedEnemies) {
				if (e != null) {
					e.GetHit ();
				}
			}
			// Refilling the button restarts the cooldown that RechargeBoom counts down.
			boomButton.fillAmount = 1.0f;
		}
	}

	void DestroyBoom(){
		Destroy (boom);
	}

	/// <summary>
	/// Removes the score.
	/// </summary>
	/// <param name="value">Value.</param>
	public void RemoveScore(int value, Vector3 position)
	{
		// Losses are flat, with no health multiplier, and can push score below zero.
		score -= value;

		foreach (Text t in scoreText) {
			t.text = score.ToString();
		}

		ScorePopup ( "-" + value.ToString (), position ); //negative score signature
	}


	/// <summary>
	/// Game over.
	/// </summary>
	public void GameOver()
	{
		restartButton.SetActive (true);
		backButton.SetActive (true);
		// This flag ends the CreateMob and RechargeBoom loops at their next wake-up, stops the
		// achievement reports in Update and blocks CreateBoom.
		gameOver = true;
		Audio.instance.Lose ();
		CalcMoney ();
		TaskNotification.instance.SaveTasks ();
		// Only a signed-in user gets the leaderboard button and a score report; the callback just
		// logs the outcome.
		if (Social.localUser.authenticated) {
			scoreButton.SetActive (true);
			Social.ReportScore (score, leaderboard, (bool success) => { if (success) { Debug.Log ("Update Score Success"); } else { Debug.Log ("Update Score Fail"); } });
		}
	}


	void CalcMoney(){
		int money = ZPlayerPrefs.GetInt ("money");

		moneyText [0].text = money + "$";
		moneyText [1].text = money + "$";

		// Integer division gives one unit of money per full 1000 points, so score 2500 adds 2. The
		// new total is saved before the animation starts.
		int newMoney = money + score / 1000;
		ZPlayerPrefs.SetInt ("money", newMoney);
		ZPlayerPrefs.Save ();
		StartCoroutine ( AnimateMoney (money, newMoney));
	}

	/// <summary>
	/// Counts the money labels from startVal up to endVal inclusive, one step every half second,
	/// while the score labels drop by 1000 per step. Money 5→7 with score 2500 shows 5/2500,
	/// 6/1500, 7/500. If endVal is below startVal the loop never runs and the labels keep the
	/// values CalcMoney set.
	/// </summary>
	IEnumerator AnimateMoney(int startVal, int endVal){
		int curVal = startVal;
		int curScore = score;
		while (curVal <= endVal) {
			moneyText [0].text = curVal + "$";
			moneyText [1].text = curVal + "$";

			foreach (Text t in scoreText) {
				t.text = curScore.ToString();
			}

			curVal++;
			curScore -= 1000;
			yield return new WaitForSeconds(0.5f);
		}
	}

	public void ShowLeaderBoard(){
		// A user who is not signed in only triggers a login and must tap again to see the board.
		if (Social.localUser.authenticated) {
			((PlayGamesPlatform) Social.Active).ShowLeaderboardUI(leaderboard);
		} else {
			Login ();
		}
	}

	public void Login(){
		Social.localUser.Authenticate((bool success) => {if (success) { Debug.Log("Login sucess"); } else { Debug.Log ("Login failed"); } });
	}

	//Reload the scene
	public void Restart()
	{
		Audio.instance.StopMusicTheme ();
		// When an ad is ready, its result callback reloads the scene whatever the outcome.
		// Otherwise LoadLevel is called directly, so the result is ignored in both paths.
		if ( Advertisement.IsReady() ) {
			ShowOptions options = new ShowOptions();
			options.resultCallback = LoadLevel;
			Advertisement.Show (options);
		} else {
			LoadLevel (ShowResult.NotReady);
		}
	}

	public void LoadLevel(ShowResult result){
		SceneManager.LoadScene ("MainScene", LoadSceneMode.Single);
	}

	//Back to the main menu
	public void Back(){
		SceneManager.LoadScene ("MainMenu", LoadSceneMode.Single);
	}

	string GetRandomBackground()
	{
		// Integer Range excludes its upper bound, so index runs 0 to 4 and every case is
		// reachable. Start loads the chosen name from Resources.
		int index = UnityEngine.Random.Range (0, 5);
		string result = null;
		switch(index)
		{

		case 0:
			{
				result = "insideBG01";
				break;
			}
		case 1:
			{
				result = "insideBG02";
				break;
			}
		case 2:
			{
				result = "insideBG03";
				break;
			}
		case 3:
			{
				result = "insideBG05";
				break;
			}
		case 4:
			{
				result = "insideBG07";
				break;
			}
		}
		return result;
	}

	// Use this for initialization
	public void Start () {
		timestampWave = Time.timeSinceLevelLoad;
		PlayGamesPlatform.Activate (); // Activate the Play Games platform. 
		Social.ReportProgress("YOUR_ACHIEVEMENT_ID_NEWBIE", 100.0f, (bool success) => {});//newbie
		PlayGamesPlatform.Instance.IncrementAchievement("YOUR_ACHIEVEMENT_ID_INCREMENTAL", 1, (bool success) => {});
		
		Vector3 bottomLeft = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));
		xboundary = bottomLeft.x;
		yboundary = bottomLeft.y;
		third = Mathf.Abs (xboundary / 3);

		Instantiate (Resources.Load (GetRandomBackground()), new Vector3 (0, 0, 0), transform.rotation);
		// score is static and survives scene reloads, so Restart depends on this reset.
		score = 0;

		foreach (Text t in scoreText) {
			t.text = score.ToString();
		}

		if (Audio.instance.playMusic) {
			Audio.instance.MusicTheme ();
		}

		// StartGame, and with it spawning and boom recharge, begins one second after load.
		Invoke ("StartGame", 1);
	}

	void StartGame(){
		StartCoroutine (CreateMob ("Enemy", enemyInterval));
		StartCoroutine (CreateMob ("Friendly", friendlyInterval));
		// The recharge step per 0.1 s tick grows with the saved boom level. Level 1 gives 0.007,
		// so a full button drains in about 143 ticks (about 14.3 s); level 5 gives 0.011, about
		// 9.1 s.
		float chargeRate = ZPlayerPrefs.GetInt ("boom", 1) * 0.001f + 0.006f;
		StartCoroutine (RechargeBoom (chargeRate));
	}


	public void Update(){
		// Once a time threshold has passed, its report repeats on every frame until game over.
		if (Time.timeSinceLevelLoad > 60 && !gameOver) { //first achievement
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_60_SECONDS", 100.0f, (bool success) => {});
		}

		if (Time.timeSinceLevelLoad > 120 && !gameOver) {
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_120_SECONDS", 100.0f, (bool success) => {});
		}

		if (Time.timeSinceLevelLoad > 300 && !gameOver) {
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_300_SECONDS", 100.0f, (bool success) => {});
		}


		// Every 30 seconds the wave rises and the thresholds are rebuilt as l < m < h, each with
		// up to 10 added at random. Wave 2 gives h=90, m=76, l=56, so index 0 wins about 56–66% of
		// rolls. From wave 5 on, l is -10, the first threshold is at most 0, and index 0 is no
		// longer chosen.
		if (Time.timeSinceLevelLoad > timestampWave + 30) {
			timestampWave = Time.timeSinceLevelLoad;
			wave ++;

			float h = 100 - wave*5;
			float m = h - wave * 7;
			float l = m - wave * 10;

			probability [0] = l + UnityEngine.Random.Range (0f, 10f);
			probability [1] = m + UnityEngine.Random.Range (0f, 10f);
			probability [2] = h + UnityEngine.Random.Range (0f, 10f);
		}
	}


	/// <summary>
	/// Choose the specified enemy, given probs
	/// </summary>
	/// <param name="probs">Probability array.</param>
	int Choose (float[] probs) {
		// Rolls 0–100 and returns the first index whose threshold is above the roll, so each
		// entry's share is the gap to the previous threshold. A roll at or above every threshold
		// falls back to the last index.
		float total = UnityEngine.Random.Range (0f, 100f);
		for (int i = 0; i < probs.Length; i++) {
			if (total < probs [i]) {
				return i;
			}
		}
		return probs.Length - 1;
	}


	Vector2 GenerateSpawnPoint()
	{
		float x;
		float y;
		// Integer Range gives 0..3. Cases 0 and 1 put the mob on the left or right edge, at a
		// height kept 1 unit inside the top and bottom. Cases 2 and 3 put it on the top or bottom
		// edge, within the outer third of the left or right half. The default branch only
		// satisfies definite assignment.
		switch (UnityEngine.Random.Range (0, 4)) {
		case 0:
			{
				x = xboundary;
				y = UnityEngine.Random.Range (yboundary + 1.0f, -yboundary - 1.0f);
				break;
			}
		case 1:
			{
				x = -xboundary;
				y = UnityEngine.Random.Range (yboundary + 1.0f, -yboundary - 1.0f);
				break;
			}
		case 2:
			{
				if (UnityEngine.Random.Range (0, 2) == 1) {
					x = UnityEngine.Random.Range(xboundary, xboundary + third);
					y = -yboundary;
				} else {
					x = UnityEngine.Random.Range(xboundary, xboundary + third);
					y = yboundary;
				}
				break;
			}

		case 3:
			{
				if (UnityEngine.Random.Range (0, 2) == 1) {
					x = UnityEngine.Random.Range(-xboundary - third, -xboundary);
					y = -yboundary;
				} else {
					x = UnityEngine.Random.Range(-xboundary - third, -xboundary);
					y = yboundary;
				}
				break;
			}
		default:
			{
				x = 0;
				y = 0;
				break;
			}
		}

		return new Vector2 (x, y);
	}

	/// <summary>
	/// Creates the mob.
	/// </summary>
	 IEnumerator CreateMob(string type, float seconds){
		// seconds, offset and timeStamp are locals of each coroutine, so only the Enemy loop
		// speeds up. The Friendly loop keeps its interval and adds no speed.
		float timeStamp = Time.time;
		float offset = 0;

		while (!gameOver) {

			if (spawnedEnemies.Count < 50) { //Limit number of enemies  //Spawn on squared edge
				Vector2 generatedPoint = GenerateSpawnPoint ();

				int flip = 1; //Flip if on th right boundary
				// Mobs spawned right of x = 4 get their local y scale negated, the same vertical
				// mirror PlayerController applies when turning to face left.
				if (generatedPoint.x > 4) {
					flip = -1;
				}

				Vector3 position = new Vector3 (generatedPoint.x, generatedPoint.y, 0);

				//Get vector of direction, convert to angle, apply to Quaternion.AngleAxis
				Vector3 target = GameObject.Find ("Player").transform.position;
				Vector3 direction = target - position;
				direction.z = 0;
				float angle = Mathf.Atan2 (direction.y, direction.x) * 180 / Mathf.PI;
				Quaternion rotation = Quaternion.AngleAxis (angle, Vector3.forward);


				GameObject prefab = null;
				if (type == "Enemy") {
					//Spawn enemies
					prefab = enemies [Choose (probability)];
					//increase difficulty at some rate
					if (timeStamp + 5 < Time.time) {
						if (seconds > 0.05f) {
							seconds -= spawnFrequency;
						}
						offset += speedAcceleration;
						timeStamp = Time.time;
					}
				} else if (type == "Friendly") {
					//Spawn friendly
					prefab = friendPrefab;
				}

				GameObject mob = (GameObject)Instantiate (prefab, position, rotation);
				Enemy script;
				// Only mobs with an Enemy component get the speed offset and join spawnedEnemies.
				if ((script = mob.GetComponent<Enemy> ()) != null) {
					script.speed += offset;
					spawnedEnemies.Add (script);
				}
				Vector3 locScale = mob.transform.localScale;
				locScale.y *= flip;
				mob.transform.localScale = locScale;

			}
			// The wait also runs when the 50-mob cap skips a spawn, so the loop keeps polling at
			// the current interval.
			yield return new WaitForSeconds (seconds);
		}
	}

	IEnumerator RechargeBoom(float chargeRate){
		while (!gameOver) {
			// Drains the cooldown every 0.1 s and plays the ready sound once, on the tick where it
			// reaches zero.
			if (boomButton.fillAmount > 0) {
				boomButton.fillAmount -= chargeRate; 
				if (boomButton.fillAmount <= 0) {
					Audio.instance.BoomReady ();
				}
			}
			yield return new WaitForSeconds (0.1f);
		}
	}
}
