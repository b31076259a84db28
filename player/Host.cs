/*
 * Runs the game's scripts without the editor: start registers the scenes once, loads scene 0 and
 * steps one frame, then Main reads standard input on a background thread into a blocking queue.
 * The main loop takes one queued line at a time and runs it through exec, and steps a frame
 * whenever the queue is empty, so game time keeps passing between commands. Every command is
 * followed by two frames. A frame's delta is either the wall-clock time since the last frame or a
 * fixed 0.02 s, depending on realTime.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host: does Unity's part for the game's scripts and no more. It loads Main, steps frames in
/// real time and reads commands from standard input, one a line (see README).
/// </summary>
public static class Host {
    /// <summary>Off in the tests: a frame is then 0.02 s of game time, whatever the clock says.</summary>
    public static bool realTime = true;
    /// <summary>
    /// Measures wall-clock time for the real-time frame deltas.
    /// </summary>
    static Stopwatch clock = Stopwatch.StartNew();
    /// <summary>
    /// Lets start be called again, as the tests do, without adding the scenes a second time.
    /// </summary>
    static bool registered;
    /// <summary>
    /// Clock seconds at the previous frame. It starts at 0, so the first real-time delta covers
    /// everything since the clock started.
    /// </summary>
    static double lastFrame;

    public static void Main() {
        start();
        BlockingCollection<string> commands = new BlockingCollection<string>();
        // The blocking ReadLine runs on its own thread so that frames keep running while no input
        // arrives. The thread is a background thread, so it does not keep the process alive.
        new Thread(() => {
            string line;
            while ((line = Console.ReadLine()) != null) {
                commands.Add(line);
            }
            // Marks the end of input. IsCompleted turns true only once the queue is also drained.
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        string command;
        while (!Engine.quit && !commands.IsCompleted) {
            // TryTake does not wait, so an idle loop turns into back-to-back frames.
            if (commands.TryTake(out command)) {
                Console.Write(exec(command));
            } else {
                frame();
            }
        }
    }

    public static void start() {
        if (!registered) {
            registered = true;
            Scenes.register();
        }
        Engine.quit = false;
        Engine.loadScene(0);
        frame();
    }


    /// <summary>Runs one command and a frame after it; gives what it prints.</summary>
    public static string exec(string line) {
        // A split count of 3 keeps the rest of the line, spaces included, in words[2]. For
        // example, "type UI/Main/InputField/Text hello world" gives words[2] = "hello world". A
        // blank line trims to "" and hits the empty case.
        string[] words = line.Trim().Split(new[] { ' ' }, 3);
        string output = string.Empty;
        try {
            switch (words[0]) {
                case "":
                    break;
                case "wait":
                    // The invariant culture makes "0.5" parse with a dot in any locale.
                    wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "tap":
                    tap(int.Parse(words[1]), int.Parse(words[2]));
                    break;
                case "type":
                    // The first segment names a root for GameObject.Find, and the rest is looked
                    // up under it. A path without a slash fails on path[1] and is reported by the
                    // catch below.
                    string[] path = words[1].Split(new[] { '/' }, 2);
                    GameObject.Find(path[0]).transform.Find(path[1]).GetComponent<Text>().text = words.Length > 2 ? words[2] : string.Empty;
                    break;
                case "show":
                    output = show();
                    break;
                default:
                    // Any other word is an object name followed by a method name. A missing method
                    // word throws and is reported.
                    call(words[0], words[1], words.Length > 2 ? words[2] : string.Empty);
                    break;
            }
        } catch (Exception e) {
            // Invoke wraps whatever the called method throws in a TargetInvocationException, so
            // the inner message is the useful one. On failure, nothing is returned to standard
            // output.
            Console.Error.WriteLine(line + ": " + (e.InnerException ?? e).Message);
        }
        // These frames run even for failed or empty commands, so a blank line advances the game by
        // two frames.
        frame();
        frame();
        return output;
    }

    /// <summary>Calls a public method with the string argument, as a button does.</summary>
    static void call(string objectName, string method, string argument) {
        // The first component that has a public method of that name taking exactly one string gets
        // the call. Components are tried in GetComponents order.
        foreach (MonoBehaviour component in GameObject.Find(objectName).GetComponents<MonoBehaviour>()) {
            MethodInfo info = component.GetType().GetMethod(method, new[] { typeof(string) });
            if (info != null) {
                info.Invoke(component, new object[] { argument });
                return;
            }
        }
        throw new ArgumentException("no method " + method + " on " + objectName);
    }

    public static void wait(float seconds) {
        // Adds up frame deltas until they reach the wanted seconds, overshooting by up to one
        // frame. With realTime off, waiting 0.05 runs three frames (0.02, 0.04, 0.06), and waiting
        // 0 or less runs none.
        for (float waited = 0; waited < seconds; ) {
            waited += frame();
        }
    }

    static float frame() {
        float deltaTime = 0.02f;
        // The 10 ms sleep caps the frame rate. The delta also includes time spent running commands
        // between frames.
        if (realTime) {
            Thread.Sleep(10);
            double now = clock.Elapsed.TotalSeconds;
            deltaTime = (float)(now - lastFrame);
            lastFrame = now;
        } else {
            Thread.Sleep(1);
        }
        Engine.step(deltaTime);
        return deltaTime;
    }

    /// <summary>The board's corner, one cell's size and the number of lines, from the Chess object.</summary>
    static Transform board(out float cell, out int size) {
        GameObject chess = GameObject.Find("Chess");
        InputManager online = chess.GetComponent<InputManager>();
        // Only the online scene has an InputManager, so its static sizeX is used there; the
        // computer match falls back to 15 lines.
        size = online != null ? InputManager.sizeX : 15;
        Transform c0 = chess.transform.Find("C0");
        // Cell size is the C0-to-C1 distance along x over the line count. For example, C0 at x 0
        // and C1 at x 19 with 19 lines gives 1 unit per cell.
        cell = (chess.transform.Find("C1").position.x - c0.position.x) / size;
        return c0;
    }

    static void tap(int x, int y) {
        float cell;
        int size;
        Vector3 c0 = board(out cell, out size).position;
        // Board indices become a world point offset from C0. For example, (3, 4) with a 1-unit
        // cell and C0 at the origin gives (3, 4, 0).
        Engine.click(new Vector3(c0.x + x * cell, c0.y + y * cell, 0));
    }

    /// <summary>Each active object's path with its text, then the board.</summary>
    public static string show() {
        StringBuilder output = new StringBuilder();
        foreach (GameObject root in Engine.roots) {
            list(root, string.Empty, output);
        }
        // Scenes without a board, such as Main, print only the object tree.
        if (GameObject.Find("Chess") == null) {
            return output.ToString();
        }
        float cell;
        int size;
        Transform c0 = board(out cell, out size);
        // Empty points keep the default '\0' and print as '.'.
        char[,] points = new char[size, size];
        Transform pieces = c0.parent.Find("Pieces");
        for (int i = 0; i < pieces.childCount; i++) {
            Transform stone = pieces.GetChild(i);
            // Rounds each stone's offset from C0 to the nearest cell index. For example, x 7.02
            // with a 1-unit cell gives 7.
            int x = (int)Math.Round((stone.position.x - c0.position.x) / cell);
            int y = (int)Math.Round((stone.position.y - c0.position.y) / cell);
            // The Sign marker and positions past the last line are skipped. Names starting with
            // "Black" print as X, and all other stones as O.
            if (stone.name != "Sign" && x < size && y < size) {
                points[x, y] = stone.name.StartsWith("Black") ? 'X' : 'O';
            }
        }
        output.AppendLine("board:");
        // Prints the highest y first, so the printout has y growing upward like the world.
        for (int y = size - 1; y >= 0; y--) {
            for (int x = 0; x < size; x++) {
                output.Append(points[x, y] == 0 ? '.' : points[x, y]);
            }
            output.AppendLine();
        }
        return output.ToString();
    }

    static void list(GameObject go, string parent, StringBuilder output) {
        // An inactive object hides its whole subtree, as does any object named "...(Clone)".
        if (!go.activeSelf || go.name.EndsWith("(Clone)")) {
            return;
        }
        string path = parent + go.name;
        output.Append(path);
        Text text = go.GetComponent<Text>();
        if (text != null && text.text != string.Empty) {
            output.Append(": " + text.text);
            Color c = text.color;
            // Colour is printed only when it is not black, as 0–255 channels. For example, (1,
            // 0.5, 0) prints " [255,128,0]", since 127.5 rounds to even.
            if (c.r != 0 || c.g != 0 || c.b != 0) {
                output.Append(" [" + (int)Math.Round(c.r * 255) + "," + (int)Math.Round(c.g * 255) + "," + (int)Math.Round(c.b * 255) + "]");
            }
        }
        output.AppendLine();
        for (int i = 0; i < go.transform.childCount; i++) {
            list(go.transform.GetChild(i).gameObject, path + "/", output);
        }
    }
}
