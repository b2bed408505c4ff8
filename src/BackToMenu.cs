/*
 * Shows an End Game button centred horizontally; a click disconnects from the network and returns
 * to the Menu scene.
 */
using UnityEngine;

public class BackToMenu : MonoBehaviour {
	public GUIStyle buttonStyle;
	
	void OnGUI () {
        if (GUI.Button(new Rect((Screen.width - 100) / 2, 300, 100, 40), "End Game", buttonStyle)) {
            NetworkManager.Instance.Disconnect();
            Application.LoadLevel("Menu");
        }
	}
}
