/*
 * Checks matchmaking, turn play, undo, disconnects and the wire format of online games. Tests pair
 * the host with a scripted opponent through connect, tap the board, read cells with at, and trade
 * messages with expect and send. The last test calls GameSerialize directly to check that each
 * message kind survives toBytes followed by fromBytes.
 */
using System.Collections;
using Nanolink;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class OnlineTests : GameTest {
    [Fact]
    public void roomCodeLanAndLevelEachMatchTwoPlayers() {
        // The digits typed for the room code, 1234, reappear in the match key given as the second
        // argument. LAN and level matching each pass their own key.
        connect("cipher\nUI onNumClick 1\nUI onNumClick 2\nUI onNumClick 3\nUI onNumClick 4\nUI onButtonClick cipherMatch", "group:1234", true);
        Host.start();
        connect("lan", "lan", false);
        Host.start();
        connect("level", "level:8", true);
    }

    [Fact]
    public void withNoPeerTheErrorShowsWhenTheTimeoutRunsOut() {
        // With no peer, LAN matching shows no error at 29.6 s but does by 30.2 s.
        run("UI onButtonClick lan", "wait 29.6");
        Assert.DoesNotContain("ErrorWindows", Host.show());
        Assert.Contains("ErrorTip: 匹配失败，请稍后重试", run("wait 0.6", "show"));

        // Level matching retries with connect mode 1 and a 10 s timeout at the 20th tick.
        Host.start();
        // Level matching shows no error at 28.8 s but does by 29.6 s.
        run("UI onButtonClick level", "wait 28.8");
        Assert.DoesNotContain("ErrorWindows", Host.show());
        Assert.Contains("ErrorTip: 匹配失败，请稍后重试", run("wait 0.8", "show"));
    }

    [Fact]
    public void turnsAlternateAndFiveWins() {
        connect("lan", "lan", true);
        // As black the host moves first. The second tap falls on the peer's turn and places
        // nothing, and the clock moves to the opponent's header.
        run("tap 9 9", "tap 9 10");
        Assert.Equal('X', at(9, 9));
        Hashtable piece = expect("piece");
        Assert.Equal(9, piece["x"]);
        Assert.Equal(9, piece["y"]);
        Assert.Equal("Black", piece["turn"]);
        Assert.Equal('.', at(9, 10));
        Assert.Contains("Header/AdversaryInfo/RoundTime: 5", Host.show());

        // The peer plays (0..3, 0) while the host fills row 9 from x=10 to 13. Together with (9,9)
        // this gives the host five at x=9..13, and the host sends lose.
        for (int x = 10; x <= 13; x++) {
            send("name", "piece", "x", x - 10, "y", 0, "turn", "White");
            run("wait 0.2");
            Assert.Equal('O', at(x - 10, 0));
            Assert.Contains("Buttom/SelfInfo/RoundTime: 5", Host.show());
            run("tap " + x + " 9");
            Assert.NotNull(expect("piece"));
        }
        Assert.NotNull(expect("lose"));
        Assert.Contains("GameOver: 恭喜你，赢了！", Host.show());
        // A peer move that arrives after the game is over is ignored.
        send("name", "piece", "x", 5, "y", 5, "turn", "White");
        run("wait 0.2");
        Assert.Equal('.', at(5, 5));
    }

    [Fact]
    public void fiveOfThePeerLoses() {
        // Here the host plays white. Black's fifth stone at (4,0) ends the game as a loss, and the
        // host's tap in the same step places nothing.
        connect("lan", "lan", false);
        for (int x = 0; x < 4; x++) {
            send("name", "piece", "x", x, "y", 0, "turn", "Black");
            run("wait 0.2", "tap " + x + " 5");
            Assert.NotNull(expect("piece"));
        }
        send("name", "piece", "x", 4, "y", 0, "turn", "Black");
        run("wait 0.2", "tap 4 5");
        Assert.Contains("GameOver: 再接再厉", Host.show());
        Assert.Equal('.', at(4, 5));
    }

    [Fact]
    public void undoWithinTheWindowSendsNothing() {
        connect("lan", "lan", true);
        // An undo straight after the tap removes the stone before any piece message leaves and
        // gives the turn back. The same tap afterwards sends normally.
        run("tap 9 9", "Game onButtonClick undo");
        Assert.Equal('.', at(9, 9));
        Assert.Null(expect("piece", 3));
        Assert.Equal(GameManager.userColor, GameManager.curTurn);
        run("tap 9 9");
        Assert.NotNull(expect("piece"));
    }

    [Fact]
    public void leavingShowsTheErrorOnTheOtherSide() {
        connect("lan", "lan", true);
        // The menu blocks taps until continue is pressed.
        run("Game onButtonClick menu", "tap 9 9");
        Assert.Equal('.', at(9, 9));
        run("Game onButtonClick continue", "tap 9 9");
        Assert.Equal('X', at(9, 9));

        // When the peer drops, an error shows within half a second, and the close button hides it.
        opponent.disconnect();
        Assert.Contains("ErrorTip: 对手已断开连接", run("wait 0.5", "show"));
        Assert.DoesNotContain("ErrorWindows", run("Game onButtonClick closeErrorWindows", "show"));

        // Retry matches again. Main then returns to scene 0, and the opponent sees the disconnect.
        run("Game onButtonClick retry");
        match("lan", false);
        run("Game onButtonClick main", "wait 0.5");
        opponent.receive();
        Assert.True(opponent.isDisconnect());
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void everyMessageEncodesAndDecodesBack() {
        Hashtable[] messages = {
            new Hashtable { { "name", "handshake" }, { "v", "2" } },
            new Hashtable { { "name", "piece" }, { "x", 3 }, { "y", 18 }, { "turn", "White" } },
            new Hashtable { { "name", "lose" }, { "v", (byte)1 } },
            new Hashtable { { "name", "emoji" }, { "index", (byte)21 } },
            new Hashtable { { "name", "gameVersion" }, { "version", 2 } },
            new Hashtable { { "name", "giveUp" }, { "v", (byte)1 } },
            new Hashtable { { "name", "offensive" }, { "v", (byte)200 } },
        };
        foreach (Hashtable message in messages) {
            Hashtable decoded = GameSerialize.fromBytes(GameSerialize.toBytes(message));
            // Counts and values must match exactly. As objects, a byte and an int of the same
            // value are not equal, so the round trip has to keep each boxed type.
            Assert.Equal(message.Count, decoded.Count);
            foreach (DictionaryEntry entry in message) {
                Assert.Equal(entry.Value, decoded[entry.Key]);
            }
        }
        // An unknown message name encodes to no bytes, and a one-byte input decodes to an empty
        // table.
        Assert.Empty(GameSerialize.toBytes(new Hashtable { { "name", "dance" } }));
        Assert.Empty(GameSerialize.fromBytes(new byte[] { 99 }));
    }
}
