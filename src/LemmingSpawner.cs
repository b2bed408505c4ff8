/*
 * Creates squire units at this object's position and gives each one the waypoint list and a team.
 * In a network session each spawn is an RPC to every peer carrying one allocated view ID, so every
 * copy of the unit shares that network identity; offline the unit is created directly. Test mode
 * spawns one unit every five seconds with random levels.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(NetworkView))]
public class LemmingSpawner : MonoBehaviour
{
	public bool testSpawns = false;
	
	public GameObject lemmingPrefab;
	public List<GameObject> waypoints;
	public int teamID;
	
	private float lastTestSpawnTime = 0;
	
	int numOfLanes = 1;
	
	private void Start()
	{
		// Half the length of the GUI's Lanes array is the lane count passed to GameState.canSpawn.
		numOfLanes = GameObject.Find ("GUI").GetComponent<Gui>().Lanes.Length / 2;
		networkView.stateSynchronization = NetworkStateSynchronization.Off;
	}
	
	private void Update()
	{
		if(Config.isTutorial) return;
		
		if(testSpawns && Time.time > lastTestSpawnTime + 5.0f)
		{
			lastTestSpawnTime = Time.time;
			
			DoSpawnLemmingNetwork(teamID);
		}
	}
	
	private void DoSpawnLemmingNetwork(int teamID)
	{
		if(Network.isClient || Network.isServer)
		{
			networkView.RPC("SpawnLemmingNetwork", RPCMode.All, Network.AllocateViewID(), teamID);
		}
		else
		{
			__doSpawnLemming(teamID);
		}
	}
	
	public void SpawnLemming()
	{
		if(GameState.canSpawn(numOfLanes)) {
			// A client spends energyB; a server or offline game spends energyA.
			if (!Network.isClient)
			{
				GameState.lastSpawnTime = Time.time;
				GameState.energyA -= Config.cost_Squire;
				DoSpawnLemmingNetwork(teamID);
			}
			else
			{
				GameState.lastSpawnTime = Time.time;
				GameState.energyB -= Config.cost_Squire;
				DoSpawnLemmingNetwork(teamID);
			}
		}
	}
	
	public GameObject __doSpawnLemming(int teamID)
	{
		if(testSpawns)
		{
			LemmingController c = lemmingPrefab.GetComponent<LemmingController>();
			// The prefab itself is changed, so the next Instantiate copies these random levels
			// from 0 to 3.
			c.TestWeapon = Random.Range(0,4);
			c.TestResistance = Random.Range(0,4);
		}
		
		GameObject newLemming = Instantiate(lemmingPrefab, transform.position, transform.rotation) as GameObject;
		LemmingController lemmingController = newLemming.GetComponent<LemmingController>();
		
		lemmingController.teamID = teamID;
		lemmingController.InitializePath(waypoints);
		
		if(teamID == 1)GameState.squiresA++;
		if(teamID == 2)GameState.squiresB++;
		return newLemming;
	}
	
	[RPC] 
	public void SpawnLemmingNetwork(NetworkViewID lemmingViewID, int teamID)
	{
		GameObject lemmingObject = __doSpawnLemming(teamID);
		lemmingObject.networkView.viewID = lemmingViewID;
	}

}
