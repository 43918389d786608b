using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using GooglePlayGames;
using GooglePlayGames.Native.Cwrapper;
using GooglePlayGames.Native.PInvoke;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game keeps static instances, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job of shared/JOBS.md played through the host's layout, as a player starts it.
/// </summary>
public class GameTests {
	// A start on a device with only these saved settings.
	static void FreshStart(params (string key, object value)[] saved) {
		// Deleting the file before Initialize makes the saved values only those given here, and
		// Save writes them out so a later read finds them.
		File.Delete("ZPlayerPrefs.txt");
		ZPlayerPrefs.Initialize("", "");
		foreach (var (key, value) in saved) {
			// Ints are saved as ints; every other value must be a string, or the cast throws.
			if (value is int i) ZPlayerPrefs.SetInt(key, i);
			else ZPlayerPrefs.SetString(key, (string)value);
		}
		ZPlayerPrefs.Save();
		// A fixed random seed makes the random choices repeat from run to run; several tests
		// depend on what the first enemy turns out to be.
		UnityEngine.Random.InitState(3);
		Host.Start();
	}

	static GameController Round(params (string key, object value)[] saved) {
		FreshStart(saved);
		// The short wait runs the round's first frames after StartGame, before the round's
		// controller is read.
		Do("click MainMenu StartGame", "wait 0.02");
		return GameController.instance;
	}

	static void Do(params string[] commands) {
		foreach (string c in commands) Host.Command(c);
	}

	static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

	/// <summary>
	/// As in Unity, Find sees only active objects, so this tells whether the object is shown.
	/// </summary>
	static bool Shown(string name) => GameObject.Find(name) != null;

	/// <summary>
	/// This maps a world point to pixels at 100 pixels a unit around the centre 800, 450, matching
	/// the camera size that Host sets; world (-2, 1) gives tap 600 550.
	/// </summary>
	static string Tap(Vector3 world) => $"tap {800 + world.x * 100} {450 + world.y * 100}";

	// Taps at the enemy until it is gone.
	static void Kill(Enemy enemy) {
		// At most 12 shots, 0.6 s apart; a destroyed enemy compares equal to null, as in Unity,
		// which ends the loop early.
		for (int shot = 0; shot < 12 && enemy != null; shot++) Do(Tap(enemy.transform.position), "wait 0.6");
	}

	[Fact]
	public void FirstStartSetsLevelsAndMoney() {
		FreshStart();
		Assert.Equal(new[] { "1", "1", "1" }, new[] { Text("AmmoLevel"), Text("HealthLevel"), Text("BoomLevel") });
		Assert.Equal("888888888$", Text("Money"));
		Assert.Equal("10$", Text("AmmoCost"));
		Assert.True(Shown("AmmoUp"));
		Assert.False(Shown("AmmoDown"));
	}

	[Fact]
	public void UpgradeDoublesPriceRefundsAndIsSaved() {
		// With money 25 and boom at level 5, boom can't go up and shows no cost. Ammo goes from 1
		// to 2 for 10, leaving 15 with the next cost at 20, so a second upgrade at 20 is refused.
		// Taking boom from 5 to 4 pays back 80, giving 95.
		FreshStart(("money", 25), ("boom", 5));
		Assert.Equal("25$", Text("Money"));
		Assert.False(Shown("BoomUp"));
		Assert.Equal("", Text("BoomCost"));
		Do("click MainMenu Upgrade ammo");
		Assert.Equal(("2", "15$", "20$"), (Text("AmmoLevel"), Text("Money"), Text("AmmoCost")));
		Assert.True(Shown("AmmoDown"));
		Do("click MainMenu Upgrade ammo");
		Assert.Equal(("2", "15$"), (Text("AmmoLevel"), Text("Money")));
		Do("click MainMenu Downgrade boom");
		Assert.Equal(("4", "95$", "80$"), (Text("BoomLevel"), Text("Money"), Text("BoomCost")));
		// Starting again rebuilds the menu from the saved values, which shows that the changes
		// were saved.
		Host.Start();
		Assert.Equal(("2", "4", "95$"), (Text("AmmoLevel"), Text("BoomLevel"), Text("Money")));
	}

