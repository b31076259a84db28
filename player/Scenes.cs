/*
 * Creates, for each scene, the objects and components that the scripts find by name and path,
 * through node, which reuses existing path segments and creates missing ones. register maps scene
 * names to these builders. The board builder fills the input component's fields through dynamic,
 * so one method serves both InputManager and InputManager2.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds each scene's objects and components the way the scripts look them up, and sets the
/// inspector fields. Build indexes: Main 0, PVP 1, Wine 2.
/// </summary>
public static class Scenes {
    public static void register() {
        Engine.addScene("Main", main);
        Engine.addScene("PVP", pvp);
        Engine.addScene("Wine", wine);
    }

    static void main() {
        node("UI").AddComponent<UIManager>();
        // node sets only the last segment's active flag, so children added later under UI/Main
        // leave UI/Main itself inactive.
        node("UI/Main", false);
        text("UI/Main/InputField/Text", string.Empty);
        // text always leaves its object active, so hiding has to come after it.
        text("UI/Main/ErrorTip", "昵称不能为空").gameObject.SetActive(false);
        node("UI/Mode", false);
        node("UI/CipherWindows", false);
        // Creates Cipher1 through Cipher4.
        for (int i = 1; i <= 4; i++) {
            text("UI/CipherWindows/CipherPanel/CipherList/Cipher" + i + "/Text", string.Empty);
        }
        text("UI/PoweredBy", string.Empty);
    }

    static void pvp() {
        node("UI").AddComponent<TimeCountdown>();
        text("UI/Buttom/SelfInfo/RoundTime", "60 s");
        Text latency = text("UI/Buttom/Latency", string.Empty);
        node("UI/Buttom/SignalIcon").AddComponent<Image>();
        node("UI/Buttom/Undo", false);
        text("UI/Buttom/GameUpdateInfo", string.Empty).gameObject.SetActive(false);
        text("UI/Header/AdversaryInfo/RoundTime", "60 s");
        node("UI/MenuWindows", false);
        node("UI/GiveUpWindows", false);
        windows();
        node("UI/EmojiWindows", false);
        // Phrases is active, but it sits under the inactive EmojiWindows.
        node("UI/EmojiWindows/Phrases");
        node("UI/EmojiWindows/Emojis", false);
        node("UI/MessageWindows", false);
        node("UI/MessageWindows/Emoji/EmojiIMG").AddComponent<Image>().sprite = Sprite.Create(null, new Rect(0, 0, 64, 64), Vector2.zero);
        text("UI/MessageWindows/Phrase", string.Empty);
        text("UI/MessageWindows/UName", string.Empty);
        node("UI/OpeningHint", false);
        text("UI/OpeningHint/Text", string.Empty);

        GameObject game = node("Game");
        // The same Text that was built as UI/Buttom/Latency goes into GobangNetwork's field.
        game.AddComponent<GobangNetwork>().latencyText = latency;
        game.AddComponent<GameManager>();
        // The online board has 19 lines.
        chess<InputManager>(19);
    }

    static void wine() {
        node("UI").AddComponent<UIManager2>();
        node("UI/MenuWindows", false);
        windows();
        node("UI/UserInfo/Undo", false);

        GameObject game = node("Game");
        game.AddComponent<GameManager2>();
        game.AddComponent<AIManager>();
        // The computer match has 15 lines, matching GameManager2's 15x15 array.
        chess<InputManager2>(15);
    }

    /// <summary>
    /// Result and error windows shared by both game scenes.
    /// </summary>
    static void windows() {
        node("UI/ResultWindows", false);
        text("UI/ResultWindows/Result/GameOver", string.Empty);
        node("UI/ErrorWindows", false);
        text("UI/ErrorWindows/Error/ErrorTip", string.Empty);
    }

    /// <summary>The board: corners C0 and C1 one unit a cell apart, Pieces, and the piece prefabs.</summary>
    static void chess<T>(int size) where T : MonoBehaviour, new() {
        // Chess stays inactive while the input component and its fields are set, and it is
        // activated only after all four fields are filled.
        GameObject chess = node("Chess", false);
        // C1 sits at (size, size). With C0 at the origin, Host.board then derives a 1-unit cell.
        node("Chess/C1").transform.position = new Vector3(size, size, 0);
        // dynamic binds c0, c1, pieces and piece on whichever type T is. A missing field fails
        // only at run time, with a RuntimeBinderException.
        dynamic input = chess.AddComponent<T>();
        input.c0 = node("Chess/C0").transform;
        input.c1 = node("Chess/C1").transform;
        input.pieces = node("Chess/Pieces").transform;
        // Prefab order is Black, White, then Sign.
        input.piece = new GameObject[] { prefab("Black"), prefab("White"), prefab("Sign") };
        chess.SetActive(true);
    }

    static GameObject prefab(string name) {
        GameObject go = new GameObject(name);
        // Removed from Engine.roots so that show does not list it and node does not find it as a
        // root.
        Engine.roots.Remove(go);
        return go;
    }

    /// <summary>The object at path, made with its parents where missing.</summary>
    static GameObject node(string path, bool active = true) {
        string[] parts = path.Split('/');
        // A root created here is found by name in Engine.roots on later calls, so "UI/Main" and
        // "UI/Mode" share one UI.
        GameObject current = Engine.roots.Find(root => root.name == parts[0]) ?? new GameObject(parts[0]);
        for (int i = 1; i < parts.Length; i++) {
            // Existing children are reused. For example, "UI/Buttom/Latency" and "UI/Buttom/Undo"
            // share Buttom.
            Transform child = current.transform.Find(parts[i]);
            if (child == null) {
                GameObject created = new GameObject(parts[i]);
                created.transform.SetParent(current.transform);
                child = created.transform;
            }
            current = child.gameObject;
        }
        // Calling node again on an existing path sets that object's active flag again.
        current.SetActive(active);
        return current;
    }

    static Text text(string path, string value) {
        // Each call adds a new Text component, even on an object that already has one.
        Text text = node(path).AddComponent<Text>();
        text.text = value;
        return text;
    }
}
