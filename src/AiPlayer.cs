/*
 * Drives the computer opponent in single-player mode. Start gathers this side's team-2 spawners
 * and builds a fixed script of steps. Update fires a tick every Config.SecondsPerTick real
 * seconds. Each tick first tries the current step and then adds Config.energyPerTick credits. A
 * step that returns false is retried on the next tick, so the script waits until enough credits
 * have built up.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AiPlayer : MonoBehaviour {
	
	/// <summary>
	/// Real time of the last tick. Starting at zero makes the first tick fire once SecondsPerTick
	/// seconds have passed since startup.
	/// </summary>
	private float last_update=0;
	/// <summary>
	/// Index into ai_commands of the step to try next; it only advances when that step returns
	/// true.
	/// </summary>
	private int state;
	private int credits;
	private CommandDelegate[] ai_commands;
	/// <summary>
	/// The squire most recently spawned by spawn_player. Every upgrade step acts on it, and each
	/// new spawn replaces it.
	/// </summary>
	private LemmingController currentLemming;
	private List<LemmingSpawner> spawner;
	
	void Start () {
		//setup the commands
		ai_commands = new CommandDelegate[] {
			this.spawn_player,
			this.upgrade_weapon,
			this.upgrade_weapon,
			this.upgrade_weapon,
			this.upgrade_resistance,
			this.upgrade_resistance,
			this.upgrade_resistance,
			this.upgrade_to_brave,
		};
		// Copied into a list so the lane scan runs once and Count is available for the squire cap.
		spawner = new List<LemmingSpawner>(get_my_spawner());
		
		Debug.Log("Enable AI");
		

	}
	
	
	void Update () {
		if (!Config.isSingleplayerModeActive)  {
			return; 
		}
		if (Time.realtimeSinceStartup - last_update > Config.SecondsPerTick) {
			Debug.Log("GameState.squiresB -> "+GameState.squiresB);
			last_update = Time.realtimeSinceStartup;
			// The action runs before credits are added. With the Config defaults (squire cost 2, 1
			// credit per tick), the first two ticks fail to spawn and the third succeeds.
			perform_action();
			generate_credit();
		}
	}
	void generate_credit() {
		credits += Config.energyPerTick;
	}
	void perform_action() {
		CommandDelegate f = ai_commands[state];
		//execute
		if (f()) {
			Debug.Log("Action performed...");
			// After the last entry the modulo wraps back to spawning. One cycle is a spawn, three
			// weapon steps, three resistance steps and one brave step.
			state = (state+1) % ai_commands.Length;
		}
	}
	
	//##################### AI Functions ####################
	private IEnumerable<LemmingSpawner> get_my_spawner() {
		Gui gui = GameObject.Find("GUI").GetComponent<Gui>();
		foreach (Transform lane in gui.Lanes) {
			LemmingSpawner spawner = lane.GetComponentInChildren<LemmingSpawner>();
			if (spawner.teamID != 2)
				continue;
			yield return spawner;
		}
	}
	private LemmingSpawner get_random_spawner() {
		// An empty list throws here.
		return spawner[Random.Range(0, spawner.Count)];
	}
	private LemmingController get_lemming_controller() {
		return currentLemming;
	}
	
	//##################### Commands for AI ####################
	private bool canCreateSquire() {
		// The cap scales with lane count: with maxSquires 3 and two AI spawners, up to six
		// squires.
		return credits >= Config.cost_Squire && GameState.squiresB < Config.maxSquires * spawner.Count;
	}
	
	private bool spawn_player() {
		if (canCreateSquire()) {
			Debug.Log("Create Squire");
			LemmingSpawner spawner = get_random_spawner();
			GameObject lemming = spawner.__doSpawnLemming(2);
			currentLemming = lemming.GetComponent<LemmingController>();
			credits -= Config.cost_Squire;
			return true;
		}
		return false;
	}
	private bool upgrade_weapon() {
		if (credits >= Config.cost_weapon_1) {
			Debug.Log("Upgrade weapon");
			LemmingController lemming = get_lemming_controller();
			if (lemming == null) {
				Debug.Log("NPE!!!!");
				// With no squire to upgrade, the step counts as done so the script moves on
				// instead of stalling.
				return true;
			}
			// Credits are charged only when the controller accepts the upgrade; a refusal keeps
			// this step for the next tick.
			if (lemming.UpgradeWeapon()) {
				credits -= Config.cost_weapon_1;
				return true;
			}
			return false;
		}
		return false;
	}
	private bool upgrade_resistance() {
		if (credits >= Config.cost_armor_1) {
			Debug.Log("Upgrade resistance");
			LemmingController lemming = get_lemming_controller () ;
			if (lemming == null) {
				return true;
			}
			if (lemming.UpgradeResistance()) {
				credits -= Config.cost_armor_1;
				return true;
			}
			return false;
		}
		return false;
	}
	private bool upgrade_to_shy() {
		if (credits >= Config.cost_skill_deff) {
			Debug.Log("Upgrade to shy");
			LemmingController lemming = get_lemming_controller () ;
			lemming.specialAbility = LemmingController.Ability.Shy;
			credits -= Config.cost_skill_deff;
			return true;
		}
		return false;
	}
	private bool upgrade_to_brave() {
		if (credits >= Config.cost_skill_off) {
			Debug.Log("Upgrade to brave");
			LemmingController lemming = get_lemming_controller () ;
			lemming.specialAbility = LemmingController.Ability.Brave;
			credits -= Config.cost_skill_off;
			return true;
		}
		return false;
	}
	private bool upgrade_to_cleric() {
		if (credits >= Config.cost_skill_collect) {
			Debug.Log("Upgrade to cleric");
			LemmingController lemming = get_lemming_controller() ;
			lemming.specialAbility = LemmingController.Ability.Cleric;
			credits -= Config.cost_skill_collect;
			return true;
		}
		return false;
	}
	
	private bool exec_nop() {
		return true;
	}
	
}
