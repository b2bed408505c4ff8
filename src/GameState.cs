using UnityEngine;

public class GameState : MonoBehaviour {
	public static GameState Instance;
	
	public static int scoreA, scoreB;
	public static int energyA, energyB;
	public static int squiresA, squiresB;
	public static float lastSpawnTime;
	
	private float lastTick;
	
	// Every level starts with full scores and no energy or squires.
	void Awake() {
		Instance = this;
		scoreA = scoreB = Config.startScore;
		energyA = energyB = 0;
		squiresA = squiresB = 0;
		lastTick = Time.time;
	}
	
	void Update() {
		if (Time.time - lastTick >= Config.SecondsPerTick) {
			lastTick += Config.SecondsPerTick;
			energyA += Config.energyPerTick;
			energyB += Config.energyPerTick;
		}
	}
	
	/// <summary>
	/// The local side (B for a client, else A) can pay a squire, is under its cap and the spawn delay has passed.
	/// </summary>
	public static bool canSpawn(int numOfLanes) {
		int energy = Network.isClient ? energyB : energyA;
		int squires = Network.isClient ? squiresB : squiresA;
		return energy >= Config.cost_Squire && squires < Config.maxSquires * numOfLanes
			&& Time.time - lastSpawnTime >= Config.spawnDelay;
	}
	
	// Team 1 is A, team 2 is B.
	public void DecPlayerPoints(int team, int points) {
		if (team == 1) scoreA -= points;
		if (team == 2) scoreB -= points;
	}
}
