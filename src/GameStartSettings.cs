/// <summary>
/// Static fields sharing match setup: turn time, power play, AI flags and level, goal limit, and
/// three power slots per player.
/// </summary>
public class GameStartSettings
{
    public static int turnTime;
    public static bool playForPower = false;
    public static int powerToGain = 0;
    public static bool isP1AI;
    public static bool isP2AI;
    public static int AILevel;
    public static int goalLimit;
    public static int[] p1Powers = new int[3];
    public static int[] p2Powers = new int[3];
}
