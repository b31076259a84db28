using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Nanolink;
using UnityEngine;
using Xunit;

// The engine's state is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the host on a new data folder, as a first start does, and plays the opponent itself over
/// loopback.
/// </summary>
public abstract class GameTest : IDisposable {
    protected NanoClient.Link opponent = new NanoClient.Link();
    List<Hashtable> inbox = new List<Hashtable>();

    protected GameTest() {
        Host.realTime = false;
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "gobang-" + Guid.NewGuid()));
        Host.start();
    }

    public void Dispose() {
        opponent.disconnect();
    }

    protected static string run(params string[] commands) {
        string output = string.Empty;
        foreach (string command in commands) {
            output = Host.exec(command);
        }
        return output;
    }

    /// <summary>The point X, Y of the board as show prints it.</summary>
    protected static char at(int x, int y) {
        string screen = Host.show();
        string[] rows = screen.Substring(screen.IndexOf("board:\n") + 7).Split('\n');
        return rows[rows.Length - 2 - y][x];
    }

    protected static int count(char stone) {
        string screen = Host.show();
        return screen.Substring(screen.IndexOf("board:")).Split(stone).Length - 1;
    }

    protected void send(params object[] pairs) {
        Hashtable data = new Hashtable();
        for (int i = 0; i < pairs.Length; i += 2) {
            data.Add(pairs[i], pairs[i + 1]);
        }
        opponent.send(GameSerialize.toBytes(data));
    }

    /// <summary>Steps the game until the opponent has the message name, for at most seconds.</summary>
    protected Hashtable expect(string name, float seconds = 5) {
        for (float waited = 0; waited < seconds; waited += 0.02f) {
            byte[] buf;
            while ((buf = opponent.receive()) != null) {
                inbox.Add(GameSerialize.fromBytes(buf));
            }
            Hashtable found = inbox.Find(m => (string)m["name"] == name);
            if (found != null) {
                inbox.Remove(found);
                return found;
            }
            Host.wait(0.02f);
        }
        return null;
    }

    /// <summary>Logs in, presses the mode button and matches the opponent; the game plays Black if gameBlack.</summary>
    protected void connect(string button, string key, bool gameBlack, int version = Config.gameVersion) {
        run(("type UI/Main/InputField/Text Alice\nUI onButtonClick login\nUI onButtonClick " + button).Split('\n'));
        match(key, gameBlack, version);
    }

    /// <summary>Matches the opponent with the PVP scene that is matching now.</summary>
    protected void match(string key, bool gameBlack, int version = Config.gameVersion) {
        Assert.Contains("UI/OpeningHint/Text: 正在匹配对手...", Host.show());
        opponent.connect(key, 30000);
        while (true) {
            byte v = (byte)expect("offensive")["v"];
            send("name", "gameVersion", "version", version);
            if (gameBlack ? v > 0 : v < 255) {
                send("name", "offensive", "v", (byte)(gameBlack ? v - 1 : v + 1));
                break;
            }
            send("name", "offensive", "v", v);
        }
        for (int i = 0; i < 50 && GameManager.userColor == string.Empty; i++) {
            run("wait 0.1");
        }
        run("wait 0.5");
        Assert.Equal(gameBlack ? "Black" : "White", GameManager.userColor);
        Assert.DoesNotContain("OpeningHint", Host.show());
    }
}
