/*
 * Places the user's pieces on a 15×15 board from mouse clicks and keeps the occupancy grid, the
 * last-move marker and the turn flag in step with GameManager2. A click is snapped to the nearest
 * intersection and drawn at once through setPiece. The undoWait coroutine commits it to WineClient
 * and GameManager2 only after a two-second delay. During that delay UIManager2 can call
 * stopCoroutine and then undoPiece to take the move back. The pending move is kept in indexX and
 * indexY, which Update, undoWait and undoPiece all share.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using WineAI;

public class InputManager2 : MonoBehaviour {
	private static int sizeX = 15;
	private static int sizeY = 15;

	public Transform c0;
	public Transform c1;
	public Transform pieces;
	public GameObject[] piece;
	/// <summary>
	/// Maps each prefab's name to the prefab so setPiece can look up "Black", "White" and "Sign";
	/// Hashtable.Add throws if two prefabs share a name.
	/// </summary>
	public Hashtable pieceHash;

	private float cellSizeX;
	private float cellSizeY;
	/// <summary>
	/// Coordinates of the last piece placed for the side other than the user; -1 means none yet,
	/// and then undoPiece puts no marker back.
	/// </summary>
	private int prevX = -1;
	private int prevY = -1;

	private bool[,] isSet;

	/// <summary>
	/// Set while the menu is open so that Update ignores clicks.
	/// </summary>
	public static bool skip = false;

	public AudioClip clipChess;

	private int indexX;
	private int indexY;
	private GameObject lastObj;

	private IEnumerator coroutine;

	void Awake () {
		skip = false;
		pieceHash = new Hashtable();
		foreach(GameObject go in piece) {
			pieceHash.Add(go.name, go);
		}
		// Spacing between intersections is the c0–c1 span divided by 15, with c0 as index 0.
		cellSizeX = (c1.position.x - c0.position.x) / sizeX;
		cellSizeY = (c1.position.y - c0.position.y) / sizeY;

		isSet = new bool[sizeX, sizeY];
		for (int x = 0; x < sizeX; x++) {
			for (int y = 0; y < sizeY; y++) {
				isSet[x, y] = false;
			}
		}
	}

	void Update () {
		if (skip) {
			return;
		}
		if (GameManager2.isOver) {
			return;
		}
		if (GameManager2.curTurn != GameManager2.userColor) {
			return;
		}
		if (Input.GetMouseButtonDown(0)) {
			// A zero-direction ray only tests the collider under the cursor.
			RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
			if (hit) {
				// Rounds to the nearest intersection: an offset of 1.3 with a cell size of 0.5
				// gives 2.6, so index 3.
				indexX = (int) Math.Round((hit.point.x - c0.transform.position.x) / cellSizeX, MidpointRounding.AwayFromZero); //计算x坐标
				indexY = (int) Math.Round((hit.point.y - c0.transform.position.y) / cellSizeY, MidpointRounding.AwayFromZero); //计算y坐标
				Debug.Log("x: " + indexX + "; y: " + indexY);
				if (indexX >= 0 && indexX < sizeX && indexY >= 0 && indexY < sizeY) {
					if (isSet[indexX, indexY]) {
						Debug.Log("此格已经下子儿了");
					}
					else {
						GameObject ui = GameObject.Find("UI");
						UIManager2 uiManager = ui.GetComponent<UIManager2>();
						uiManager.showUndoBtn();
						setPiece(indexX, indexY, "Black");
						// The move is sent only after two seconds, which leaves that time for the
						// undo button.
						coroutine = undoWait(2.0f);
						StartCoroutine(coroutine);
					}
				}
			}
		}
	}
	private IEnumerator undoWait(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		WineClient.input(indexX, indexY);
		AIManager.lastPiece = Time.realtimeSinceStartup;
		updateChess(indexX, indexY, "Black");
		GameObject ui = GameObject.Find("UI");
		UIManager2 uiManager = ui.GetComponent<UIManager2>();
		uiManager.hideUndoBtn();
	}

	public void stopCoroutine() {
		StopCoroutine(coroutine);
	}

	public void setPiece(int x, int y, string turn) {
		GameObject sign = GameObject.Find("Sign");
		if(sign != null) {
			Destroy(sign);
		}

		Vector3 pos = c0.transform.position + new Vector3(x * cellSizeX, y * cellSizeY, 0);
		GameObject pieceObj = Instantiate(pieceHash[turn] as GameObject, pos, Quaternion.identity);
		lastObj = pieceObj;
		pieceObj.transform.localScale = new Vector3(Config.pieceScale_0, Config.pieceScale_0, 1);
		pieceObj.transform.SetParent(pieces);
		isSet[x, y] = true;

		sign = Instantiate(pieceHash["Sign"] as GameObject, pos, Quaternion.identity);
		sign.transform.localScale = new Vector3(Config.signScale_0, Config.signScale_0, 1);
		sign.transform.SetParent(pieces);
		sign.name = "Sign";

		Debug.Log("当前回合：" + turn);

		// Only the other side's moves are remembered, so an undo can move the marker back to them.
		if (GameManager2.userColor != turn) {
			prevX = x;
			prevY = y;
		}

		if (clipChess != null) {
			AudioSource.PlayClipAtPoint(clipChess, transform.position);
		}

		if (turn == "Black") {
			GameManager2.curTurn = "White";
		}
		if (turn == "White") {
			GameManager2.curTurn = "Black";
		}
	}

	public void undoPiece() {
		// Hands the turn back to the user and frees the cell of the pending move held in indexX
		// and indexY.
		GameManager2.curTurn = GameManager2.userColor;
		isSet[indexX, indexY] = false;

		GameObject sign = GameObject.Find("Sign");
		if (sign != null) {
			Destroy(sign);
		}

		if (lastObj != null) {
			Destroy(lastObj);
		}

		if (prevX == -1 || prevY == -1) {
			return;
		}
		Vector3 pos = c0.transform.position + new Vector3(prevX * cellSizeX, prevY * cellSizeY, 0);
		sign = Instantiate(pieceHash["Sign"] as GameObject, pos, Quaternion.identity);
		sign.transform.SetParent(pieces);
		sign.name = "Sign";
	}

	public void shiftTurn(string turn) {
		if (turn == "Black") {
			GameManager2.curTurn = "White";
		}
		if (turn == "White") {
			GameManager2.curTurn = "Black";
		}
	}

	public void updateChess(int x, int y, string turn) {
		GameObject game = GameObject.Find("Game");
		if (game == null) {
			return;
		}
		GameManager2 gameManager = game.GetComponent<GameManager2>();
		if (gameManager == null) {
			return;
		}
		gameManager.updateChess(x, y, turn);
	}
}
