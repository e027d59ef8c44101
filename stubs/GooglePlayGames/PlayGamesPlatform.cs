// Stand-in for the Play Games sign-in plug-in: the local player signs in at once; the scores and achievements
// reported are kept for the run, and the leaderboard and achievements UIs print them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames {

	public class PlayGamesPlatform : ISocialPlatform, ILocalUser {
		readonly Dictionary<string, long> scores = new Dictionary<string, long>();
		readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

		public static PlayGamesPlatform Instance { get; private set; }

		// Each run starts with a new platform, made the active one.
		public static void Activate() {
			Instance = new PlayGamesPlatform();
			Social.Active = Instance;
		}

		public ILocalUser localUser => this;

		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> callback) {
			authenticated = true;
			Console.WriteLine("[play games] signed in: local player");
			callback(true);
		}

		// A leaderboard keeps the best score.
		public void ReportScore(long score, string board, Action<bool> callback) {
			if (authenticated && (!scores.TryGetValue(board, out long best) || score > best)) {
				scores[board] = score;
			}
			Console.WriteLine("[play games] score " + score + " reported to " + board);
			callback(authenticated);
		}

		public void ReportProgress(string achievement, double progress, Action<bool> callback) {
			if (authenticated) {
				achievements[achievement] = Math.Max(progress, achievements.GetValueOrDefault(achievement));
			}
			Console.WriteLine("[play games] achievement " + achievement + " at " + progress + "%");
			callback(authenticated);
		}

		public void ShowLeaderboardUI(string board) {
			Console.WriteLine("[play games] leaderboard " + board + ": " + (scores.TryGetValue(board, out long best) ? best.ToString() : "no score yet"));
		}

		public void ShowAchievementsUI() {
			List<string> unlocked = new List<string>();
			foreach (var entry in achievements) {
				unlocked.Add(entry.Key + " " + entry.Value + "%");
			}
			Console.WriteLine("[play games] achievements: " + (unlocked.Count > 0 ? string.Join(", ", unlocked) : "none yet"));
		}
	}
}
