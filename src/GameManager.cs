using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Online match state: whose turn it is, this player's color and the board. A stone that makes five
/// or more in a row ends the game. Each scene start begins a new game.
/// </summary>
public class GameManager : MonoBehaviour {
    public static bool isOver;
    public static string curTurn = "Black";
    public static string userColor = string.Empty;
    public static string nickname = string.Empty;
    public static int gameVersion = Config.gameVersion;

    private string[,] board;

    void Start() {
        isOver = false;
        curTurn = "Black";
        // No color until the offensive exchange decides it, so the board takes no taps before.
        userColor = string.Empty;
        gameVersion = Config.gameVersion;
        board = new string[19, 19];
    }

    public void updateChess(int x, int y, string turn) {
        if (isOver) {
            return;
        }
        board[x, y] = turn;
        if (!isFive(board, x, y)) {
            return;
        }
        isOver = true;
        showResult(turn == userColor);
        //通知对手输了
        if (turn == userColor) {
            Hashtable data = new Hashtable();
            data.Add("name", "lose");
            data.Add("v", (byte)1);
            Nanolink.NanoClient.send(GameSerialize.toBytes(data));
        }
    }

    /// <summary>
    /// True when the stone at x, y is in a line of five or more of its color: across, down or on
    /// either diagonal.
    /// </summary>
    public static bool isFive(string[,] board, int x, int y) {
        int[,] directions = { { 1, 0 }, { 0, 1 }, { 1, 1 }, { 1, -1 } };
        for (int d = 0; d < 4; d++) {
            int count = 1;
            for (int side = -1; side <= 1; side += 2) {
                int i = x + side * directions[d, 0];
                int j = y + side * directions[d, 1];
                while (i >= 0 && i < board.GetLength(0) && j >= 0 && j < board.GetLength(1) && board[i, j] == board[x, y]) {
                    count++;
                    i += side * directions[d, 0];
                    j += side * directions[d, 1];
                }
            }
            if (count >= 5) {
                return true;
            }
        }
        return false;
    }

    //显示结果
    public static void showResult(bool win) {
        GameObject resultObj = GameObject.Find("UI").transform.Find("ResultWindows").gameObject;
        GameObject gameOverObj = resultObj.transform.Find("Result/GameOver").gameObject;
        gameOverObj.GetComponent<Text>().text = win ? "恭喜你，赢了！" : "再接再厉";
        resultObj.SetActive(true);
    }
}