	[Fact]
	public void OnePanelOpensAtATimeWithOverlay() {
		FreshStart();
		MainMenuScript menu = MainMenuScript.instance;
		Do("click MainMenu DailyMenu");
		Assert.True(menu.dailyMenuOpen && Shown("Overlay"));
		Do("click MainMenu UpgradeMenu");
		Assert.Equal((false, true, false), (menu.dailyMenuOpen, menu.upgradeMenuOpen, menu.donateMenuOpen));
		Assert.Equal("Open=False", menu.dailyMenuAnimator.state);
		Do("click MainMenu CloseAllMenus", "click MainMenu Click");
		Assert.False(menu.upgradeMenuOpen || Shown("Overlay"));
		Assert.Contains("tap", AudioSource.played);
	}

	[Fact]
	public void SignsInAtStartAndShowsScreens() {
		// Signing out first makes the sign-in at start the thing under test.
		PlayGamesPlatform.Instance.SignOut();
		FreshStart();
		Assert.True(Social.localUser.authenticated);
		var screen = new StringWriter();
		// Console output is captured so that the printed screens can be checked.
		Console.SetOut(screen);
		Do("click MainMenu StartGame", "wait 0.02");
		GameController.score = 99999;
		Do("wait 30", "click GameController ShowLeaderBoard", "click GameController Back", "click MainMenu ShowAchievements");
		Assert.Contains("Leaderboard leaderboard_score: best 99999", screen.ToString());
		Assert.Contains("Achievement YOUR_ACHIEVEMENT_ID_NEWBIE: 100%", screen.ToString());
		// When signed out, the menu's ShowLeaderBoard is expected to sign in again and to print no
		// second leaderboard line.
		PlayGamesPlatform.Instance.SignOut();
		Do("click MainMenu ShowLeaderBoard");
		Assert.True(Social.localUser.authenticated);
		Assert.Single(screen.ToString().Split('\n'), line => line.StartsWith("Leaderboard"));
	}

	[Fact]
	public void DailyTasksAreMadeAndShown() {
		FreshStart();
		for (int i = 0; i < 2; i++) {
			int type = ZPlayerPrefs.GetInt("type" + i), goal = ZPlayerPrefs.GetInt("goal" + i);
			// Reward is (type + 1) × goal / 2 in integer arithmetic, so type 2 with goal 5 gives
			// 7$. Type 0 is the friend task, and any other type is an enemy task.
			Assert.Equal((type + 1) * goal / 2 + "$", Text($"Task{i}Reward"));
			Assert.Equal("x" + goal, Text($"Task{i}Goal"));
			Assert.True(Shown($"Task{i}Type{type}"));
			Assert.True(Shown(type == 0 ? $"Task{i}FriendLogo" : $"Task{i}EnemyLogo"));
			Assert.Equal("no", ZPlayerPrefs.GetString("lastTaskDate" + i));
		}
	}

	[Fact]
	public void KillCompletesTaskPaysAndShowsCountdown() {
		// With goal 1, a single kill of a health-2 enemy (type 2) finishes task 0 and adds its 30
		// to the 100 already saved.
		var task = new (string, object)[] { ("progress0", 0), ("goal0", 1), ("reward0", 30), ("lastTaskDate0", "no") };
		GameController game = Round(task.Append(("type0", 2)).Append(("money", 100)).ToArray());
		Do("wait 1.1");
		Enemy enemy = game.spawnedEnemies[0];
		Assert.Equal(2, enemy.health);
		Kill(enemy);
		Assert.Equal(130, ZPlayerPrefs.GetInt("money"));
		Assert.True((DateTime.Now - DateTime.Parse(ZPlayerPrefs.GetString("lastTaskDate0"))).TotalMinutes < 1);
		Assert.True(Shown("TaskDone"));
		Assert.Contains("win", AudioSource.played);
		// Notification 1 is expected to fall after tomorrow begins, and the task's countdown to
		// read just under a full day once back at the menu.
		Assert.True(LocalNotification.scheduled[1].due > DateTime.Today.AddDays(1));
		Do("wait 25", "click GameController Back", "wait 0.02");
		Assert.Matches(@"^23:59:\d\d$", Text("Task0Time"));
	}

	[Fact]
	public void ComeBackNotificationsAreScheduledForEvenings() {
		FreshStart();
		// Notifications 2 and 3 are due 7 and 30 days out, between 18:00 and 22:00, with 0.01 h of
		// slack.
		foreach (var (id, days) in new[] { (2, 7), (3, 30) }) {
			double hours = (LocalNotification.scheduled[id].due - DateTime.Today.AddDays(days)).TotalHours;
			Assert.InRange(hours, 18, 22.01);
		}
	}

