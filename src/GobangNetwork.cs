/*
 * Drives the network match scene. It opens a connection through the Nanolink client in one of
 * three ways chosen by the static group, or replays a saved archive when the static mode is 0. It
 * also routes UI button and emoji events to windows and outgoing packets. Update polls latency to
 * colour the signal icon, FixedUpdate pumps the GobangClient, and OnDestroy closes the sub-session
 * and disconnects. The static fields survive scene reloads, which is how "load" switches the
 * reloaded scene into playback and "retry" keeps the same level or group.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class GobangNetwork : MonoBehaviour {
    /// <summary>
    /// Passed to NanoClient.init in Start, where 0 makes the scene a playback. Because it is
    /// static, a value set before a scene reload is what the next Start sees.
    /// </summary>
    public static int mode = 2;      //0: 回放
    /// <summary>
    /// Matching level used for connect and for the sub-session label. OnDestroy rebuilds the same
    /// label, so it must not change while the scene is open.
    /// </summary>
    public static uint level = 1;
    /// <summary>
    /// Empty means matchmaking by level, and "lan" means local network. Any other string is passed
    /// to connect as a group key.
    /// </summary>
    public static string group = string.Empty;

    private GameObject ui;
    private GobangClient myClient;
    public Text latencyText;
    private string lastColor = string.Empty;
    private float lastLatencyTime;
    private IEnumerator hideMessage;
    /// <summary>
    /// Calls left before the repeating shiftConnectMode switches matchmaking to its second attempt.
    /// </summary>
    int shiftConnectModeLimit;

    void Start() {
        // Time.timeScale is global and persists across scene loads, so a previous playback's speed
        // is cleared before it may be set again below.
        Time.timeScale = 1.0f;

        ui = GameObject.Find("UI");
        myClient = new GobangClient();
        Nanolink.NanoClient.init("YOUR_APP_ID", mode);

        if (mode == 0) {
            load();
            // Playback speed comes from the client as an integer, and timeScale = speed * 4 / 100.
            // So 25 gives 1.0 and 50 gives 2.0, and the result is written back to the client and
            // to Unity's clock.
            float playbackSpeed = Nanolink.NanoClient.getInt("time-scale", -1);
            float timeScale = playbackSpeed * 4.0f / 100.0f;
            Nanolink.NanoClient.config("time-scale", string.Empty + timeScale);
            Time.timeScale = timeScale;
            Obberel.AppLogger.onSubStart("PVP-Playback");
            // Returning here leaves a playback without any connect call.
            return;
        }

        Nanolink.NanoClient.config("debug-level", "7");
        Nanolink.NanoClient.config("time-machine", "true");

        //匹配
        if (group == string.Empty) {
            // Matchmaking starts with 0 as the second argument; shiftConnectMode retries with 1 if
            // the client is still unconnected.
            Nanolink.NanoClient.connect(level, 0, 30 * 1000);
            Obberel.AppLogger.onSubStart("PVP-Level-" + level);
            //20s 后开始切换匹配模式
            shiftConnectModeLimit = 20;
            if (IsInvoking("shiftConnectMode")) {
                CancelInvoke("shiftConnectMode");
            }
            // The first call comes at once and then repeats each second. The counter therefore
            // reaches 0 on the twentieth call, about 19 seconds after Start.
            InvokeRepeating("shiftConnectMode", 0, 1.0f);
        } else if (group == "lan") {
            //局域网连接
            Nanolink.NanoClient.connect(string.Empty, 30 * 1000);
            Obberel.AppLogger.onSubStart("PVP-Lan");
        } else {
            Nanolink.NanoClient.connect(group, 30 * 1000);
            Obberel.AppLogger.onSubStart("PVP-Cipher");
        }
    }

    void Update() {
        //1s 更新一次延迟数值
        if (Time.realtimeSinceStartup - lastLatencyTime < 1.0f) {
            return;
        }
        // The raw value is divided by 1000, halved and floored: a raw 240000 gives 240, then 120,
        // shown as "120 ms". A raw -1 gives -0.0005, floors to -1 and is clamped to 0.
        float latency = Nanolink.NanoClient.getInt("latency", -1) / 1000.0f;
        latency = Mathf.Floor(latency / 2.0f);
        if (latency < 0) {
            latency = 0;
        }
        latencyText.text = latency + " ms";

        // Buckets: above 0 and below 120 is G, 120 to below 300 is Y, and 300 or more is R.
        // Exactly 0 leaves the colour empty.
        string color = string.Empty;
        if (latency > 0.0f && latency < 120.0f) {
            color = "G";
        }
        if (latency >= 120.0f && latency < 300.0f) {
            color = "Y";
        }
        if (latency >= 300.0f) {
            color = "R";
        }
        // Icon colours are repainted only when the bucket changes, and only then is
        // lastLatencyTime moved forward.
        if (color == lastColor) {
            return;
        }

        updateSignalColor(latency);
        lastColor = color;
        lastLatencyTime = Time.realtimeSinceStartup;
    }

    void FixedUpdate() {
        if (myClient != null) {
            // The client is pumped on the fixed step. Fixed steps follow scaled time, so a
            // playback at timeScale 2 runs them twice as often per real second.
            myClient.doUpdate();
        }
    }

    void OnGUI() {

    }

    /// <summary>
    /// These labels must match the ones passed to onSubStart in Start. The client's mode tells a
    /// playback scene, since "load" sets the static mode before this scene is destroyed.
    /// </summary>
    void OnDestroy() {
        //退出
        if (Nanolink.NanoClient.getInt("mode", -1) == 0) {
            Obberel.AppLogger.onSubEnd("PVP-Playback");
        } else if (group == string.Empty) {
            Obberel.AppLogger.onSubEnd("PVP-Level-" + level);            
        } else if (group == "lan") {
            Obberel.AppLogger.onSubEnd("PVP-Lan");            
        } else {
            Obberel.AppLogger.onSubEnd("PVP-Cipher");          
        }
        // Disconnects on every scene exit, including the reloads done by "retry" and "load".
        Nanolink.NanoClient.disconnect();   
    }

    void shiftConnectMode() {
        shiftConnectModeLimit--;
        // Only the call that brings the counter to exactly 0 acts; earlier calls just count down.
        if (shiftConnectModeLimit != 0) {
            return;
        }

        //开始广域网匹配
        if (!Nanolink.NanoClient.isConnected()) {
            // The second matchmaking attempt uses 1 as the second argument with a shorter 10 *
            // 1000 timeout, and runs only if the first has not connected yet.
            Nanolink.NanoClient.connect(level, 1, 10 * 1000);
        }

        CancelInvoke("shiftConnectMode");
    }

    /// <summary>
    /// Dispatches UI events by name. Cases that open modal windows set InputManager.skip so board
    /// clicks are ignored while the window is up, and the closing cases clear it.
    /// </summary>
    public void onButtonClick(string name) {
        if (name == string.Empty) {
            return;
        }

        switch (name) {
            case "menu":
                GameObject menuObj = ui.transform.Find("MenuWindows").gameObject;
                menuObj.SetActive(true);
                InputManager.skip = true;
                break;
            case "continue":
                GameObject menuObj2 = ui.transform.Find("MenuWindows").gameObject;
                menuObj2.SetActive(false);
                GameObject giveUpObj2 = ui.transform.Find("GiveUpWindows").gameObject;
                giveUpObj2.SetActive(false);
                InputManager.skip = false;
                break;
            case "main":
                Nanolink.NanoClient.disconnect();
                SceneManager.LoadScene("Main");
                break;
            case "retry":
                // Reloading the same scene keeps the static mode, level and group, so the match
                // restarts the same way.
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
                break;
            case "closeResultWindows":
                GameObject resultObj = ui.transform.Find("ResultWindows").gameObject;
                resultObj.SetActive(false);
                break;
            case "closeErrorWindows":
                GameObject errorObj = ui.transform.Find("ErrorWindows").gameObject;
                errorObj.SetActive(false);
                break;
            case "emojiBtn":
                if (!Nanolink.NanoClient.isConnected() || Nanolink.NanoClient.getInt("mode", -1) == 0) {
                    return;
                }

                GameObject emojiObj = ui.transform.Find("EmojiWindows").gameObject;
                bool isActive = emojiObj.activeSelf;
                emojiObj.SetActive(!isActive);
                // skip follows the window's new state: opening blocks board clicks, and closing
                // allows them again.
                InputManager.skip = !isActive;
                break;
            case "shiftView":
                GameObject emojiObj2 = ui.transform.Find("EmojiWindows").gameObject;
                GameObject phraseObj = emojiObj2.transform.Find("Phrases").gameObject;
                GameObject emoticonObj = emojiObj2.transform.Find("Emojis").gameObject;
                bool isActive2 = phraseObj.activeSelf;
                phraseObj.SetActive(!isActive2);
                emoticonObj.SetActive(isActive2);
                break;
            case "closeEmojiWindows":
                GameObject emojiObj3 = ui.transform.Find("EmojiWindows").gameObject;
                emojiObj3.SetActive(false);
                break;
            case "undo":
                // Stopping InputManager's pending coroutine keeps the move from being sent, and
                // undoPiece then removes it from the board. Once the move has been sent, the
                // button is hidden again.
                hideUndoBtn();
                GameObject chessObj = GameObject.Find("Chess");
                if (chessObj == null) {
                    return;
                }
                InputManager input = chessObj.GetComponent<InputManager>();
                input.stopCoroutine();
                input.undoPiece();
                break;
            case "giveUp":
                if (!Nanolink.NanoClient.isConnected() || Nanolink.NanoClient.getInt("mode", -1) == 0) {
                    return;
                }
                GameObject giveUpObj = ui.transform.Find("GiveUpWindows").gameObject;
                giveUpObj.SetActive(true);
                InputManager.skip = true;
                break;
            case "makeSureGiveUp":
                //通知网络对手认输
                Hashtable data = new Hashtable();
                data.Add("name", "giveUp");
                // The serializer unboxes "v" as a byte, so the value must be stored as a byte, not
                // as an int literal.
                data.Add("v", Convert.ToByte(1));
                Nanolink.NanoClient.send(GameSerialize.toBytes(data));

                // Marking the game over makes onError ignore later connection errors and stops
                // InputManager from accepting clicks.
                GameManager.isOver = true;
                GameObject giveUpObj3 = ui.transform.Find("GiveUpWindows").gameObject;
                giveUpObj3.SetActive(false);
                GameObject resultObj2 = ui.transform.Find("ResultWindows").gameObject;
                GameObject result2 = resultObj2.transform.Find("Result").gameObject;
                GameObject gameOverObj = result2.transform.Find("GameOver").gameObject;
                Text gameOverText = gameOverObj.GetComponent<Text>();
                gameOverText.text = "再接再厉";
                resultObj2.SetActive(true);
                break;
            case "load":
                // Order matters here. The archive is saved while the client is still in its live
                // mode, since save returns when the client mode is 0. Only then is the static mode
                // set to 0, so the reloaded scene's Start runs a playback.
                Nanolink.NanoClient.disconnect();
                save();
                mode = 0;
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                break;
        }
    }

    public void onError(string tip) {
        // Only the first error is shown, because setting isOver below makes every later call
        // return here. A game that is already over shows no error at all.
        if (GameManager.isOver) {
            return;
        }
        GameObject errorObj = ui.transform.Find("ErrorWindows").gameObject;
        GameObject ErrorTipObj = errorObj.transform.Find("Error/ErrorTip").gameObject;
        ErrorTipObj.GetComponent<Text>().text = tip;
        errorObj.SetActive(true);
        GameManager.isOver = true;
    }

    public void onEmojiClick(string name) {
        if (name == string.Empty) {
            return;
        }

        //发送表情
        Hashtable data = new Hashtable();
        data.Add("name", "emoji");
        // byte.Parse takes the button's name as the emoji index. A name that is not a number from
        // 0 to 255 throws before anything is sent.
        data.Add("index", byte.Parse(name));
        Nanolink.NanoClient.send(GameSerialize.toBytes(data));

        //显示消息
        updateMessageView(GameManager.nickname, name);

        //隐藏表情窗口
        GameObject emojiObj = ui.transform.Find("EmojiWindows").gameObject;
        // Closing the window also re-enables the board clicks that emojiBtn disabled.
        emojiObj.SetActive(false);
        InputManager.skip = false;
    }

    void save() {
        // The client's mode, not the static scene mode, tells a playback.
        int clientMode = Nanolink.NanoClient.getInt("mode", -1);
        if (clientMode == 0) {
            return;
        }
        
        // save and load share this one file path under persistentDataPath.
        string path = Application.persistentDataPath;
        string file = "archives_file.dat";
        Nanolink.NanoClient.save(path + "/" + file);
    }

    void load() {
        // Only a client started in playback mode loads the archive.
        int clientMode = Nanolink.NanoClient.getInt("mode", -1);
        if (clientMode != 0) {
            return;
        }

        string path = Application.persistentDataPath;
        string file = "archives_file.dat";
        Nanolink.NanoClient.load(path + "/" + file);
    }

    /// <summary>
    /// Uses the same buckets as Update. A latency of exactly 0 matches none, so both colours keep
    /// their previous values.
    /// </summary>
    void updateSignalColor(float latency) {
        GameObject latencyObj = ui.transform.Find("Buttom/Latency").gameObject;
        Text latencyText = latencyObj.GetComponent<Text>();
        GameObject signalObj = ui.transform.Find("Buttom/SignalIcon").gameObject;
        Image signalImg = signalObj.GetComponent<Image>();

        //绿色
        if (latency > 0.0f && latency < 120.0f) {
            latencyText.color = new Color32(34, 139, 34, 255);
            signalImg.color = new Color32(34, 139, 34, 255);
        }
        //黄色
        if (latency >= 120.0f && latency < 300.0f) {
            latencyText.color = new Color32(255, 140, 0, 255);
            signalImg.color = new Color32(255, 140, 0, 255);
        }
        //红色
        if (latency >= 300.0f) {
            latencyText.color = new Color32(255, 0, 0, 255);
            signalImg.color = new Color32(255, 0, 0, 255);
        }
    }

    public void showUndoBtn() {
        GameObject undoBtn = ui.transform.Find("Buttom/Undo").gameObject;
        undoBtn.SetActive(true);
    }

    public void hideUndoBtn() {
        GameObject undoBtn = ui.transform.Find("Buttom/Undo").gameObject;
        undoBtn.SetActive(false);
    }

    /// <summary>
    /// Names "0" to "15" show an emoji image and "20" to "25" a fixed phrase; any other name shows
    /// the nickname alone. Each call restarts a 2-second timer, so the latest message stays up for
    /// the full 2 seconds.
    /// </summary>
    public void updateMessageView(string nickname, string name) {
        if (name == string.Empty) {
            return;
        }
        GameObject messageObj = ui.transform.Find("MessageWindows").gameObject;
        messageObj.SetActive(true);
        GameObject messageEmojiObj = messageObj.transform.Find("Emoji").gameObject;
        messageEmojiObj.SetActive(false);
        GameObject messagePraseObj = messageObj.transform.Find("Phrase").gameObject;
        messagePraseObj.SetActive(false);
        GameObject nameObj = messageObj.transform.Find("UName").gameObject;
        nameObj.GetComponent<Text>().text = nickname + ":";

        string phrase = string.Empty;
        switch (name) {
            case "0" :
            case "1" :
            case "2" :
            case "3" :
            case "4" :
            case "5" :
            case "6" :
            case "7" :
            case "8" :
            case "9" :
            case "10" :
            case "11" :
            case "12" :
            case "13" :
            case "14" :
            case "15" :
                messageEmojiObj.SetActive(true);
                GameObject emojiObj = messageEmojiObj.transform.Find("EmojiIMG").gameObject;
                Image emojiImg = emojiObj.GetComponent<Image>();
                // Resources.Load needs Emojis/emoji_N inside a Resources folder. The new sprite
                // reuses the current sprite's texture rectangle, so each emoji texture must cover
                // that rectangle.
                Texture2D tex = (Texture2D)Resources.Load("Emojis/emoji_" + name);
                var sprite = Sprite.Create(
                    tex,
                    emojiImg.sprite.textureRect,
                    new Vector2(0.5f, 0.5f)
                );
                emojiImg.overrideSprite = sprite;
                break;
            case "20" :
                phrase = "棋艺不错嘛！";
                break;
            case "21" :
                phrase = "快点啊，我等的花儿都谢了！";
                break;
            case "22" :
                phrase = "小伙子，你要小心了！";
                break;
            case "23" :
                phrase = "能不能专心下棋？";
                break;
            case "24" :
                phrase = "下次再玩，我要先走了！";
                break;
            case "25" :
                phrase = "不要走，决战到天亮！";
                break;
            default :
                break;
        }

        if (phrase != string.Empty) {
            messagePraseObj.SetActive(true);
            Text phraseText = messagePraseObj.GetComponent<Text>();
            phraseText.text = phrase;
        }

        // Stopping the earlier timer keeps it from hiding this newer message too early.
        if (hideMessage != null) {
            StopCoroutine(hideMessage);
        }
        hideMessage = hideMessageView(2.0f);
        StartCoroutine(hideMessage);
    }

    IEnumerator hideMessageView(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        GameObject messageObj = ui.transform.Find("MessageWindows").gameObject;
        messageObj.SetActive(false);
    }

    public void showVersionUpdateInfo() {
        GameObject gameUpdateInfoObj = ui.transform.Find("Buttom/GameUpdateInfo").gameObject;
        gameUpdateInfoObj.GetComponent<Text>().text = CheckUpdate.updateInfo;
        gameUpdateInfoObj.SetActive(true);
    }

    public void showReconnectInfo(string info) {
        GameObject openingHintObj = ui.transform.Find("OpeningHint").gameObject;
        Text openingHintText = openingHintObj.GetComponentInChildren<Text>();
        openingHintText.text = info;

        openingHintObj.SetActive(true);
    }

    public void hideReconnectInfo() {
        // The hint stays visible for 0.4 seconds after this call before it is hidden.
        StartCoroutine(hideReconnectInfoWait(0.4f));
    }

    IEnumerator hideReconnectInfoWait(float time) {
        yield return new WaitForSeconds(time);
        GameObject openingHintObj = ui.transform.Find("OpeningHint").gameObject;
        openingHintObj.SetActive(false);
    }
}
