/*
 * Exercises games against the computer, reached through the wine button in the constructor, which
 * xUnit runs for each test on a fresh instance. Tests tap the board and wait out the computer's
 * delay. They then read cells, the Sign marker, and the isOver and curTurn statics of
 * GameManager2. Some tests call InputManager2 or GameManager2 directly to set up positions.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class WineTests : GameTest {
    public WineTests() {
        run("UI onButtonClick wine");
    }

    [Fact]
    public void aTapPlaysBlackAndTheComputerAnswersAfterTheUndoWindow() {
        // The host plays black. The second tap falls while the computer is to move and places
        // nothing.
        string screen = run("tap 7 7", "tap 8 8", "show");
        Assert.Equal('X', at(7, 7));
        Assert.Equal('.', at(8, 8));
        Assert.Contains("UI/UserInfo/Undo", screen);
        Assert.Contains("Chess/Pieces/Sign", screen);

        // The undo button stays up for about two seconds. The computer's stone appears only after
        // that window, between 2.1 and 3.1 s.
        screen = run("wait 2.1", "show");
        Assert.DoesNotContain("Undo", screen);
        Assert.Equal(0, count('O'));
        run("wait 1");
        Assert.Equal(1, count('O'));
        // Neither a tap on the occupied point nor one at (20,3) adds a stone.
        run("tap 7 7", "tap 20 3", "wait 3");
        Assert.Equal(1, count('X'));
        Assert.Equal(1, count('O'));
    }

    [Fact]
    public void fiveBlackWinsAndFiveWhiteLoses() {
        InputManager2 chess = GameObject.Find("Chess").GetComponent<InputManager2>();
        // setPiece with updateChess lays four black stones on row 0, and curTurn is then set so
        // that the next tap is accepted.
        for (int x = 0; x < 4; x++) {
            chess.setPiece(x, 0, "Black");
            chess.updateChess(x, 0, "Black");
        }
        GameManager2.curTurn = "Black";
        // The fifth stone at (4,0) wins, and no white answer follows.
        string screen = run("tap 4 0", "wait 3", "show");
        Assert.Contains("UI/ResultWindows/Result/GameOver: 恭喜你，赢了！", screen);
        Assert.Equal(0, count('O'));
        // Taps after the game is over place nothing.
        run("tap 9 9", "wait 3");
        Assert.Equal('.', at(9, 9));

        // Scattered black stones leave the computer free to make its five.
        run("UI onButtonClick retry");
        for (int i = 0; i < 15 && !GameManager2.isOver; i++) {
            // Taps go to x = i%5*3 and y = 14 - i/5*7; for example, i=7 gives (6,7). This spreads
            // black over rows 14, 7 and 0, and the loop stops once the game is over.
            run("tap " + (i % 5 * 3) + " " + (14 - i / 5 * 7), "wait 3");
        }
        Assert.Contains("UI/ResultWindows/Result/GameOver: 再接再厉", Host.show());
    }

    [Fact]
    public void undoTakesBackTheStoneBeforeTheComputerLearnsOfIt() {
        run("tap 7 7", "wait 3");
        Vector3 white = GameObject.Find("Sign").transform.position;
        // Undo removes the stone and hides its button, and the Sign goes back to the computer's
        // last stone.
        string screen = run("tap 9 9", "UI onButtonClick undo", "show");
        Assert.Equal('.', at(9, 9));
        Assert.DoesNotContain("Undo", screen);
        Assert.Equal(white.x, GameObject.Find("Sign").transform.position.x);
        Assert.Equal(white.y, GameObject.Find("Sign").transform.position.y);
        // The computer never answers the undone stone, and replaying (9,9) gets a second answer.
        run("wait 3");
        Assert.Equal(1, count('O'));
        run("tap 9 9", "wait 3");
        Assert.Equal('X', at(9, 9));
        Assert.Equal(2, count('O'));
    }

    [Fact]
    public void menuButtons() {
        // The menu window blocks the board until continue is pressed.
        string screen = run("UI onButtonClick menu", "tap 7 7", "show");
        Assert.Contains("UI/MenuWindows", screen);
        Assert.Equal('.', at(7, 7));
        screen = run("UI onButtonClick continue", "tap 7 7", "show");
        Assert.DoesNotContain("MenuWindows", screen);
        Assert.Equal('X', at(7, 7));
        run("wait 3");
        Vector3 answer = GameObject.Find("Sign").transform.position;
        run("UI onButtonClick retry");
        Assert.Equal(0, count('X'));
        // A new game for the computer too: the same move gets the same answer.
        run("tap 7 7", "wait 3");
        Assert.Equal(answer.x, GameObject.Find("Sign").transform.position.x);
        Assert.Equal(answer.y, GameObject.Find("Sign").transform.position.y);

        GameObject ui = GameObject.Find("UI");
        // The result and error windows are forced open, and each closes through its own button.
        ui.transform.Find("ResultWindows").gameObject.SetActive(true);
        ui.transform.Find("ErrorWindows").gameObject.SetActive(true);
        screen = run("UI onButtonClick closeResultWindows", "UI onButtonClick closeErrorWindows", "show");
        Assert.DoesNotContain("Windows", screen);

        // Quit sets Engine.quit, and main loads scene 0.
        run("UI onButtonClick quit");
        Assert.True(Engine.quit);
        run("UI onButtonClick main");
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void fiveOrMoreInARowEndsTheGame() {
        int[][,] lines = {
            new int[,] { { 0, 0 }, { 1, 0 }, { 2, 0 }, { 3, 0 }, { 4, 0 } },
            new int[,] { { 3, 2 }, { 3, 3 }, { 3, 4 }, { 3, 5 }, { 3, 6 } },
            new int[,] { { 10, 10 }, { 11, 11 }, { 12, 12 }, { 13, 13 }, { 14, 14 } },
            new int[,] { { 0, 14 }, { 1, 13 }, { 2, 12 }, { 3, 11 }, { 4, 10 } },
            new int[,] { { 5, 7 }, { 6, 7 }, { 8, 7 }, { 9, 7 }, { 7, 7 } },
            new int[,] { { 5, 7 }, { 6, 7 }, { 7, 7 }, { 8, 7 }, { 10, 7 } },
        };
        // Each line starts on a fresh board after retry. The lines cover a row, a column, both
        // diagonals, and a five whose middle stone is placed last, so the check must count stones
        // on both sides of the newest one.
        for (int line = 0; line < lines.Length; line++) {
            run("UI onButtonClick retry");
            GameManager2 game = GameObject.Find("Game").GetComponent<GameManager2>();
            for (int i = 0; i < 5; i++) {
                // Four stones never end the game; only the fifth can.
                Assert.False(GameManager2.isOver);
                game.updateChess(lines[line][i, 0], lines[line][i, 1], "White");
            }
            // The last line is four with a gap, not five.
            Assert.Equal(line < 5, GameManager2.isOver);
        }
    }
}
