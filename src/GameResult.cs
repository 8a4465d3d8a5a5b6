/// <summary>
/// Static fields sharing both scores, the gold value and an unlocked power.
/// </summary>
public class GameResult
{
    public static int scoreRed;
    public static int scoreBlue;
    public static int goldValue;
    public static int unlockedPower;
}
