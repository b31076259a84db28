/*
 * Drives the menu through Host commands that stand for a player's clicks and typing, then checks
 * the screen Host.show prints, the active scene's build index and the values left in GobangNetwork
 * and GameManager. Each test starts on a new data folder, so a Host.start inside a test acts as a
 * restart that keeps what was saved.
 */
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : GameTest {
    [Fact]
    public void nicknameIsAskedOnceAndKept() {
        string screen = Host.show();
        Assert.Contains("UI/Main\n", screen);
        Assert.Contains("UI/PoweredBy\n", screen);
        screen = run("UI onButtonClick login", "show");
        Assert.Contains("UI/Main/ErrorTip: 昵称不能为空", screen);
        Assert.DoesNotContain("UI/Mode", screen);

        screen = run("type UI/Main/InputField/Text Alice", "UI onButtonClick login", "show");
        Assert.Contains("UI/Mode", screen);
        Assert.DoesNotContain("UI/Main", screen);

        // Restarting on the same data folder must land on the mode screen with the saved nickname,
        // without asking for it again.
        Host.start();
        Assert.Contains("UI/Mode", Host.show());
        Assert.Equal("Alice", GameManager.nickname);
    }

    [Fact]
    public void roomCodePadTakesFourDigitsAndMatchesWithThem() {
        run("UI onButtonClick cipher", "UI onNumClick 1", "UI onNumClick 2", "UI onNumClick 3", "UI onButtonClick cipherMatch");
        // Three digits are not enough: the match is refused and the menu scene, build index 0,
        // stays.
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        string screen = run("UI onNumClick 4", "UI onNumClick 5", "show");
        Assert.Contains("Cipher4/Text: 4", screen);
        // A fifth digit is dropped once four are in, so nothing shows ": 5".
        Assert.DoesNotContain(": 5", screen);
        screen = run("UI onNumClick <", "show");
        Assert.Contains("Cipher3/Text: 3", screen);
        Assert.DoesNotContain("Cipher4/Text:", screen);
        screen = run("UI onNumClick c", "show");
        Assert.DoesNotContain("Text: 1", screen);
        Assert.DoesNotContain("UI/CipherWindows", run("UI onButtonClick closeCipherWindows", "show"));

        run("UI onButtonClick cipher", "UI onNumClick 5", "UI onNumClick 6", "UI onNumClick 7", "UI onNumClick 8", "UI onButtonClick cipherMatch");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal("5678", GobangNetwork.group);
    }

    [Fact]
    public void modeButtonsLoadTheirScenes() {
        run("UI onButtonClick level");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(string.Empty, GobangNetwork.group);
        Assert.Equal(8u, GobangNetwork.level);
        // Host.start brings the menu back, on the mode screen since the nickname is already kept,
        // so the next mode button can be pressed from a fresh start.
        Host.start();
        run("UI onButtonClick lan");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal("lan", GobangNetwork.group);
        Host.start();
        run("UI onButtonClick wine");
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
    }
}
