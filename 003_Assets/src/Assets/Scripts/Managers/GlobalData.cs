// Save data shared by every slot: the age gate lock and whether the promo screen was seen.
[System.Serializable]
public sealed class GlobalData
{
	public bool ageGateIsLocked = false;
	public long lockedTime = 0;
	public bool hasSeenPromoScreen = false;
}
