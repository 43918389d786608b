// The start: the host's part of the Unity stand-in. It lays out the two scenes that the scripts expect, with
// the objects, names, tags and field values that they read (in Unity these are scene, prefab and clip
// assets), then runs frames while it reads typed commands, one a line, until the end of input.
using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

Host.Start();
// Console.ReadLine gives null at the end of input, which ends the loop; every line read before
// that, blank ones included, goes to Command.
for (string line; (line = Console.ReadLine()) != null;) Host.Command(line);

public static class Host {
	/// <summary>
	/// Layer 8 goes to the player and layer 9 to the bullet template below, and Start turns off
	/// collisions between the two layers, so bullets never hit the player.
	/// </summary>
	const int playerLayer = 8, bulletLayer = 9;

	public static void Start() {
		// Start can run again in the same process, as the tests do to begin over from the menu;
		// each scene is registered as the method that builds it, under the name it is loaded by.
		Engine.Reset();
		Engine.scenes["MainMenu"] = MainMenu;
		Engine.scenes["MainScene"] = MainScene;
		Physics2D.IgnoreLayerCollision(playerLayer, bulletLayer);
		Engine.Load("MainMenu");
		// One frame runs before the first command is read, so the menu has already been through a
		// frame when input starts.
		Engine.Frame();
	}

	/// <summary>
	/// wait S: run S seconds of game time; tap X Y: touch the screen at a pixel; click OBJECT METHOD [ARG]:
	/// press a button that calls METHOD on the scene object OBJECT; show: print what the screen shows.
	/// </summary>
	public static void Command(string line) {
		// Splitting drops empty words, so repeated spaces are harmless and a blank line gives an
		// empty array, whose null first word does nothing.
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (w.FirstOrDefault()) {
		case null:
			break;
		// A command with the wrong count of words fails its guard and falls to the usage line,
		// except show, which takes no guard and ignores extra words.
		case "wait" when w.Length == 2:
			// The wait becomes a count of fixed steps, rounded to the nearest (ties go to even); a
			// wait under half a step, or a negative one, runs no frame at all.
			for (int frames = (int)Math.Round(Number(w[1]) / Engine.step); frames > 0; frames--) Engine.Frame();
			break;
		case "tap" when w.Length == 3:
			// The touch exists for exactly one frame in the Began phase and is cleared after it,
			// so a tap never repeats on the next frame.
			Engine.touches.Add(new Touch { position = new Vector2(Number(w[1]), Number(w[2])), phase = TouchPhase.Began });
			Engine.Frame();
			Engine.touches.Clear();
			break;
		case "click" when w.Length >= 3:
			// Object names can't hold a space, since words are split on spaces. Only the fourth
			// word is passed on, as a string: click MainMenu Upgrade ammo calls Upgrade with
			// "ammo", and later words are dropped.
			GameObject target = GameObject.Find(w[1]);
			if (target == null) Console.WriteLine("no " + w[1]);
			else if (w.Length > 3) target.SendMessage(w[2], w[3]);
			else target.SendMessage(w[2]);
			// The frame runs even when no object was found.
			Engine.Frame();
			break;
		case "show":
			Show();
			break;
		default:
			Console.WriteLine("commands: wait S | tap X Y | click OBJECT METHOD [ARG] | show");
			break;
		}
	}

	/// <summary>
	/// Invariant culture makes 0.5 parse the same on every machine; text that is not a number
	/// throws FormatException, which nothing here catches.
	/// </summary>
	static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	static void Show() {
		Console.WriteLine($"time {Time.timeSinceLevelLoad:0.00}");
		// Objects that are inactive, or under an inactive parent, are left out of the listing.
		foreach (GameObject g in Engine.scene.Where(g => g.activeInHierarchy)) {
			string text = g.GetComponent<Text>() is Text t ? $" \"{t.text}\"" : "";
			string fill = g.GetComponent<Image>() is Image i ? $" fill {i.fillAmount:0.00}" : "";
			// Objects without an Animator, or whose state is null, get no bracketed part.
			string clip = g.GetComponent<Animator>()?.state is string s ? $" [{s}]" : "";
			Console.WriteLine($"{g.name} {g.transform.position}{text}{fill}{clip}");
		}
		foreach (string sound in AudioSource.played) Console.WriteLine("sound " + sound);
		// Clearing the list means each show reports only the sounds played since the list was last
		// cleared.
		AudioSource.played.Clear();
	}

