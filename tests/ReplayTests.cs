/*
 * Records a short online match and checks that the load button replays it on the board at roughly
 * the recorded pace. It also checks that loading before any stone is played stays on an empty
 * board with no window.
 */
using Nanolink;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ReplayTests : GameTest {
    [Fact]
    public void loadReplaysTheMatchAtItsPace() {
        connect("lan", "lan", true);
        float start = Time.realtimeSinceStartup;
        for (int x = 0; x < 5; x++) {
            run("tap " + x + " 9");
            Assert.NotNull(expect("piece"));
            if (x < 4) {
                send("name", "piece", "x", x, "y", 0, "turn", "White");
            }
        }
        Assert.NotNull(expect("lose"));
        // The match length sets the replay checkpoints: about half of the nine stones should be
        // down at the midpoint, and all of them a second after the end.
        float length = Time.realtimeSinceStartup - start;

        for (int replay = 0; replay < 2; replay++) {
            // The first pass uses load and the second uses retry. Both must start from an empty
            // board and end in the same win, with later taps ignored.
            run(replay == 0 ? "Game onButtonClick load" : "Game onButtonClick retry");
            Assert.Equal(0, count('X'));
            run("wait " + (length / 2));
            Assert.InRange(count('X') + count('O'), 3, 6);
            Assert.Equal('X', at(0, 9));
            string screen = run("wait " + (length / 2 + 1), "show");
            Assert.Equal(5, count('X'));
            Assert.Equal(4, count('O'));
            Assert.Contains("GameOver: 恭喜你，赢了！", screen);
            run("tap 7 7");
            Assert.Equal('.', at(7, 7));
        }

        // After leaving the replay, choosing LAN again leaves the stored mode at 2.
        run("Game onButtonClick main", "UI onButtonClick lan");
        Assert.Equal(2, NanoClient.getInt("mode", -1));
    }

    [Fact]
    public void loadBeforeAnyStoneOpensAnEmptyBoard() {
        connect("lan", "lan", true);
        string screen = run("Game onButtonClick load", "wait 2", "show");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(0, NanoClient.getInt("mode", -1));
        Assert.Equal(0, count('X'));
        Assert.DoesNotContain("Windows", screen);
    }
}
