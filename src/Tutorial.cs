/*
 * Draws a paged tutorial overlay on every GUI pass: a page counter, back and forward buttons, a
 * close button that loads the Menu scene, and the current hint's arrow and message. The back and
 * forward buttons are hidden on the first and last pages, which keeps currentPage a valid
 * tutorialHints index.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour 
{
	// ------------------------------------------------------------------------------------
	// Inner-classes
	
	[System.Serializable]
	public class Hint 
	{
		public string message;
		/// <summary>
		/// Arrow position as fractions of screen width and height; for example, (0.5, 0.25) on an
		/// 800x600 screen puts the arrow's top-left corner at (400, 150).
		/// </summary>
		public Vector2 arrow;
	}
	
	// ------------------------------------------------------------------------------------
	// Public 
		
	public Hint[] tutorialHints;
	public Texture arrow;
		
	public GUIStyle buttonStyle;

	// ------------------------------------------------------------------------------------
	// Private
	
	private int currentPage = 0;

	// ------------------------------------------------------------------------------------
	// Unity overrides
	
	void OnGUI()
	{
		// HUD
		GUI.Label(new Rect((Screen.width-75), 25, 50, 25), (currentPage+1) + "/" + tutorialHints.Length);
		
		if (currentPage > 0 && GUI.Button(new Rect(50, Screen.height-50, 50, 25), "<<", buttonStyle)) 
			currentPage--;

		if (GUI.Button(new Rect((Screen.width-100)/2, Screen.height-50, 100, 25), "Close Tutorial", buttonStyle)) 
			Application.LoadLevel("Menu");
			
		
		if (currentPage < tutorialHints.Length-1 && GUI.Button(new Rect(Screen.width-100, Screen.height-50, 50, 25), ">>", buttonStyle)) 
			currentPage++;

		
		// ARROW AND TEXT
		GUI.DrawTexture(new Rect(Screen.width*tutorialHints[currentPage].arrow.x, Screen.height*tutorialHints[currentPage].arrow.y, 99, 99), arrow);
		GUI.Label(new Rect((Screen.width-400)/2, Screen.height-150, 400, 75), tutorialHints[currentPage].message);		
	}
}