	static GameObject Obj(string name, Transform parent = null, bool active = true) {
		var g = new GameObject(name);
		g.transform.parent = parent;
		g.SetActive(active);
		return g;
	}

	static Text Label(string name, Transform parent) => Obj(name, parent).AddComponent<Text>();

	/// <summary>
	/// Each event tuple is a trigger name, a method, a time in seconds and an optional argument,
	/// standing in for a clip's animation events.
	/// </summary>
	static Animator Clips(GameObject g, params (string trigger, string method, float time, object arg)[] events) {
		Animator animator = g.AddComponent<Animator>();
		animator.events.AddRange(events);
		return animator;
	}

	/// <summary>
	/// Objects are made in the order of the names, all with the same active flag, so index i of the
	/// array is the i-th name.
	/// </summary>
	static GameObject[] Row(Transform parent, bool active, params string[] names) => names.Select(n => Obj(n, parent, active)).ToArray();

	// The camera, the sound object and the canvas, in both scenes.
	static Transform Common() {
		GameObject camera = Obj("Main Camera");
		camera.tag = "MainCamera";
		// Unity's orthographic size is half the view's height in world units, so height / 200
		// makes one world unit span 100 pixels.
		camera.AddComponent<Camera>().orthographicSize = Engine.height / 200f;
		Audio audio = Obj("Audio").AddComponent<Audio>();
		audio.playMusic = audio.playSounds = true;
		audio.volumeTheme = 0.5f;
		audio.volumeSounds = 1;
		audio.volumeLaser = 0.7f;
		audio.explosions = new[] { new AudioClip("explosion1", 1), new AudioClip("explosion2", 1), new AudioClip("explosion3", 1) };
		audio.musicTheme = new[] { new AudioClip("theme1", 60), new AudioClip("theme2", 90) };
		audio.laser = new[] { new AudioClip("laser1", 0.3f), new AudioClip("laser2", 0.3f) };
		audio.win = new AudioClip("win", 2);
		audio.lose = new AudioClip("lose", 2);
		audio.heal = new AudioClip("heal", 1);
		audio.damage = new AudioClip("damage", 1);
		audio.bonusBoom = new AudioClip("boom", 2);
		audio.boomReady = new AudioClip("boomReady", 1);
		audio.tap = new AudioClip("tap", 0.1f);
		// The canvas is made last and returned, so each scene can hang its labels and buttons
		// under it.
		return Obj("Canvas").transform;
	}

	static void MainMenu() {
		Transform canvas = Common();
		MainMenuScript menu = Obj("MainMenu").AddComponent<MainMenuScript>();
		menu.leaderboard = "leaderboard_score";
		menu.dailyMenuAnimator = Clips(Obj("DailyPanel", canvas));
		menu.upgradeMenuAnimator = Clips(Obj("UpgradePanel", canvas));
		menu.donateMenuAnimator = Clips(Obj("DonatePanel", canvas));
		string[] stats = { "Ammo", "Health", "Boom" };
		// The stat arrays all follow the order Ammo, Health, Boom, so the same index names one
		// stat in each.
		menu.stats = stats.Select(s => Label(s + "Level", canvas)).ToArray();
		menu.statUp = Row(canvas, true, stats.Select(s => s + "Up").ToArray());
		menu.statDown = Row(canvas, true, stats.Select(s => s + "Down").ToArray());
		menu.statCost = stats.Select(s => Label(s + "Cost", canvas)).ToArray();
		menu.moneyText = new[] { Label("Money", canvas), Label("UpgradeMoney", canvas) };
		// Overlay starts hidden; the tests expect it to be shown while a panel is open.
		menu.overlay = Obj("Overlay", canvas, false);

		DailyTasks daily = Obj("DailyTasks").AddComponent<DailyTasks>();
		int[] tasks = { 0, 1 };
		daily.task = Row(canvas, true, "Task0", "Task1");
		// Ten type markers, five for each task: index i becomes Task{i/5}Type{i%5}, so i = 7 gives
		// Task1Type2.
		daily.taskTypes = Row(canvas, false, Enumerable.Range(0, 10).Select(i => $"Task{i / 5}Type{i % 5}").ToArray());
		// Logos come as enemy then friend for task 0, then the same pair for task 1.
		daily.taskTypesLogo = Row(canvas, false, "Task0EnemyLogo", "Task0FriendLogo", "Task1EnemyLogo", "Task1FriendLogo");
		daily.taskReward = tasks.Select(i => Label($"Task{i}Reward", canvas)).ToArray();
		daily.taskGoal = tasks.Select(i => Label($"Task{i}Goal", canvas)).ToArray();
		daily.time = tasks.Select(i => Label($"Task{i}Time", canvas)).ToArray();
		Obj("Notifications").AddComponent<NotificationsManager>();
	}

