/*
 * Routes progress increments by achievement name to registered Achievement objects and clears
 * session-only counters; increments are ignored while the current game session has a scenario.
 */
using Hive.GameCenter;

public static class AchievementProgress
{
	/// <summary>
	/// Увеличение достижения на определённое значение
	/// </summary>
	public static void IncreaseBy(string achievementName, int value = 1)
	{
		// Scenario play never counts toward achievements.
		if(GameSession.Current != null && GameSession.Current.Scenario != null)
			return;
		
		string id = Achievements.GetAchievementId(achievementName);
		
		Achievement ach = GameCenter.Achievements.Find(id) as Achievement;
		if(ach == null)
			return;
		
		// Session achievements add to their session counter, whose setter also updates Value.
		if(ach.OneSession)
			ach.SessionValue += value;
		else ach.Value += value;
	}
	
	/// <summary>
	/// Сбрасывает все сессионные достижения
	/// </summary>
	public static void ResetSessionAchievements()
	{
		var achievements = GameCenter.Achievements;
		for(int i = 0; i < achievements.Count; ++i)
		{
			// Entries that are not Achievement instances are skipped.
			Achievement ach = achievements[i] as Achievement;
			if(ach != null && ach.OneSession)
				ach.SessionValue = 0;
		}
	}
}
