//-----------------------------------------------------------------------------
//		案件情報
//-----------------------------------------------------------------------------
public class achievementInfo
{
	/// <summary>
	/// Stores the three values unchanged and validates none of them; the end date is kept as a
	/// long.
	/// </summary>
	public achievementInfo( int id, long endDate, int difficulty )
	{
		mAchievementId = id;
		mAchievementEndDate = endDate;
		mAchievementDifficulty = difficulty;
	}
	
	public int mAchievementId;
	public long mAchievementEndDate;
	public int mAchievementDifficulty;
}
