// Stand-in for the Play Games plug-in (GooglePlayGames) and Unity's Social front over it: a sign-in service,
// not rebuilt. Authenticate signs the local player in at once; while signed in, reports are kept (the best
// score per leaderboard, each achievement's progress and steps), and the two screens print what is kept.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms {
	public interface ILocalUser {
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform {
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
	}
}

namespace UnityEngine {
	public static class Social {
		public static ISocialPlatform Active { get; set; }
		public static ILocalUser localUser => Active.localUser;

		public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) =>
			Active.ReportProgress(achievementID, progress, callback);
	}
}

namespace GooglePlayGames.BasicApi {
	public class PlayGamesLocalUser : ILocalUser {
		public bool authenticated { get; internal set; }

		public void Authenticate(Action<bool> callback) {
			authenticated = true;
			callback(true);
		}
	}
}

namespace GooglePlayGames {
	public class PlayGamesPlatform : ISocialPlatform {
		public static PlayGamesPlatform Instance { get; } = new();
		readonly PlayGamesLocalUser user = new();
		readonly Dictionary<string, long> scores = new();
		readonly Dictionary<string, double> progress = new();
		readonly Dictionary<string, int> steps = new();

		public ILocalUser localUser => user;

		public static void Activate() => Social.Active = Instance;

		public void SignOut() => user.authenticated = false;

		public void ReportScore(long score, string board, Action<bool> callback) {
			if (user.authenticated) scores[board] = Math.Max(score, scores.GetValueOrDefault(board));
			callback(user.authenticated);
		}

		public void ReportProgress(string achievementID, double percent, Action<bool> callback) {
			if (user.authenticated) progress[achievementID] = percent;
			callback(user.authenticated);
		}

		public void IncrementAchievement(string achievementID, int stepsToIncrement, Action<bool> callback) {
			if (user.authenticated) steps[achievementID] = steps.GetValueOrDefault(achievementID) + stepsToIncrement;
			callback(user.authenticated);
		}

		/// <summary>
		/// Unlike PlayGamesPlatform, which opens the Play Games leaderboard screen, this prints one
		/// line, with best 0 for a board that has no kept score.
		/// </summary>
		public void ShowLeaderboardUI(string board) => Console.WriteLine($"Leaderboard {board}: best {scores.GetValueOrDefault(board)}");

		public void ShowAchievementsUI() {
			foreach (var p in progress) Console.WriteLine($"Achievement {p.Key}: {p.Value}%");
			foreach (var s in steps) Console.WriteLine($"Achievement {s.Key}: {s.Value} steps");
		}
	}
}