	[Fact]
	public void RoundStartsWithHeartsSpawnsAndWaves() {
		// With health 2 saved, Heart3 is expected to be shown and Heart4 hidden.
		GameController game = Round(("health", 2));
		Assert.Single(Engine.scene, g => g.name.StartsWith("insideBG"));
		Assert.Equal("0", Text("Score"));
		Assert.True(Shown("Heart3") && !Shown("Heart4"));
		Do("wait 1.1");
		Assert.Contains(AudioSource.played, s => s.StartsWith("theme"));
		Vector3 at = game.spawnedEnemies.Single().transform.position;
		Assert.True(Math.Abs(at.x) > 7.9 || Math.Abs(at.y) > 4.4); // at an edge, a few frames in
		Quaternion facing = game.spawnedEnemies[0].transform.rotation;
		// The enemy faces the centre: its turn about z, 2 × atan2(z, w) of the quaternion, equals
		// the angle of (-x, -y) to 3 places.
		Assert.Equal(Math.Atan2(-at.y, -at.x), 2 * Math.Atan2(facing.z, facing.w), 3);
		Assert.True(Shown("Friend(Clone)"));
		Do("wait 30");
		Assert.Equal(2, game.wave);
	}

	[Fact]
	public void TapTurnsPlayerAndShotsSpendAmmo() {
		Round();
		// tap 0 450 is the left edge at mid-height, world (-8, 0); turning toward it flips the
		// player's y scale to -1 and gives rotation.z 1, a half turn.
		Do("wait 1", "tap 0 450");
		Transform player = GameObject.Find("Player").transform;
		Assert.Equal((-1, 1), (player.localScale.y, player.rotation.z));
		Do("tap 0 450", "tap 0 450", "tap 0 450", "tap 0 450");
		// Five shots from full; the 0.1 s recharge may add up to one step.
		Assert.InRange(GameObject.Find("AmmoBar").GetComponent<Image>().fillAmount, 0.5f / 3, 0.57f / 3);
		Do("wait 0.2");
		Vector3 bullet = GameObject.Find("Bullet(Clone)").transform.position;
		// After 0.2 s the bullet has moved left along y = 0, toward the tap.
		Assert.True(bullet.x < -1 && bullet.y == 0);
	}

	[Fact]
	public void KilledEnemyScoresTimesHealth() {
		GameController game = Round();
		Do("wait 1.1");
		Enemy enemy = game.spawnedEnemies[0];
		int value = enemy.score;
		Kill(enemy);
		// The kill is expected to score twice the enemy's value, shown on the popup as 2x followed
		// by the value.
		Assert.Equal(value * 2, GameController.score);
		Assert.Equal("2x" + value, Text("ScorePopup(Clone)"));
		Assert.DoesNotContain(enemy, game.spawnedEnemies);
		Assert.Contains(AudioSource.played, s => s.StartsWith("explosion"));
	}

	[Fact]
	public void ShotFriendHurtsAndTakesScore() {
		Round();
		Do("wait 3");
		Do(Tap(GameObject.Find("Friend(Clone)").transform.position), "wait 1");
		// Shooting the friend costs a heart (2 down to 1) and the friend's score of 50.
		Assert.Equal(1, PlayerController.instance.health);
		Assert.Equal(-50, GameController.score);
		Assert.Equal("-50", Text("ScorePopup(Clone)"));
	}

	[Fact]
	public void FriendReachingPlayerHealsAndCountsTask() {
		Round(("type0", 0), ("goal0", 5), ("progress0", 0), ("lastTaskDate0", "no"));
		Do("wait 1.1");
		// The player loses a heart first, so the friend's heal shows as health back at 2.
		GameObject.Find("Player").SendMessage("ApplyDamage", 1);
		Do("wait 5");
		Assert.Equal(2, PlayerController.instance.health);
		Assert.Contains("heal", AudioSource.played);
		// The heal counts toward task 0, whose type 0 is a heal.
		Assert.Equal(1, ZPlayerPrefs.GetInt("progress0"));
	}

	[Fact]
	public void EnemyAtPlayerTakesHeartsUntilGameOver() {
		Round();
		// Up to 300 waits of 0.1 s, stopping as soon as the first heart is lost.
		for (int frame = 0; frame < 300 && PlayerController.instance.health == 2; frame++) Do("wait 0.1");
		Assert.Equal(1, PlayerController.instance.health);
		Assert.Equal("Destroy", GameObject.Find("Heart2").GetComponent<Animator>().state);
		Assert.Contains("damage", AudioSource.played);
		Assert.False(Shown("RestartButton"));
		// The end-of-round buttons and the lose sound are expected within 15 s more.
		Do("wait 15");
		Assert.True(Shown("RestartButton") && Shown("BackButton") && Shown("ScoreButton"));
		Assert.Contains("lose", AudioSource.played);
	}

