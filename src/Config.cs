/*
 * Game-wide tuning values held in static fields, so they are read without an instance and kept
 * across scene loads. The menu sets the two mode flags, and the AI reads the tick, energy and cost
 * values.
 */
using UnityEngine;
using System.Collections.Generic;

public class Config : MonoBehaviour {
	public static int startScore = 500; 
	public static int maxSquires = 3;
	public static int energyPerTick = 1; 
	/// <summary>
	/// Whole seconds; AiPlayer compares it with elapsed real time to pace its ticks.
	/// </summary>
	public static int SecondsPerTick = 2;
	public static int ClericMultiplier = 2;
	
	//Pricing credits
	public static int cost_Squire = 2;
	public static float spawnDelay = 1.0f;
	public static int cost_weapon_1 = 1;
	public static int cost_weapon_2 = 1;
	public static int cost_weapon_3 = 1;
		
	public static int cost_armor_1 = 1;
	public static int cost_armor_2 = 1;
	public static int cost_armor_3 = 1;
	
	public static int cost_skill_off = 1;
	public static int cost_skill_deff = 1;
	public static int cost_skill_collect = 1;

	public static bool isSingleplayerModeActive = false;
	public static bool isTutorial = false;
	
	//Points config
	public static Dictionary<float,int> conquerPoints = new Dictionary<float, int>() {{0.50f,0},{0.75f,1},{0.95f,2}};
	public static int baseReachedPoints = 20;

}
