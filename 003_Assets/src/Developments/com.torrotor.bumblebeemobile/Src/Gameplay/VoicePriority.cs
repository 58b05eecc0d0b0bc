// Priorities for GameplayManager.PlayVoice/PlayQuote: a lower number wins over a voice that is playing.
public static class VoicePriority
{
    public const int Highest = 1;
    public const int VeryHigh = 2;
    /// <summary>
    /// No constant here holds 3; a Mediumer voice gives way to Highest and VeryHigh.
    /// </summary>
    public const int Mediumer = 4;
}