	[Fact]
	public void BoomHitsEveryEnemyAndRecharges() {
		GameController game = Round(("boom", 5), ("health", 5));
		// By 10.5 s the boom is charged: its button's fill is 0 and the ready sound has played.
		Do("wait 10.5");
		Image fill = GameObject.Find("BoomButton").GetComponent<Image>();
		Assert.Equal(0, fill.fillAmount);
		Assert.Contains("boomReady", AudioSource.played);
		var healths = game.spawnedEnemies.ToDictionary(e => e, e => e.health);
		Do("click GameController CreateBoom");
		// Every spawned enemy loses exactly one health, and the fill goes back to 1.
		Assert.All(healths, h => Assert.Equal(h.Value - 1, h.Key.health));
		Assert.Equal(1, fill.fillAmount);
		Assert.True(Shown("Boom(Clone)"));
		Do("wait 3");
		Assert.False(Shown("Boom(Clone)"));
	}

	[Fact]
	public void GameOverPaysScoreOverThousandKeptAtMenu() {
		Round(("money", 5));
		// Score 2500 with money 5 is expected to give money 7 and leave 500 on the score label,
		// each whole thousand becoming 1 money.
		GameController.score = 2500;
		Do("wait 25");
		Assert.Equal(7, ZPlayerPrefs.GetInt("money"));
		Assert.Equal(("7$", "500"), (Text("Money"), Text("Score")));
		Do("click GameController Back", "wait 0.02");
		Assert.True(Shown("MainMenu"));
		Assert.Equal("7$", Text("Money"));
	}

	[Fact]
	public void RestartShowsAdThenNewRound() {
		GameController old = Round();
		Do("wait 2", "click GameController Restart", "wait 0.02");
		// The old controller compares equal to null once the restart has destroyed it.
		Assert.True(old == null);
		Assert.NotNull(GameController.instance);
		Assert.Equal("0", Text("Score"));
	}

	[Fact]
	public void SoundsAtMostTwoLasersAndMusicChanges() {
		Round();
		AudioSource theme = Audio.instance.GetComponent<AudioSource>();
		Do("wait 0.5");
		Assert.InRange(theme.volume, 0.15f, 0.3f); // fading out before the track starts
		Do("wait 0.5", "tap 0 450", "tap 0 450", "tap 0 450", "wait 0.2");
		// Three quick taps are expected to play only two laser sounds.
		Assert.Equal(2, AudioSource.played.Count(s => s.StartsWith("laser")));
		Audio.instance.playSounds = false;
		AudioSource.played.Clear();
		Do("tap 0 450", "wait 0.5");
		Assert.DoesNotContain(AudioSource.played, s => s.StartsWith("laser"));
		Do("wait 92");
		Assert.Contains(AudioSource.played, s => s.StartsWith("theme"));
	}

	[Fact]
	public void CaptureCapabilitiesResponseReadsStatusAndData() {
		// A zero pointer gives no response object.
		Assert.Null(GetCaptureCapabilitiesResponse.FromPointer(IntPtr.Zero));
		IntPtr pointer = VideoManager.NewCaptureCapabilitiesResponse(CommonErrorStatus.ResponseStatus.VALID, new IntPtr(77));
		using (GetCaptureCapabilitiesResponse response = GetCaptureCapabilitiesResponse.FromPointer(pointer)) {
			Assert.True(response.RequestSucceeded());
			Assert.Equal(new IntPtr(77), response.GetData().SelfPtr().Handle);
		}
		// The end of the using block disposes the response, which is expected to remove its entry
		// from the native table, so reading its status afterwards throws.
		Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() =>
			VideoManager.VideoManager_GetCaptureCapabilitiesResponse_GetStatus(new HandleRef(null, pointer)));
		IntPtr failed = VideoManager.NewCaptureCapabilitiesResponse(CommonErrorStatus.ResponseStatus.ERROR_TIMEOUT, IntPtr.Zero);
		// ERROR_TIMEOUT is a negative status, and the request is expected to count as failed.
		Assert.False(GetCaptureCapabilitiesResponse.FromPointer(failed).RequestSucceeded());
	}
}
