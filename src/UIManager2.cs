/*
 * Handles the button events of the game scene, shows and hides the undo button for InputManager2,
 * and reports the scene's start and end to AppLogger.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Nanolink;
using Obberel;

public class UIManager2 : MonoBehaviour {
	private GameObject ui;

	void Start () {
		ui = GameObject.Find("UI");
		AppLogger.onSubStart("WineAI");
	}

	void OnDestroy() {
		AppLogger.onSubEnd("WineAI");
	}

	public void onButtonClick(string name) {
		if (name == string.Empty) {
			return;
		}
		switch (name) {
			case "menu": {
				GameObject MenuWindows = ui.transform.Find("MenuWindows").gameObject;
				MenuWindows.SetActive(true);
				// Blocks board clicks while the menu is open.
				InputManager2.skip = true;
				break;
			}
			case "continue": {
				GameObject MenuWindows = ui.transform.Find("MenuWindows").gameObject;
				MenuWindows.SetActive(false);
				InputManager2.skip = false;
				break;
			}
			case "main": {
				// Closes the network connection before going back to the main scene.
				NanoClient.disconnect();
				SceneManager.LoadScene("Main");
				break;
			}
			case "retry": {
				// Reloads the current scene by its build index to restart the game.
				SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
				break;
			}
			case "closeResultWindows": {
				GameObject ResultWindows = ui.transform.Find("ResultWindows").gameObject;
				ResultWindows.SetActive(false);
				break;
			}
			case "closeErrorWindows": {
				GameObject ErrorWindows = ui.transform.Find("ErrorWindows").gameObject;
				ErrorWindows.SetActive(false);
				break;
			}
			case "undo": {
				hideUndoBtn();
				GameObject chess = GameObject.Find("Chess");
				if (chess == null) {
					break;
				}
				InputManager2 inputManager = chess.GetComponent<InputManager2>();
				// The delayed commit is stopped before the piece is removed, so the withdrawn move
				// is not sent to WineClient.
				inputManager.stopCoroutine();
				inputManager.undoPiece();
				break;
			}
			case "quit": {
				Application.Quit();
				break;
			}
		}
	}

	public void showUndoBtn() {
		GameObject Undo = ui.transform.Find("UserInfo/Undo").gameObject;
		Undo.SetActive(true);
	}

	public void hideUndoBtn() {
		GameObject Undo = ui.transform.Find("UserInfo/Undo").gameObject;
		Undo.SetActive(false);
	}
}
