/// <summary>
/// Tells the player that a newer version of the game exists.
/// </summary>
public class CheckUpdate {
    public static string updateInfo = "发现新版本，请更新游戏";
}
