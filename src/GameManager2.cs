using UnityEngine;

/// <summary>
/// Match against the computer: the player is Black and moves first. A stone that makes five or more
/// in a row ends the game. Each scene start begins a new game.
/// </summary>
public class GameManager2 : MonoBehaviour {
    public static bool isOver;
    public static string curTurn = "Black";
    public static string userColor = "Black";

    private string[,] board;

    void Start() {
        isOver = false;
        curTurn = "Black";
        userColor = "Black";
        board = new string[15, 15];
    }

    public void updateChess(int x, int y, string turn) {
        board[x, y] = turn;
        if (!GameManager.isFive(board, x, y)) {
            return;
        }
        isOver = true;
        GameManager.showResult(turn == userColor);
    }
}
