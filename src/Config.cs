/// <summary>
/// Game settings. gameVersion is the version sent to the peer; the _0 scales are for the 15x15
/// board (the older online board and the computer match) and the _2 scales for the 19x19 board.
/// </summary>
public class Config {
    public const int gameVersion = 2;

    public const float pieceScale_0 = 3.0f;
    public const float signScale_0 = 1.2f;

    public const float pieceScale_2 = 2.4f;
    public const float signScale_2 = 0.96f;
}
