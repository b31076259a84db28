using System;
using System.Collections;
using UnityEngine;
using Nanolink;

/// <summary>
/// The game's side of the connection. GobangNetwork creates it and calls doUpdate from FixedUpdate:
/// it shows the matching hint, on connecting sends handshake, gameVersion and offensive, and hands
/// on each message that arrives. In playback (mode 0) the recorded messages of both sides arrive.
/// </summary>
public class GobangClient {
    private bool matching;
    private bool connected;
    private byte offensive;
    private System.Random random = new System.Random();

    public void doUpdate() {
        GobangNetwork gobangNetwork = GameObject.Find("Game").GetComponent<GobangNetwork>();
        bool playback = NanoClient.getInt("mode", -1) == 0;

        if (!playback && !connected) {
            if (NanoClient.isDisconnect()) {
                gobangNetwork.onError("匹配失败，请稍后重试");
                return;
            }
            if (!NanoClient.isConnected()) {
                if (!matching) {
                    matching = true;
                    gobangNetwork.showReconnectInfo("正在匹配对手...");
                }
                return;
            }
            connected = true;
            gobangNetwork.hideReconnectInfo();
            onConnected();
        }

        bool self;
        byte[] buf;
        while ((buf = NanoClient.receive(out self)) != null) {
            dispatch(GameSerialize.fromBytes(buf), self, playback, gobangNetwork);
        }

        if (connected && NanoClient.isDisconnect()) {
            gobangNetwork.onError("对手已断开连接");
        }
    }

    void onConnected() {
        Hashtable handshake = new Hashtable();
        handshake.Add("name", "handshake");
        handshake.Add("v", Config.gameVersion.ToString());
        NanoClient.send(GameSerialize.toBytes(handshake));

        Hashtable version = new Hashtable();
        version.Add("name", "gameVersion");
        version.Add("version", Config.gameVersion);
        NanoClient.send(GameSerialize.toBytes(version));

        sendOffensive();
    }

    /// <summary>The higher draw plays Black; a tie draws again on both sides.</summary>
    void sendOffensive() {
        offensive = (byte)random.Next(256);
        Hashtable data = new Hashtable();
        data.Add("name", "offensive");
        data.Add("v", offensive);
        NanoClient.send(GameSerialize.toBytes(data));
    }

    void dispatch(Hashtable data, bool self, bool playback, GobangNetwork gobangNetwork) {
        InputManager inputManager = GameObject.Find("Chess").GetComponent<InputManager>();
        switch ((string)data["name"]) {
            case "offensive": {
                byte v = (byte)data["v"];
                if (self) {
                    offensive = v;
                    break;
                }
                if (v == offensive) {
                    if (!playback) {
                        sendOffensive();
                    }
                    break;
                }
                GameManager.userColor = offensive > v ? "Black" : "White";
                GameManager.curTurn = "Black";
                GameObject.Find("UI").GetComponent<TimeCountdown>().startInvokeRepeating("countdown", 0.0f, 1.0f);
                break;
            }
            case "piece": {
                int x = (int)data["x"];
                int y = (int)data["y"];
                string turn = (string)data["turn"];
                inputManager.setPiece(x, y, turn);
                gobangNetwork.GetComponent<GameManager>().updateChess(x, y, turn);
                break;
            }
            case "lose":
            case "giveUp": {
                if (GameManager.isOver) {
                    break;
                }
                GameManager.isOver = true;
                // The peer's giveUp is this side's win; a lose, or this side's own giveUp in playback, a loss.
                GameManager.showResult((string)data["name"] == "giveUp" && !self);
                break;
            }
            case "emoji": {
                string nickname = self ? GameManager.nickname : "对手";
                gobangNetwork.updateMessageView(nickname, data["index"].ToString());
                break;
            }
            case "gameVersion": {
                if (self) {
                    break;
                }
                // Both sides play on the older board; the older side is told a newer one exists.
                int version = (int)data["version"];
                GameManager.gameVersion = Math.Min(version, Config.gameVersion);
                inputManager.reset(GameManager.gameVersion == Config.gameVersion ? 19 : 15);
                if (version > Config.gameVersion) {
                    gobangNetwork.showVersionUpdateInfo();
                }
                break;
            }
            default:
                break;
        }
    }
}
