// Stand-in for the game: the players in the game and the upgrades that StatsManager keeps for
// each, keyed by Steam ID. The host fills them and calls Update every frame.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class StatsManager
{
    public static StatsManager instance = new StatsManager();

    public Dictionary<string, int> playerUpgradeHealth = new Dictionary<string, int>();
    public Dictionary<string, int> playerUpgradeStamina = new Dictionary<string, int>();
    public Dictionary<string, int> playerUpgradeExtraJump = new Dictionary<string, int>();
    public Dictionary<string, int> playerUpgradeLaunch = new Dictionary<string, int>();
    public Dictionary<string, int> playerUpgradeTumbleClimb = new Dictionary<string, int>();
    public Dictionary<string, int> playerUpgradeDeathHeadBattery = new Dictionary<string, int>();
    public Dictionary<string, int> playerUpgradeMapPlayerCount = new Dictionary<string, int>();
    public Dictionary<string, int> playerUpgradeSpeed = new Dictionary<string, int>();
    public Dictionary<string, int> playerUpgradeStrength = new Dictionary<string, int>();
    public Dictionary<string, int> playerUpgradeRange = new Dictionary<string, int>();
    public Dictionary<string, int> playerUpgradeCrouchRest = new Dictionary<string, int>();
    public Dictionary<string, int> playerUpgradeTumbleWings = new Dictionary<string, int>();

    // Kept out of line so that a Harmony patch on it runs when it is called.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Update() { }
}

public class PlayerAvatar
{
    public string playerName;
    public string steamID;
}

public static class SemiFunc
{
    /// <summary>The players in the game.</summary>
    public static List<PlayerAvatar> players = new List<PlayerAvatar>();

    public static List<PlayerAvatar> PlayerGetAll() => players;

    public static string PlayerGetName(PlayerAvatar player) => player.playerName;

    public static string PlayerGetSteamID(PlayerAvatar player) => player.steamID;
}
