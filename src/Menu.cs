/*
 * Title menu drawn with Unity's immediate-mode GUI. Each OnGUI call redraws the page held in
 * currentPage, and button clicks either switch pages or set the Config mode flags and start play.
 * Single-player and the tutorial load scenes directly. Hosting leads through level selection to
 * StartGame, which starts a server and shows the lobby, while joining connects with the entered
 * address and port. Each page centres its column vertically by subtracting the column's total
 * height from the screen height and halving the rest.
 */
using UnityEngine;

public class Menu : MonoBehaviour {

	/// <summary>
	/// Serializable so the levels array can be filled in the Inspector with a display name, a
	/// preview image and the scene to load.
	/// </summary>
	[System.Serializable]
	public class Level  {
		public string name;
		public Texture image;
		public string scene;
	}
	
	private enum MenuPage {
		Main, LevelSelect, Lobby, Host, Join, Connecting, Credits
	};
	
	public string title = "Clash";
	/// <summary>
	/// Shared by the host and join pages, so a value typed on one shows on the other.
	/// </summary>
	public int port    = 55763;
	public string ipadress = "127.0.0.1";
	
	public  int elementHeight;
	public  int elementWidth;
	public  int elementSpacing;
	
	public Level[] levels;
	
	public GUIStyle titleStyle, headerStyle, defaultStyle, locationStyle, buttonStyle;
	public Texture background;
	
	/// <summary>
	/// Starts at the enum's first value, Main, which OnGUI draws through the default branch.
	/// </summary>
	private MenuPage currentPage;
	
