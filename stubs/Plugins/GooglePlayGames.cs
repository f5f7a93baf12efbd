// Stand-in for the Google Play Games plugin for Unity (namespace GooglePlayGames): the social platform that the
// game activates for sign-in and achievements. It is the Social stand-in's local platform: the device's player
// signs in and the achievements reported are kept; the steps of incremental achievements add up.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : Local
	{
		static PlayGamesPlatform sInstance;

		// The steps given to each incremental achievement, added up.
		public readonly Dictionary<string, int> AchievementSteps = new Dictionary<string, int>();

		// Makes the one platform instance the active one, so Social.Active is a PlayGamesPlatform.
		public static void Activate()
		{
			if (sInstance == null) sInstance = new PlayGamesPlatform();
			Social.Active = sInstance;
		}

		public void SignOut()
		{
			((LocalUser)localUser).SetAuthenticated(false);
		}

		// Adds steps to an achievement; fails (false) while the player is not signed in.
		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			bool ok = localUser.authenticated;
			if (ok) AchievementSteps[achievementID] = (AchievementSteps.TryGetValue(achievementID, out int s) ? s : 0) + steps;
			callback?.Invoke(ok);
		}
	}
}
