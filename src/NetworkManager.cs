using UnityEngine;

public class NetworkManager : MonoBehaviour {
	public static NetworkManager Instance;
	
	private string level;
	
	// The first manager survives scene loads; the copy that comes with a later menu load removes itself.
	void Awake() {
		if (Instance != null) {
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}
	
	public void StartServer(string level, int port) {
		this.level = level;
		Network.InitializeServer(1, port, false);
	}
	
	public void ConnectToServer(string ip, int port) {
		Network.Connect(ip, port);
	}
	
	public void Disconnect() {
		Network.Disconnect();
	}
	
	// Once a player joins, both peers load the level the host chose.
	void OnPlayerConnected(NetworkPlayer player) {
		networkView.RPC("LoadNetworkLevel", RPCMode.All, level);
	}
	
	[RPC]
	void LoadNetworkLevel(string level) {
		Application.LoadLevel(level);
	}
}