	void OnGUI() {
		
		GUI.Label(new Rect(0, 40, Screen.width, Screen.height-40), title, titleStyle);
		int startY = 0;
		switch (currentPage) {
		case MenuPage.LevelSelect:
			
			// Column height is the header, a fixed 100-pixel image row, the name row and Back,
			// plus two spacings.
			startY = (Screen.height - (elementHeight * 2 + elementSpacing * 2 + 100 + elementHeight)) / 2;
			
			GUI.Label(new Rect((Screen.width - elementWidth) / 2, startY + 0 * (elementHeight), elementWidth, elementHeight), 
				"Level Select", headerStyle);
			
			int i = 0;
			foreach (Level l in levels) {
				// Levels share elementWidth in equal columns of width (elementWidth - (n-1) *
				// spacing) / n, using integer division. Column i starts i * (width + spacing) from
				// the left edge. For a width of 400, spacing 20 and three levels, each column is
				// 120 wide at offsets 0, 140 and 280.
				if (GUI.Button(new Rect((Screen.width - elementWidth) / 2 + i * ((elementWidth - (levels.Length - 1) * elementSpacing) / levels.Length + elementSpacing), startY + 1 * (elementHeight + elementSpacing), (elementWidth - (levels.Length - 1) * elementSpacing) / levels.Length, 100), l.image, defaultStyle)) {
					StartGame(l.scene);
				}
				i++;
			}
			
			i = 0;
			foreach (Level l in levels) {
				// A second row of name buttons sits under the 100-pixel images in the same
				// columns; either button in a column starts that level.
				if (GUI.Button(new Rect((Screen.width - elementWidth) / 2 + i * ((elementWidth - (levels.Length - 1) * elementSpacing) / levels.Length + elementSpacing), startY + 1 * (elementHeight + elementSpacing) + 100, (elementWidth - (levels.Length - 1) * elementSpacing) / levels.Length, elementHeight), l.name, buttonStyle)) {
					StartGame(l.scene);
				}
				i++;
			} 
		
			if (GUI.Button(new Rect((Screen.width - elementWidth) / 2, startY + 2 * (elementHeight + elementSpacing) + 100, elementWidth, elementHeight), "Back", buttonStyle)) {
					currentPage = MenuPage.Main;
			} 
			
			break;
		case MenuPage.Lobby:
			startY = (Screen.height - (2 * elementHeight + 1 * elementSpacing)) / 2;
			GUI.Label(new Rect((Screen.width - elementWidth) / 2, startY + 0 * (elementHeight), elementWidth, elementHeight), 
				"Waiting for players...", defaultStyle);
			
			if (GUI.Button(new Rect((Screen.width - elementWidth) / 2, startY + 1 * (elementHeight + elementSpacing), elementWidth, elementHeight), "Back", buttonStyle)) {
				currentPage = MenuPage.Main;
				NetworkManager.Instance.Disconnect();
			}
			break;
		case MenuPage.Host:
			
			startY = (Screen.height - (4 * elementHeight + 3 * elementSpacing)) / 2;
				
			GUI.Label(new Rect((Screen.width - elementWidth) / 2, startY + 0 * (elementHeight), elementWidth, elementHeight), 
				"Multiplayer (Host)", headerStyle);
			
			GUI.Label(new Rect((Screen.width - elementWidth) / 2, startY + 1 * (elementHeight + elementSpacing), (elementWidth - elementSpacing) / 2, elementHeight), 
				"Port", defaultStyle);
			// Empty or non-numeric text leaves the port as it was; the field caps input at five
			// characters.
			port = int.TryParse(GUI.TextField(new Rect((Screen.width + elementSpacing) / 2, startY + 1 * (elementHeight + elementSpacing), (elementWidth - elementSpacing) / 2, elementHeight), port.ToString(), 5, buttonStyle), out int hostPort) ? hostPort : port;
			
			if (GUI.Button(new Rect((Screen.width - elementWidth) / 2, startY + 2 * (elementHeight + elementSpacing), elementWidth, elementHeight), "Host", buttonStyle)) {
				// Hosting only marks the mode as multiplayer here; the server is started later by
				// StartGame once a level is picked.
				Config.isSingleplayerModeActive = false;
				currentPage = MenuPage.LevelSelect;
			}
			if (GUI.Button(new Rect((Screen.width - elementWidth) / 2, startY + 3 * (elementHeight + elementSpacing), elementWidth, elementHeight), "Back", buttonStyle)) {
				currentPage = MenuPage.Main;
			}
			
			break;
		case MenuPage.Join:
			startY = (Screen.height - (5 * elementHeight + 4 * elementSpacing)) / 2;
			GUI.Label(new Rect((Screen.width - elementWidth) / 2, startY + 0 * (elementHeight), elementWidth, elementHeight), 
				"Multiplayer (Join)", headerStyle);
			
			GUI.Label(new Rect((Screen.width - elementWidth) / 2, startY + 1 * (elementHeight + elementSpacing), (elementWidth - elementSpacing) / 2, elementHeight), 
				"IP", defaultStyle);
			// At most 15 characters, the length of a dotted IPv4 address such as 255.255.255.255.
			ipadress = GUI.TextField(new Rect((Screen.width + elementSpacing) / 2, startY + 1 * (elementHeight + elementSpacing), (elementWidth - elementSpacing) / 2, elementHeight), ipadress, 15, buttonStyle);
			
			GUI.Label(new Rect((Screen.width - elementWidth) / 2, startY+2 * (elementHeight + elementSpacing), (elementWidth - elementSpacing)/2, elementHeight), 
				"Port", defaultStyle);
			// Same parse rule as the host port field: non-numeric input leaves the port.
			port = int.TryParse(GUI.TextField(new Rect((Screen.width + elementSpacing) / 2, startY + 2 * (elementHeight + elementSpacing), (elementWidth - elementSpacing) / 2, elementHeight), port.ToString(),5, buttonStyle), out int joinPort) ? joinPort : port;
			
			if (GUI.Button(new Rect((Screen.width - elementWidth) / 2, startY + 3 * (elementHeight + elementSpacing), elementWidth, elementHeight), "Join", buttonStyle)) {
				Config.isSingleplayerModeActive = false;
				// The page switches to Connecting before the connect call; within this class only
				// its Back button leaves that page.
				currentPage = MenuPage.Connecting;
				NetworkManager.Instance.ConnectToServer(ipadress, port); 
			}
			if (GUI.Button(new Rect((Screen.width - elementWidth) / 2, startY + 4 * (elementHeight + elementSpacing), elementWidth, elementHeight), "Back", buttonStyle)) {
				currentPage = MenuPage.Main;
			}
			
			break;
		case MenuPage.Connecting:
			startY = (Screen.height - (2 * elementHeight + 1 * elementSpacing)) / 2;
			GUI.Label(new Rect((Screen.width - elementWidth) / 2, startY + 0 * (elementHeight), elementWidth, elementHeight), 
				"Connecting...", defaultStyle);
			
			if (GUI.Button(new Rect((Screen.width - elementWidth) / 2, startY + 1 * (elementHeight + elementSpacing), elementWidth, elementHeight), "Back", buttonStyle)) {
				currentPage = MenuPage.Main;
				NetworkManager.Instance.Disconnect();
			}
			break;
		case MenuPage.Credits:
			// Credit rows are half an element high. The column is the header, seven name rows, two
			// footer rows and Back, giving the total of 2 element heights, 9 half-rows and 3
			// spacings.
			int j = elementHeight/2;
			startY = (Screen.height - (2 * elementHeight + 9 * j + 3 * elementSpacing)) / 2;
			
			GUI.Label(new Rect((Screen.width - elementWidth) / 2, startY+0 * (elementHeight), elementWidth, elementHeight), 
				"Credits", headerStyle);
			
			GUI.Label(new Rect((Screen.width - elementWidth) / 2, startY + 1 * elementHeight + 0 * j + 1 * elementSpacing, elementWidth, j), 
				"Sam Carter", defaultStyle);
			GUI.Label(new Rect((Screen.width - elementWidth) / 2, startY + 1 * elementHeight + 1 * j + 1 * elementSpacing, elementWidth, j), 
				"Robin Vale", defaultStyle);
			GUI.Label(new Rect((Screen.width - elementWidth) / 2, startY + 1 * elementHeight + 2 * j + 1 * elementSpacing, elementWidth, j), 
				"Alex Brook", defaultStyle);
			GUI.Label(new Rect((Screen.width - elementWidth) / 2, startY + 1 * elementHeight + 3 * j + 1 * elementSpacing, elementWidth, j), 
				"Chris Lind", defaultStyle);
			GUI.Label(new Rect((Screen.width - elementWidth) / 2, startY + 1 * elementHeight + 4 * j + 1 * elementSpacing, elementWidth, j), 
				"Dana Hollis", defaultStyle);
			GUI.Label(new Rect((Screen.width - elementWidth) / 2, startY + 1 * elementHeight + 5 * j + 1 * elementSpacing, elementWidth, j), 
				"Kim Arden", defaultStyle);
			GUI.Label(new Rect((Screen.width - elementWidth) / 2, startY + 1 * elementHeight + 6 * j + 1 * elementSpacing, elementWidth, j), 
				"Lee Marsh", defaultStyle);
			
			// An extra spacing separates the two footer rows from the names above.
			GUI.Label(new Rect((Screen.width - elementWidth) / 2, startY + 1 * elementHeight + 7 * j + 2 * elementSpacing, elementWidth, j), 
				"created for Global Game Jam 2014", locationStyle);
			GUI.Label(new Rect((Screen.width - elementWidth) / 2, startY + 1 * elementHeight + 8 * j + 2 * elementSpacing, elementWidth, j), 
				"at Example University, Games Lab", locationStyle);
			
			if (GUI.Button(new Rect((Screen.width - elementWidth) / 2, startY + 1 * elementHeight + 9 * j + 3 * elementSpacing, elementWidth, elementHeight), "Back", buttonStyle)) {
				currentPage = MenuPage.Main;
			}
			
			break;
		default:
			startY = (Screen.height - (5 * elementHeight + 4 * elementSpacing)) / 2;
			if (GUI.Button(new Rect((Screen.width - elementWidth) / 2, startY + 0 * (elementHeight + elementSpacing), elementWidth, elementHeight), "How to Play", buttonStyle)) {
				// The flag is set before the load, so it is already in place when the Tutorial
				// scene starts; no level select or networking is involved.
				Config.isTutorial = true;
				Application.LoadLevel("Tutorial");
			}
			if (GUI.Button(new Rect((Screen.width - elementWidth) / 2, startY + 1 * (elementHeight + elementSpacing), elementWidth, elementHeight), "Singleplayer", buttonStyle)) {
				Config.isTutorial = false;
				// Single-player also goes through level select; StartGame then sees this flag and
				// loads the scene without networking.
				Config.isSingleplayerModeActive = true;
				currentPage = MenuPage.LevelSelect;
			}
			if (GUI.Button(new Rect((Screen.width - elementWidth) / 2, startY + 2 * (elementHeight + elementSpacing), elementWidth, elementHeight), "Multiplayer (Host)", buttonStyle)) {
				Config.isTutorial = false;
				currentPage = MenuPage.Host;
			}
			if (GUI.Button(new Rect((Screen.width - elementWidth) / 2, startY + 3 * (elementHeight + elementSpacing), elementWidth, elementHeight), "Multiplayer (Join)", buttonStyle)) {
				Config.isTutorial = false;
				currentPage = MenuPage.Join;
			}	
			if (GUI.Button(new Rect((Screen.width - elementWidth) / 2, startY + 4 * (elementHeight + elementSpacing), elementWidth, elementHeight), "Credits", buttonStyle)) {
				currentPage = MenuPage.Credits;
			}
			break;
		}
	}
	
	/// <summary>
	/// Called by both level-select rows; the mode flag chosen on an earlier page decides between a
	/// local scene load and hosting on the entered port.
	/// </summary>
	private void StartGame(string level) {
		if (Config.isSingleplayerModeActive) {
			Application.LoadLevel(level);	
		} else {
			currentPage = MenuPage.Lobby;
			NetworkManager.Instance.StartServer(level, port);
		}
	}
}
