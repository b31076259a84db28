/*
 * Drives the online features beyond plain moves through scripted UI commands against a scripted
 * opponent: giving up, emoji and phrase messages, the turn clock, the latency readout, and how the
 * board depends on the peer's version. Each test calls connect to pair the host with the opponent.
 * It then reads the rendered screen from show, board cells from at and outgoing messages from
 * expect, and feeds incoming messages with send. Host.start is called before a second connect
 * inside one test, so each scenario begins its own match.
 */
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OnlineExtrasTests : GameTest {
    [Fact]
    public void givingUpLosesHereAndWinsThere() {
        // Before any match, the give-up button opens no window.
        run("UI onButtonClick lan", "Game onButtonClick giveUp");
        Assert.DoesNotContain("GiveUpWindows", Host.show());

        Host.start();
        connect("lan", "lan", true);
        // The open give-up window blocks the board, so the tap at (9,9) places nothing.
        string screen = run("Game onButtonClick giveUp", "tap 9 9", "show");
        Assert.Contains("UI/GiveUpWindows", screen);
        Assert.Equal('.', at(9, 9));
        Assert.DoesNotContain("GiveUpWindows", run("Game onButtonClick continue", "show"));
        // Confirming ends the game as a loss for the host and sends a giveUp message to the peer.
        screen = run("Game onButtonClick giveUp", "Game onButtonClick makeSureGiveUp", "show");
        Assert.Contains("GameOver: 再接再厉", screen);
        Assert.NotNull(expect("giveUp"));

        Host.start();
        // With false as the third argument the host plays white. A giveUp from the peer then ends
        // the game as a win, and the tap after that is ignored because the game is over.
        connect("lan", "lan", false);
        send("name", "giveUp", "v", (byte)1);
        Assert.Contains("GameOver: 恭喜你，赢了！", run("wait 0.2", "show"));
        run("tap 9 9");
        Assert.Equal('.', at(9, 9));
    }

    [Fact]
    public void emojisAndPhrasesShowOnBothSides() {
        connect("lan", "lan", true);
        // The emoji window opens on the phrase view and blocks taps, like the give-up window.
        string screen = run("Game onButtonClick emojiBtn", "tap 9 9", "show");
        Assert.Contains("UI/EmojiWindows/Phrases", screen);
        Assert.DoesNotContain("Emojis", screen);
        Assert.Equal('.', at(9, 9));
        screen = run("Game onButtonClick shiftView", "show");
        Assert.Contains("UI/EmojiWindows/Emojis", screen);
        Assert.DoesNotContain("Phrases", screen);
        // The emoji button toggles the window shut, and the close button shuts it as well.
        Assert.DoesNotContain("EmojiWindows", run("Game onButtonClick emojiBtn", "show"));
        Assert.DoesNotContain("EmojiWindows", run("Game onButtonClick emojiBtn", "Game onButtonClick closeEmojiWindows", "show"));

        // Choosing index 3 shows an emoji image under the local player's name and sends that
        // index. The peer's index 21 shows as a phrase under the opponent label.
        screen = run("Game onEmojiClick 3", "show");
        Assert.Contains("UI/MessageWindows/Emoji/EmojiIMG", screen);
        Assert.Contains("UI/MessageWindows/UName: Alice:", screen);
        Assert.Equal((byte)3, expect("emoji")["index"]);
        send("name", "emoji", "index", (byte)21);
        screen = run("wait 0.2", "show");
        Assert.Contains("UI/MessageWindows/Phrase: 快点啊，我等的花儿都谢了！", screen);
        Assert.Contains("UI/MessageWindows/UName: 对手:", screen);
        // The message bubble clears about two seconds after it appears.
        Assert.DoesNotContain("MessageWindows", run("wait 2.1", "show"));
    }

    [Fact]
    public void aTurnTimesOutAfterSixtySeconds() {
        connect("lan", "lan", true);
        // The turn clock counts down from 60 s. After 47 s it reads 11 to 13 s, and after 52 s it
        // reads 6 to 9 s in red.
        Assert.Matches("SelfInfo/RoundTime: 1[1-3] s\n", run("wait 47", "show"));
        Assert.Matches("SelfInfo/RoundTime: [6-9] s \\[255,0,0\\]", run("wait 5", "show"));
        // A move hands the turn over and resets the host's own clock to 60 s.
        Assert.Contains("Buttom/SelfInfo/RoundTime: 60 s\n", run("tap 9 9", "show"));
        Assert.NotNull(expect("piece"));
        send("name", "piece", "x", 0, "y", 0, "turn", "White");
        // When the host's own turn runs out, the game ends with the timeout message and a giveUp
        // goes out. Playing white against a peer that never moves shows a network error instead.
        Assert.Contains("GameOver: 回合超时", run("wait 60.5", "show"));
        Assert.NotNull(expect("giveUp"));

        Host.start();
        connect("lan", "lan", false);
        Assert.Contains("ErrorTip: 对手网络异常，超时断开", run("wait 60.5", "show"));
    }

    [Fact]
    public void latencyShowsInTheColorOfItsBand() {
        connect("lan", "lan", true);
        Image signal = GameObject.Find("SignalIcon").GetComponent<Image>();
        // The opponent answers pings only when it polls, so its pause sets the round trip.
        foreach (int pause in new[] { 450, 50, 800 }) {
            // Each pause is held for 2.5 s of wall time before the readout is checked.
            for (Stopwatch clock = Stopwatch.StartNew(); clock.ElapsedMilliseconds < 2500; ) {
                run("wait 0.3");
                Thread.Sleep(pause);
                opponent.receive();
            }
            Text latency = GameObject.Find("Latency").GetComponent<Text>();
            int ms = int.Parse(latency.text.Replace(" ms", string.Empty));
            Color expected = ms < 120 ? new Color32(34, 139, 34, 255) : ms < 300 ? new Color32(255, 140, 0, 255) : new Color32(255, 0, 0, 255);
            // Half the pause is the expected latency. A 450 ms pause gives 220 to 285 ms (orange,
            // 120 to 300), 50 gives 20 to 85 (green), and 800 gives 395 to 460 (red). Both the
            // text and the signal icon take the band colour.
            Assert.InRange(ms, pause / 2 - 5, pause / 2 + 60);
            Assert.Equal(expected, latency.color);
            Assert.Equal(expected, signal.color);
        }
    }

    [Fact]
    public void anOlderPeerGetsTheOlderBoardAndANewerOneShowsTheUpdate() {
        // With 1 as connect's fourth argument, the board is 15 wide and stones and the last-move
        // sign use fixed larger scales. With 3, an update notice shows, the board is 19 wide and
        // stones use Config.pieceScale_2.
        connect("lan", "lan", true, 1);
        run("tap 14 14");
        Assert.Equal(15, InputManager.sizeX);
        Assert.Equal('X', at(14, 14));
        Assert.Equal(3.0f, GameObject.Find("Black(Clone)").transform.localScale.x);
        Assert.Equal(1.2f, GameObject.Find("Sign").transform.localScale.x);

        Host.start();
        connect("lan", "lan", true, 3);
        Assert.Contains("UI/Buttom/GameUpdateInfo: " + CheckUpdate.updateInfo, Host.show());
        Assert.Equal(19, InputManager.sizeX);
        run("tap 14 14");
        Assert.Equal(Config.pieceScale_2, GameObject.Find("Black(Clone)").transform.localScale.x);
    }
}
