/*
 * Drives the main menu: a nickname login saved in PlayerPrefs, mode buttons that set GobangNetwork
 * fields and load a scene, and a four-digit code pad. onNumClick fills the pad slots Cipher1 to
 * Cipher4 and keeps cipherLen as the count of filled slots. The "cipherMatch" button reads those
 * slots back into the group string. Start also configures AppLogger and shows a footer text taken
 * from its online config.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Obberel;

public class UIManager : MonoBehaviour {
	private GameObject ui;
	/// <summary>
	/// Number of digits entered so far, from 0 to 4; it is also the number of the last filled slot.
	/// </summary>
	private int cipherLen;
	void Start () {
		ui = GameObject.Find("UI");
		cipherLen = 0;

		string nickname = PlayerPrefs.GetString("nickname");
		// PlayerPrefs returns an empty string for a missing key, so the first launch shows the
		// login panel and later launches go straight to mode selection.
		if (nickname == string.Empty)
		{
			GameObject Main = ui.transform.Find("Main").gameObject;
			Main.SetActive(true);
		}
		else 
		{
			GameManager.nickname = nickname;
			GameObject Main = ui.transform.Find("Main").gameObject;
			Main.SetActive(false);
			GameObject Mode = ui.transform.Find("Mode").gameObject;
			Mode.SetActive(true);
		}
		Time.timeScale = 1.0f;

		AppLogger.setDebugLog(DEBUG_LOG_MODE.LOGCAT, DEBUG_LOG_LEVEL.VERBOSE);
		AppLogger.init("YOUR_APP_KEY", "TapTap");
		AppLogger.enableOnlineConfig();
		updatePoweredBy();
	}

	void Update () {
		if(Application.platform == RuntimePlatform.Android)
		{
			if (Input.GetKeyUp(KeyCode.Escape))
			{
				Application.Quit ();
			}
		}
	}

	public void onButtonClick(string name) {
		if (name == string.Empty) {
			return;
		}
		switch(name) {
			case "login": {
				GameObject Main = ui.transform.Find("Main").gameObject;
				GameObject input = Main.transform.Find("InputField/Text").gameObject;
				GameObject tip = Main.transform.Find("ErrorTip").gameObject;
				string nickname = input.GetComponent<Text>().text;
				if(nickname == string.Empty) {
					tip.SetActive(true);
					break;
				}
				GameManager.nickname = nickname;
				// Saving the name lets Start skip the login panel on the next launch.
				PlayerPrefs.SetString("nickname", nickname);
				tip.SetActive(false);
				Main.SetActive(false);
				GameObject Mode = ui.transform.Find("Mode").gameObject;
				Mode.SetActive(true);
				break;
			}
			case "level": {
				GobangNetwork.mode = 2;
				GobangNetwork.group = string.Empty;
				GobangNetwork.level = 8;
				SceneManager.LoadScene("PVP");
				break;
			}
			case "cipher": {
				GameObject CipherWindows = ui.transform.Find("CipherWindows").gameObject;
				CipherWindows.SetActive(true);
				break;
			}
			case "closeCipherWindows": {
				GameObject CipherWindows = ui.transform.Find("CipherWindows").gameObject;
				CipherWindows.SetActive(false);
				break;
			}
			case "cipherMatch": {
				// Matching needs all four digits; with fewer the button does nothing.
				if (cipherLen != 4) {
					break;
				}
				string cipher = string.Empty;
				GameObject CipherList = ui.transform.Find("CipherWindows/CipherPanel/CipherList").gameObject;
				for (int i = 1; i <= 4; i++) {
					GameObject Cipher = CipherList.transform.Find("Cipher" + i).gameObject;
					// Slot texts are joined in order, so slots holding 1, 2, 3, 4 give the group
					// "1234".
					cipher += Cipher.GetComponentInChildren<Text>().text;
				}
				GobangNetwork.mode = 2;
				GobangNetwork.group = cipher;
				SceneManager.LoadScene("PVP");
				break;
			}
			case "lan": {
				GobangNetwork.mode = 2;
				GobangNetwork.group = "lan";
				SceneManager.LoadScene("PVP");
				break;
			}
			case "wine": {
				SceneManager.LoadScene("Wine");
				break;
			}
		}
	}

	public void onNumClick(string name) {
		if(name == string.Empty) {
			return;
		}
		GameObject CipherList = ui.transform.Find("CipherWindows/CipherPanel/CipherList").gameObject;
		if (name == "c") {
			for (int i = 1; i <= 4; i++){
				GameObject Cipher = CipherList.transform.Find("Cipher" + i).gameObject;
				Cipher.GetComponentInChildren<Text>().text = string.Empty;
			}
			cipherLen = 0;
			return;
		}
		if (name == "<") {
			// There is nothing to delete when no digit is entered; otherwise the last filled slot
			// is cleared.
			if (cipherLen == 0) {
				return;
			}
			GameObject Cipher = CipherList.transform.Find("Cipher" + cipherLen).gameObject;
			Cipher.GetComponentInChildren<Text>().text = string.Empty;
			cipherLen--;
			return;
		}
		if (cipherLen == 4) {
			return;
		}
		switch(name) {
			case "1":
			case "2":
			case "3":
			case "4":
			case "5":
			case "6":
			case "7":
			case "8":
			case "9":
			case "0": {
				// Incrementing first makes cipherLen the slot number: with two digits entered,
				// pressing 7 raises it to 3 and writes 7 into Cipher3.
				cipherLen++;
				GameObject Cipher = CipherList.transform.Find("Cipher" + cipherLen).gameObject;
				Cipher.GetComponentInChildren<Text>().text = name;
				break;
			}
		}
	}

	void updatePoweredBy()
	{
		GameObject PoweredBy = ui.transform.Find("PoweredBy").gameObject;
		PoweredBy.GetComponent<Text>().text = AppLogger.getOnlineConfig("poweredByText", string.Empty);
	}
}
