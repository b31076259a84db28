/*
 * Handles the local player's clicks on the board and draws stones for both players. A click is
 * snapped to the nearest grid point between corners c0 and c1 and drawn at once. It is sent only
 * after a 2-second coroutine, during which GobangNetwork's undo button can cancel it through
 * stopCoroutine and undoPiece. setPiece is also the entry point for the other side's stones: it
 * keeps the single "Sign" marker on the newest stone, remembers the last opponent stone for undo,
 * and hands the turn over through shiftTurn. isSet marks occupied points, so a click on a taken
 * point is ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InputManager : MonoBehaviour {
    public static int sizeX = 19;
    public static int sizeY = 19;
    public Transform c0;
    public Transform c1;
    public Transform pieces;
    public GameObject[] piece;
    /// <summary>
    /// Prefabs keyed by their object name; setPiece and undoPiece look up "Black", "White" and
    /// "Sign". A duplicate name makes Add throw in Awake.
    /// </summary>
    public Hashtable pieceHash;

    private float cellSizeX;
    private float cellSizeY;
    private bool[,] isSet;
    /// <summary>
    /// Set by GobangNetwork while a window is open; while it is true, Update ignores all input.
    /// </summary>
    public static bool skip;
    public AudioClip clipChess;

    private string myTurn;
    /// <summary>
    /// The pending own move. Update sets these, and undoWait and undoPiece read them later, so they
    /// describe the latest click.
    /// </summary>
    private int indexX, indexY;
    private GameObject lastObj;
    private IEnumerator coroutine;
    /// <summary>
    /// Last opponent stone, or -1 when there is none, used by undoPiece to put the marker back on
    /// it.
    /// </summary>
    private int prevX = -1, prevY = -1;

    void Awake() {
        skip = false;
        pieceHash = new Hashtable();
        foreach (GameObject val in piece) {
            pieceHash.Add(val.name, val);
        }
        // Cell size is the corner span divided by the grid size: corners at x -4.5 and 4.5 with
        // size 19 give 9 / 19, about 0.474 per cell.
        cellSizeX = (c1.position.x - c0.position.x) / sizeX;
        cellSizeY = (c1.position.y - c0.position.y) / sizeY;
        isSet = new bool[sizeX,sizeY];
        for (int i = 0; i < sizeX; i++) {
            for (int j = 0; j < sizeY; j++) {
                isSet[i,j] = false;
            }
        }
    }

    void Update() {
        if (skip) {
            return;
        }
        if (!Nanolink.NanoClient.isConnected()) {
            return;
        }
        if (Nanolink.NanoClient.getInt("mode", -1) == 0) {
            return;
        }
        if (GameManager.isOver) {
            return;
        }
        // setPiece flips curTurn, so after a click no second click is accepted until the
        // opponent's stone flips it back or undoPiece restores it.
        if (GameManager.curTurn != GameManager.userColor) {
            return;
        }

        if (Input.GetMouseButtonDown(0)) {
            Vector2 mouseWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(mouseWorldPos, Vector2.zero);
            if (hit) {
                // Rounds to the nearest grid point, with halves going away from zero. An offset of
                // 1.25 with cell 0.5 is 2.5 and gives index 3, while 1.2 gives 2.4 and index 2.
                indexX = (int)System.Math.Round((hit.point.x - c0.transform.position.x) / cellSizeX, System.MidpointRounding.AwayFromZero);
                indexY = (int)System.Math.Round((hit.point.y - c0.transform.position.y) / cellSizeY, System.MidpointRounding.AwayFromZero);
                if (indexX >= 0 && indexX < sizeX && indexY >= 0 && indexY < sizeY && isSet[indexX, indexY] == false) {
                    GameObject gameObj = GameObject.Find("Game");
                    GobangNetwork gobangNetwork = gameObj.GetComponent<GobangNetwork>();
                    gobangNetwork.showUndoBtn();
                    myTurn = GameManager.curTurn;
                    setPiece(indexX, indexY, myTurn);
                    // The move is shown now but sent after 2 seconds, which leaves that window for
                    // undo.
                    coroutine = undoWait(2);
                    StartCoroutine(coroutine);
                }
            }
	    }
    }

    IEnumerator undoWait(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        Hashtable data = new Hashtable();
        data.Add("name", "piece");
        data.Add("x", indexX);
        data.Add("y", indexY);
        data.Add("turn", myTurn);
        // The move is sent and passed to GameManager only after the wait, using the fields as they
        // are at that moment.
        Nanolink.NanoClient.send(GameSerialize.toBytes(data));
        updateChess(indexX, indexY, myTurn);

        GameObject gameObj = GameObject.Find("Game");
        GobangNetwork gobangNetwork = gameObj.GetComponent<GobangNetwork>();
        gobangNetwork.hideUndoBtn();
    }

    public void stopCoroutine() {
        StopCoroutine(coroutine);
    }

    public void reset(int size) {
        // Changes the static sizes for every instance, clears the board and forgets the last
        // opponent stone.
        sizeX = size;
        sizeY = size;
        prevX = -1;
        prevY = -1;
        cellSizeX = (c1.position.x - c0.position.x) / sizeX;
        cellSizeY = (c1.position.y - c0.position.y) / sizeY;
        isSet = new bool[sizeX,sizeY];
        for (int i = 0; i < sizeX; i++) {
            for (int j = 0; j < sizeY; j++) {
                isSet[i,j] = false;
            }
        }
    }

    /**
     * @brief 更新棋子
     */
    public void setPiece(int x, int y, string turn) {
        if (GameManager.isOver) {
            return;
        }
        if (x < 0 || x >= sizeX || y < 0 || y >= sizeY) {
            return;
        }
        if (turn != "Black" && turn != "White") {
            return;
        }

        float pieceScale;
        float signScale;
        // Stones and the marker use the _2 scales when the game's version equals
        // Config.gameVersion, and the _0 scales otherwise.
        if (GameManager.gameVersion == Config.gameVersion) {
            pieceScale = Config.pieceScale_2;
            signScale = Config.signScale_2;
        } else {
            pieceScale = Config.pieceScale_0;
            signScale = Config.signScale_0;
        }

        // Only one marker exists at a time. The old one is found by name and destroyed, and the
        // new one is named "Sign" below so the next call finds it.
        GameObject sign = GameObject.Find("Sign");
        if (sign != null) {
            Destroy(sign);
        }

        Vector3 pos = c0.transform.position + new Vector3(x * cellSizeX, y * cellSizeY, 0.0f);
        GameObject pieceObj = Instantiate(pieceHash[turn] as GameObject, pos, Quaternion.identity);
        pieceObj.transform.localScale = new Vector3(pieceScale, pieceScale, 1.0f);
        pieceObj.transform.SetParent(pieces);
        lastObj = pieceObj;
        isSet[x, y] = true;

        //提示
        sign = Instantiate(pieceHash["Sign"] as GameObject, pos, Quaternion.identity);
        sign.transform.localScale = new Vector3(signScale, signScale, 1.0f);
        sign.transform.SetParent(pieces);
        sign.name = "Sign";

        // Only stones of the other colour are remembered for undoPiece.
        if (GameManager.userColor != turn) {
            prevX = x;
            prevY = y;
        }

        //轮流置子
        shiftTurn(turn);

        //音效
        if (clipChess != null) {
            AudioSource.PlayClipAtPoint(clipChess, transform.position);
        }
    }

    /**
     * @brief 悔一步
     */
    public void undoPiece() {
        // Hands the turn back to the user and frees the cell at indexX, indexY. Only lastObj, the
        // most recently drawn stone, is removed.
        GameManager.curTurn = GameManager.userColor;
        isSet[indexX, indexY] = false;

        GameObject signObj = GameObject.Find("Sign");
        if (signObj != null) {
            Destroy(signObj);
        }
        if (lastObj != null) {
            Destroy(lastObj);
        }

        // With no opponent stone yet, the marker is simply removed.
        if (prevX == -1 || prevY == -1) {
            return;
        }
        Vector3 pos = c0.transform.position + new Vector3(prevX * cellSizeX, prevY * cellSizeY, 0.0f);
        float signScale = GameManager.gameVersion == Config.gameVersion ? Config.signScale_2 : Config.signScale_0;
        signObj = Instantiate(pieceHash["Sign"] as GameObject, pos, Quaternion.identity);
        signObj.transform.localScale = new Vector3(signScale, signScale, 1.0f);
        signObj.transform.SetParent(pieces);
        signObj.name = "Sign";
    }

    /**
     * @brief 轮流置子
     */
    public void shiftTurn(string turn) {
        GameObject uiObj = GameObject.Find("UI");
        TimeCountdown time = uiObj.GetComponent<TimeCountdown>();
        time.resetRoundTime();
        //自动开始计时
        if (GameManager.curTurn == GameManager.userColor) {
            time.startInvokeRepeating("countdown", 2.0f, 1.0f);
        } else { //对方下的话，立即开始计时
            time.startInvokeRepeating("countdown", 0.0f, 1.0f);
        }

        if (turn == "Black") {
            GameManager.curTurn = "White";
        }
        if (turn == "White") {
            GameManager.curTurn = "Black";
        }
    }

    private void updateChess(int x, int y, string turn) {
        GameObject gameObj = GameObject.Find("Game");
        if (gameObj == null) {
            return;
        }
        GameManager gm = gameObj.GetComponent<GameManager>();
        if (gm == null) {
            return;
        }
        gm.updateChess(x,y,turn);
    }
}
