using UnityEngine;
using WineAI;

/// <summary>
/// Plays the computer's answer from WineClient through the Chess object's InputManager2, a short
/// pause after the player's move was sent (lastPiece).
/// </summary>
public class AIManager : MonoBehaviour {
    public static float lastPiece = -1;

    void Start() {
        lastPiece = -1;
        WineClient.newGame();
    }

    void Update() {
        if (GameManager2.isOver || GameManager2.curTurn == GameManager2.userColor || lastPiece < 0) {
            return;
        }
        if (Time.realtimeSinceStartup - lastPiece < 0.5f) {
            return;
        }
        lastPiece = -1;

        int x, y;
        WineClient.output(out x, out y);
        if (x < 0) {
            return;
        }
        InputManager2 inputManager = GameObject.Find("Chess").GetComponent<InputManager2>();
        inputManager.setPiece(x, y, "White");
        inputManager.updateChess(x, y, "White");
    }
}
