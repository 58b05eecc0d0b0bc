namespace Achievement
{
	// Index of an achievement in AchievementManager's list.
	public enum AchivementsType
	{
		MarkerDetected = 14
	}
}