	static void MainScene() {
		Transform canvas = Common();
		// Engine.Prefab makes the templates that the scripts copy; the copies carry "(Clone)"
		// after the name, which the tests look for.
		GameObject bullet = Engine.Prefab("Bullet");
		bullet.tag = "Bullet";
		bullet.layer = bulletLayer;
		bullet.AddComponent<Bullet>().speed = 1.5f; // times the distance to the tap
		Collider2D bulletBox = bullet.AddComponent<Collider2D>();
		bulletBox.size = new Vector2(0.2f, 0.2f);
		bulletBox.isTrigger = true;

		GameObject player = Obj("Player");
		player.tag = "Player";
		player.layer = playerLayer;
		player.AddComponent<Collider2D>();
		// The player's Attack trigger calls ShootSound at time 0.1, and its Destroy trigger calls
		// GameOver at time 1.
		Clips(player, ("Attack", "ShootSound", 0.1f, null), ("Destroy", "GameOver", 1, null));
		PlayerController controller = player.AddComponent<PlayerController>();
		controller.prefab = bullet;
		controller.hearts = Row(canvas, false, Enumerable.Range(1, 6).Select(i => "Heart" + i).ToArray());
		foreach (GameObject heart in controller.hearts) Clips(heart);
		controller.ammoBar = Obj("AmmoBar", canvas).AddComponent<Image>();

		GameObject popup = Engine.Prefab("ScorePopup");
		popup.AddComponent<Text>();
		GameController game = Obj("GameController").AddComponent<GameController>();
		game.enemies = new List<GameObject>();
		// Enemy templates are added in order of health 1 to 4, so enemies[h - 1] has health h and
		// a score of 10 × h; for example, Enemy3 has health 3 and score 30.
		for (int health = 1; health <= 4; health++) {
			GameObject enemy = Engine.Prefab("Enemy" + health);
			enemy.tag = "Enemy";
			enemy.AddComponent<Collider2D>();
			// Each enemy's Attack event calls ApplyDamage with 1 as its argument.
			Clips(enemy, ("Destroy", "Explode", 0, null), ("Destroy", "Die", 0.5f, null), ("Attack", "ApplyDamage", 0.3f, 1));
			Enemy script = enemy.AddComponent<Enemy>();
			script.health = health;
			script.speed = 0.5f;
			script.score = 10 * health;
			script.scorePrefab = popup;
			game.enemies.Add(enemy);
		}
		GameObject friend = Engine.Prefab("Friend");
		friend.tag = "Friend";
		friend.AddComponent<Collider2D>();
		// Both of the friend's triggers lead to Die at time 0.5.
		Clips(friend, ("Destroy", "Die", 0.5f, null), ("Attack", "Die", 0.5f, null));
		Friend friendScript = friend.AddComponent<Friend>();
		friendScript.timeToTravel = 5;
		friendScript.score = 50;
		game.friendPrefab = friend;
		game.boomPrefab = Engine.Prefab("Boom");
		game.scorePrefab = popup;
		game.leaderboard = "leaderboard_score";
		game.speedAcceleration = 0.05f;
		game.spawnedEnemies = new List<Enemy>();
		game.scoreText = new List<Text> { Label("Score", canvas), Label("GameOverScore", canvas) };
		game.moneyText = new[] { Label("GameOverMoney", canvas), Label("Money", canvas) };
		game.boomButton = Obj("BoomButton", canvas).AddComponent<Image>();
		// The three end-of-round buttons start hidden; the tests expect them to be shown once the
		// round is over.
		game.restartButton = Obj("RestartButton", canvas, false);
		game.backButton = Obj("BackButton", canvas, false);
		game.scoreButton = Obj("ScoreButton", canvas, false);
		// The notice starts hidden; TaskNotification.IncrementTask turns it on when a task's goal
		// is reached.
		Obj("TaskNotification").AddComponent<TaskNotification>().notice = Obj("TaskDone", canvas, false);
	}
}
