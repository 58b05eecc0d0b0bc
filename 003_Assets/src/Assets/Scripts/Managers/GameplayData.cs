using System.Collections.Generic;

// Save data of a slot's game progress.
[System.Serializable]
public sealed class GameplayData
{
	public int currentLevel = 1;
	public GameManager.Difficulty difficulty = GameManager.Difficulty.NORMAL;
	public bool endlessModeUnlocked = false;
	public List<int> WeaponActivated = new List<int>();
	public int highScore = 0;
}
