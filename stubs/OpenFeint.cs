// Stand-in for the OpenFeint leaderboard and social service: it keeps each submitted score
// (readable by a test) and prints what it is asked to do. No service is reached.
using System;
using System.Collections.Generic;

public static class OpenFeint
{
	public static bool allowNotifications;
	/// <summary>Every score submitted, with its leaderboard.</summary>
	public static List<KeyValuePair<long, long>> submitted = new List<KeyValuePair<long, long>>();

	public static void SubmitHighScore(long score, long leaderboardId)
	{
		submitted.Add(new KeyValuePair<long, long>(score, leaderboardId));
		Console.WriteLine("OpenFeint: high score " + score + " on leaderboard " + leaderboardId);
	}

	public static void LaunchDashboard() { Console.WriteLine("OpenFeint: dashboard"); }
	public static void LaunchDashboardWithLeaderboardID(long leaderboardId) { Console.WriteLine("OpenFeint: leaderboard " + leaderboardId); }
}
