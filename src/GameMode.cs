/// <summary>
/// GobangNetwork.mode is 2 online and 0 in playback; PvP is the local two-player mode, in which a
/// turn runs without limit.
/// </summary>
public enum GameMode {
    PvP = 1
}
