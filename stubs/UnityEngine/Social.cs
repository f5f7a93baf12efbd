// Stand-in for Unity's Social API: the platform that the game activates (Google Play Games, in stubs/Plugins)
// signs the device's player in and keeps the achievements reported. Until one is activated, a local platform
// does the same.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ShowAchievementsUI();
	}

	public partial class LocalUser : ILocalUser
	{
		public bool authenticated { get; private set; }
		public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
	}

	// A platform that keeps each achievement's reported progress.
	public partial class Local : ISocialPlatform
	{
		readonly LocalUser mUser = new LocalUser();
		public readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();
		public ILocalUser localUser { get { return mUser; } }
		public virtual void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			bool ok = mUser.authenticated;
			if (ok) Achievements[achievementID] = Math.Max(progress, Achievements.TryGetValue(achievementID, out double p) ? p : 0);
			callback?.Invoke(ok);
		}
		public void ShowAchievementsUI() { Debug.Log("Achievements: " + string.Join(", ", Achievements)); }
	}
}

namespace UnityEngine
{
	public static partial class Social
	{
		static ISocialPlatform sActive;
		public static ISocialPlatform Active { get { return sActive ?? (sActive = new Local()); } set { sActive = value; } }
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
	}
}
