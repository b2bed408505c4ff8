/*
 * Drives one squire unit as it walks a waypoint path, stops behind allies, fights enemy units on
 * trigger contact, costs the opposing team points as it progresses, and dies on reaching the
 * path's end. Each FixedUpdate first charges path progress, then moves the unit unless it is
 * stunned or blocked, then checks for a pending death. Upgrades and ability changes spend energy
 * from GameState; in a network session they go out as RPCs, and offline they are applied locally.
 * Health, damage and sound changes go out through BroadcastMessage, and model changes go through
 * the LemmingVisual on the same object. InitializePath has to be called before the first physics
 * step, because progress is computed from the waypoint list.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(LemmingVisual))]
[RequireComponent(typeof(NetworkView))]
public class LemmingController : MonoBehaviour
{
	/// <summary>
	/// Starting weapon and resistance levels, copied into currentWeapon and currentResistance in
	/// Start.
	/// </summary>
	public int TestWeapon;
	public int TestResistance;
	
	/// <summary>
	/// Counts death signals. Offline, one is enough for CheckDie to destroy the unit; in a network
	/// session the owner waits for two, gathered from local Die calls and incoming CanDie RPCs.
	/// </summary>
	public int canDie;
	
	public NetworkPlayer owner;
	
	public int maxHitPoints = 6;
	/// <summary>
	/// Setting the value broadcasts the change as ShowDamage (negative for damage), clamps at zero
	/// and calls Die, then broadcasts the health fraction; e.g. with max 6, going from 6 to 4 sends
	/// -2 and then 4/6 ≈ 0.67.
	/// </summary>
	public int HitPoints
	{
		get
		{
			return hitPoints;
		}
		private set
		{
			BroadcastMessage("ShowDamage", value - hitPoints, SendMessageOptions.DontRequireReceiver);
			
			if(value <= 0)
			{
				hitPoints = 0;
				Die();
			}
			else {
				hitPoints = value;
			}
			
			BroadcastMessage("UpdateHealth", hitPoints / (float)maxHitPoints, SendMessageOptions.DontRequireReceiver);
		}
	}
	private int hitPoints;
	private LemmingVisual visualController;
	
	public int currentWeapon{set;get;}
	public int currentResistance{set;get;}
	
	/// <summary>
	/// Can leave Standard only once, because SetAbilityRPC ignores changes from any other value.
	/// </summary>
	public Ability specialAbility{set;get;}
	public enum Ability
	{
		Standard,
		Shy,
		Cleric,
		Brave
	}
	
	
	private void Start()
	{
		currentWeapon = TestWeapon;
		currentResistance = TestResistance;
		specialAbility = Ability.Standard;
		
		// Set on the field directly, so no ShowDamage or UpdateHealth broadcast fires at spawn.
		hitPoints = maxHitPoints;
		
		animation["Walk"].speed = 4.0f;
		visualController = gameObject.GetComponent<LemmingVisual>();
		
		BroadcastMessage("PlaySound", "spawn", SendMessageOptions.DontRequireReceiver);
	}
	
	public int speed = 1;
	
	/// <summary>
	/// Number of battles fought; each one reveals one more upgrade on the model (1 weapon, 2 armor,
	/// 3 ability).
	/// </summary>
	public int enemyKnowledge = 0;
	
	// time stunned after hited by an enemy
	public float stunTime = 2.0f;
	// the remaining time of stunning
	private float continueWalkingTime = 0.0f;
	
	/// <summary>
	/// Set while touching a same-team unit that is further along the path; movement pauses until
	/// OnTriggerExit clears it.
	/// </summary>
	private GameObject collidingAlly = null;
	
	public int teamID = 1;
	
	/// <summary>
	/// Largest hit taken while armored; TakeDamage subtracts it together with the incoming damage.
	/// </summary>
	public int damageAbsorbed = 0;
	


	
	private List<GameObject> waypoints;
	/// <summary>
	/// Index of the waypoint being walked toward; each Waypoint trigger advances it by one.
	/// </summary>
	private int targetWaypointIdx;
	/// <summary>
	/// Unit direction toward the target waypoint. Only NextWaypoint sets it, so the unit does not
	/// move until its first Waypoint trigger.
	/// </summary>
	private Vector3 walkVector;
	
	
	/// <summary>
	/// Highest conquerPoints threshold already charged; -1 means none yet.
	/// </summary>
	private float lastScoreDist = -1.0f;

	/*
	 *  FixedUpdate() is called once per physics step.
	 */
	private void FixedUpdate()
	{
		// Scoring runs before movement, and it also runs while the unit is stunned or blocked.
		DecreasePlayerPoints(DeterminePathProgress());
		
		if(Time.time >= continueWalkingTime && collidingAlly == null)
		{	
			// resume walking after stunning is over
			if(!animation.isPlaying)
			{
				animation.Play("Walk");
			}
			
			// Speed is in world units per second, scaled by the fixed timestep.
			transform.Translate(walkVector * speed * Time.fixedDeltaTime, Space.World);
		}
		
		// Checked every step, so a death counted by an incoming CanDie RPC is acted on.
		CheckDie();
	}
	
	/*
	 * Upgrade the lemmings weapon, consumes energy
	 * returns true if upgraded successfully, false otherwise
	 */
	public bool UpgradeWeapon()
	{
		// The energy pool follows teamID (1 uses energyA, any other value energyB) and the price
		// follows the current level; level 3 or above falls to default and returns false without
		// spending.
		int oldWeapon = currentWeapon;
		if(teamID == 1)
		{
			switch(currentWeapon){
			case 0:
				if(GameState.energyA >= Config.cost_weapon_1){
					DoUpgradeWeaponRPC();
					GameState.energyA -= Config.cost_weapon_1;
				}
				break;
			case 1:
				if(GameState.energyA >= Config.cost_weapon_2){
					DoUpgradeWeaponRPC();
					GameState.energyA -= Config.cost_weapon_2;
				}
				break;
			case 2:
				if(GameState.energyA >= Config.cost_weapon_3){
					DoUpgradeWeaponRPC();
					GameState.energyA -= Config.cost_weapon_3;
				}
				break;
			default:
				return false;
			}
		}
		else
		{
			switch(currentWeapon){
			case 0:
				if(GameState.energyB >= Config.cost_weapon_1){
					DoUpgradeWeaponRPC();
					GameState.energyB -= Config.cost_weapon_1;
				}
				break;
			case 1:
				if(GameState.energyB >= Config.cost_weapon_2){
					DoUpgradeWeaponRPC();
					GameState.energyB -= Config.cost_weapon_2;
				}
				break;
			case 2:
				if(GameState.energyB >= Config.cost_weapon_3){
					DoUpgradeWeaponRPC();
					GameState.energyB -= Config.cost_weapon_3;
				}
				break;
			default:
				return false;
			}
		}
		
		// When energy was short, no increment was requested, so the level is unchanged and the
		// method returns false.
		if(currentWeapon == oldWeapon)
		{
			return false;
		}
		SetVisualWeapon();
		return true;
	}

	
	private void DoUpgradeWeaponRPC()
	{
		// In a session the increment is sent as an RPC to every peer, this one included; offline
		// it is applied directly.
		if(Network.isClient || Network.isServer)
		{
			networkView.RPC("UpgradeWeaponRPC", RPCMode.All);
		}
		else
		{
			UpgradeWeaponRPC();
		}
	
	}
	
	
	/*
	 * Incrase the lemmings RD, consumes energy
	 * returns true if upgraded successfully, false otherwise
	 */
	public bool UpgradeResistance()
	{
		// Same pricing and energy rules as UpgradeWeapon, using the armor costs.
		int oldResistance = currentResistance;
		
		if(teamID == 1)
		{

			switch(currentResistance){
			case 0:
				if(GameState.energyA >= Config.cost_armor_1){
					DoUpgradeResistanceRPC();
					GameState.energyA -= Config.cost_armor_1;
				}
				break;
			case 1:
				if(GameState.energyA >= Config.cost_armor_2){
					DoUpgradeResistanceRPC();
					GameState.energyA -= Config.cost_armor_2;
				}
				break;
			case 2:
				if(GameState.energyA >= Config.cost_armor_3){
					DoUpgradeResistanceRPC();
					GameState.energyA -= Config.cost_armor_3;
				}
				break;
			default:
				return false;
			}
		}
		else
		{	
			switch(currentResistance){
			case 0:
				if(GameState.energyB >= Config.cost_armor_1){
					DoUpgradeResistanceRPC();
					GameState.energyB -= Config.cost_armor_1;
				}
				break;
			case 1:
				if(GameState.energyB >= Config.cost_armor_2){
					DoUpgradeResistanceRPC();
					GameState.energyB -= Config.cost_armor_2;
				}
				break;
			case 2:
				if(GameState.energyB >= Config.cost_armor_3){
					DoUpgradeResistanceRPC();
					GameState.energyB -= Config.cost_armor_3;
				}
				break;
			default:
				return false;
			}		
		}
		
		if(currentResistance == oldResistance)
		{
			return false;
		}
		SetVisualArmor();
		return true;
	}

	private void DoUpgradeResistanceRPC()
	{
		if(Network.isClient || Network.isServer)
		{
			networkView.RPC("UpgradeResistanceRPC", RPCMode.All);
		}
		else
		{
			UpgradeResistanceRPC();
		}
	}

	
	
	/*
	 * changes the special ability, consumes energy
	 * returns true if upgraded successfully, false otherwise
	 */
	public bool SetAbility(Ability ability)
	{
		// The energy pool is chosen by network role here, not by teamID: a server or offline game
		// spends energyA and a client spends energyB. The price is keyed by the current ability,
		// and a current Brave ability falls to default and returns false.
		if(!Network.isClient)
		{	
			switch(specialAbility){
			case Ability.Standard:
				if(GameState.energyA >= Config.cost_skill_deff){
					DoSetAbilityRPC((int)ability);
					GameState.energyA -= Config.cost_skill_deff;
				}
				break;
			case Ability.Shy:
				if(GameState.energyA >= Config.cost_skill_collect){
					DoSetAbilityRPC((int)ability);
					GameState.energyA -= Config.cost_skill_collect;
				}
				break;
			case Ability.Cleric:
				if(GameState.energyA >= Config.cost_skill_off){
					DoSetAbilityRPC((int)ability);
					GameState.energyA -= Config.cost_skill_off;
				}
				break;
			default:
				return false;
			}	
		}
		else
		{
			switch(specialAbility){
			case Ability.Standard:
				if(GameState.energyB >= Config.cost_skill_deff){
					DoSetAbilityRPC((int)ability);
					GameState.energyB -= Config.cost_skill_deff;
				}
				break;
			case Ability.Shy:
				if(GameState.energyB >= Config.cost_skill_collect){
					DoSetAbilityRPC((int)ability);
					GameState.energyB -= Config.cost_skill_collect;
				}
				break;
			case Ability.Cleric:
				if(GameState.energyB >= Config.cost_skill_off){
					DoSetAbilityRPC((int)ability);
					GameState.energyB -= Config.cost_skill_off;
				}
				break;
			default:
				return false;
			}				
		}
		
		// Returns true only if the ability already equals the requested one when this check runs.
		if(specialAbility != ability)
		{
			return false;
		}
		SetVisualToAbility((int)ability);
		return true;
	}
	
	private void DoSetAbilityRPC(int abilityID)
	{
		if(Network.isClient || Network.isServer)
		{
			networkView.RPC("SetAbilityRPC", RPCMode.All, abilityID);
		}
		else
		{
			SetAbilityRPC(abilityID);
		}
	}

	
	/*
	 * Sets the path the lemming should take.
	 * Also means the lemming should spawn.
	 */
	public void InitializePath(List<GameObject> waypoints)
	{
		// A second call only logs a warning; the new list replaces the old one and the target
		// resets to index 0.
		if(this.waypoints != null)
		{
			Debug.LogWarning("Overriding an already set lemming path.");
		}
		
		this.waypoints = waypoints;
		targetWaypointIdx = 0;
	}
	
	/*
	 * Changes the look of the model to show the ability.
	 */
	public void SetVisualToAbility(int abilityID)
	{
		// Standard has no case, so the model is left unchanged.
		switch(abilityID)
		{
		case (int)Ability.Shy:
			visualController.Shrink();
			break;
		case (int)Ability.Cleric:
			visualController.SetParticles(true);
			break;
		case (int)Ability.Brave:
			visualController.Enlarge();
			break;
		}
	}
	
	
	private void SetVisualWeapon()
	{
		visualController.SetWeapon(currentWeapon);
	}
	
	private void SetVisualArmor()
	{
		visualController.SetResistance(currentResistance);
	}
	
	
	private void UpdateEnemyVisual()
	{
		// Values above 3 match no case, so later battles reveal nothing more.
		switch(enemyKnowledge)
		{
			case 1:
				UpdateEnemyWeapon();
				break;
			case 2:
				UpdateEnemyArmor();
				break;
			case 3:
				UpdateEnemySkill((int)specialAbility);
				break;
			default: break;
		}
	}
	
	private void UpdateEnemyWeapon()
	{
		visualController.SetWeapon(currentWeapon);
	}
	
	private void UpdateEnemyArmor()
	{
		visualController.SetResistance(currentResistance);
	}
	
	private void UpdateEnemySkill(int ability)
	{
		switch(ability)
		{
		case (int)Ability.Shy:
			visualController.Shrink();
			break;
		case (int)Ability.Cleric:
			visualController.SetParticles(true);
			break;
		case (int)Ability.Brave:
			visualController.Enlarge();
			break;
		}
	}
	
	
	[RPC]
	private void UpgradeWeaponRPC()
	{
		currentWeapon++;
	}
	
	[RPC]
	private void UpgradeResistanceRPC()
	{
		currentResistance++;
	}
	
	[RPC]
	private void SetAbilityRPC(int abilityID)
	{		
		// Only a Standard unit can take an ability, so the first change is the one that stays.
		if(specialAbility.Equals(Ability.Standard))
		{
			specialAbility = (Ability)abilityID;
		}
	}

	
	
	
	/*
	 * Fights the enemy: takes damage from its weapon (also checks RD)
	 */
	private void BattleWith(LemmingController enemy)
	{
		// Brave attackers double their weapon, and then a Shy defender caps it at 2; e.g. a Brave
		// level-3 weapon hits for 6, or for 2 against a Shy unit.
		int enemyWeapon = enemy.currentWeapon;
		
		if(enemy.specialAbility.Equals(Ability.Brave))
		{
			enemyWeapon *= 2;
		}
		if(specialAbility.Equals(Ability.Shy))
		{
			enemyWeapon = Mathf.Min(2, enemyWeapon);
		}
		
		// call PlaySound for sounds
		switch(enemy.currentWeapon)
		{
		// The sound follows the attacker's unmodified level, and level 0 has no case.
		case 1:
			BroadcastMessage("PlaySound", "hit01", SendMessageOptions.DontRequireReceiver);
			break;
		case 2:
			BroadcastMessage("PlaySound", "hit02", SendMessageOptions.DontRequireReceiver);
			break;			
		case 3:
			BroadcastMessage("PlaySound", "hitLaser", SendMessageOptions.DontRequireReceiver);
			break;	
		}

		// Only this unit takes damage here; the other unit handles its own side in its own
		// OnTriggerEnter.
		TakeDamage(enemyWeapon);
		++enemyKnowledge;
		UpdateEnemyVisual();
	}
	
	/*
	 * take some damage and reduce HP
	 */
	private void TakeDamage(int damage)
	{
		// Hit points are lost only when damage exceeds resistance minus damageAbsorbed; e.g.
		// resistance 1, nothing absorbed and damage 3 give -2, so the unit loses 2 hit points and
		// is stunned.
		int resultDMG = currentResistance - damageAbsorbed - damage;
		
		if(resultDMG < 0)
        {
            HitPoints += resultDMG;

            // the lemming should not continue walking for the stun time
            continueWalkingTime = Time.time + stunTime;
            // With the animation stopped, FixedUpdate restarts Walk once the stun ends, because it
            // only plays Walk when nothing is playing.
            animation.Stop();
        }
		else
		{
			BroadcastMessage("PlaySound", "hitNoDmg", SendMessageOptions.DontRequireReceiver);			
		}
		
		// lemmings with armor (no matter which)
		if(currentResistance > 0)
		{
			// absorb the highest damage taken so far
			damageAbsorbed = Mathf.Max(damageAbsorbed, damage);
		}
	}
	
	/*
	 * Determines the relative progress of the lemming on its path.
	 * Returns the traveled path as a fraction of the total path.
	 */
	public float DeterminePathProgress()
	{
		// Each segment before the target waypoint counts in full, and the segment ending at the
		// target counts the straight distance from its start to the unit; e.g. waypoints at 0, 10
		// and 30 on a line, target index 2 and the unit at 15 give (10 + 5) / 30 = 0.5.
		float traveledPath = 0.0f;
		float totalPath = 0.0f;
		
		for(int i=1; i<waypoints.Count; i++)
		{
			float pathLength = Vector3.Distance(waypoints[i-1].transform.position, waypoints[i].transform.position);
			totalPath += pathLength;
			
			if(i < targetWaypointIdx)
			{
				traveledPath += pathLength;
			}
			
			if(i == targetWaypointIdx)
			{
				traveledPath += Vector3.Distance(waypoints[i-1].transform.position, transform.position);
			}
		}
		
		return traveledPath/totalPath;
	}
	
	/*
	 * Makes the lemming navigate to the next waypoint.
	 */
	private void NextWaypoint()
	{
		++targetWaypointIdx;
		
		// Passing the last waypoint ends the walk at the base.
		if(targetWaypointIdx >= waypoints.Count)
		{
			ReachedBase();
		}
		else
		{
			// The direction is fixed from the unit's position at the moment of the trigger and
			// stays the same until the next waypoint.
			walkVector = Vector3.Normalize(waypoints[targetWaypointIdx].transform.position - transform.position);
			transform.LookAt(waypoints[targetWaypointIdx].transform);
		}
	}

	[RPC]
	public void CanDie()
	{
		++canDie;
	}
	
	private void Die()
	{
		Gui gui = GameObject.Find("GUI").GetComponent<Gui>();
		gui.ClearActiveLemming();
		
		// In a session, this local increment plus one from the other peer's CanDie RPC makes the
		// two the owner needs; offline, one is enough and CheckDie runs at once.
		++canDie;
		
		if(Network.isServer || Network.isClient)
		{
			networkView.RPC("CanDie", RPCMode.Others);
		}
		else 
		{
			CheckDie();
		}
		
	}
	
	private void CheckDie()
	{
		// With no session, or no NetworkManager instance, the unit is destroyed locally after one
		// signal; otherwise only the owning peer destroys it across the network, after two. In
		// both cases the team's squire count drops first.
		if((!Network.isServer && !Network.isClient) || null == NetworkManager.Instance)
		{
			if(canDie >= 1)
			{	
				if(teamID == 1)
					GameState.squiresA--;
				else GameState.squiresB--;
				
				Destroy(gameObject);
			}
		}
		else
		{
			if(gameObject.networkView.isMine && canDie >= 2)
			{
				if(teamID == 1)
					GameState.squiresA--;
				else GameState.squiresB--;
				
				Network.Destroy(gameObject);
			}
		}
		
	}
	
	private void ReachedBase()
	{
		// 3 - teamID maps team 1 to 2 and team 2 to 1, so the opposing side loses
		// baseReachedPoints, multiplied for a Cleric.
		GameState.Instance.DecPlayerPoints(3 - teamID, Config.baseReachedPoints *
			(specialAbility.Equals(Ability.Cleric) ? Config.ClericMultiplier : 1));
		Die();
	}
	
	private void DecreasePlayerPoints(float distanceFraction)
	{
		float scoreDist = -1.0f;
		// Picks the largest threshold strictly below the current progress; e.g. keys 0.25, 0.5 and
		// 0.75 with progress 0.6 give 0.5.
		foreach(float pathFraction in Config.conquerPoints.Keys)
		{
			if(distanceFraction > pathFraction)
			{
				scoreDist = Mathf.Max(scoreDist, pathFraction);
			}
		}
		
		// Each threshold is charged once, and if several are passed within one step, only the
		// highest counts. The points come off the opposing team's score.
		if(scoreDist > lastScoreDist)
		{
			int scorePoints = 0;
			Config.conquerPoints.TryGetValue(scoreDist, out scorePoints);
			lastScoreDist = scoreDist;
			if(specialAbility.Equals(Ability.Cleric))
			{
				scorePoints *= Config.ClericMultiplier;
			}
			
			if(teamID == 1)
			{
				GameState.scoreB -= scorePoints;
			}
			else
			{
				GameState.scoreA -= scorePoints;
			}
		}
	}

	
	/// <summary>
	/// Position and rotation have to be read in the same order they are written, and the receiving
	/// side overwrites its transform with no smoothing.
	/// </summary>
	private void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		if(stream.isWriting)
		{			
			Vector3 position = transform.position;
			Quaternion rotation = transform.rotation;
			
			stream.Serialize(ref position);
			stream.Serialize(ref rotation);
		}
		else
		{				
			Vector3 position = Vector3.zero;
			Quaternion rotation = Quaternion.identity;
			
			stream.Serialize(ref position);	
			stream.Serialize(ref rotation);	
			
			transform.position = position;
			transform.rotation = rotation;
		}
	}
	
	
	

	
	private void OnTriggerEnter(Collider collider) {
		
		string colliderTag = collider.tag;
		if(colliderTag == "Lemming") {
			
			LemmingController enemy = collider.gameObject.GetComponent<LemmingController>();
			
			// check if the enemy is in the same team and see if they are close
			if(teamID == enemy.teamID && (Time.time >= continueWalkingTime)) {
				
				float thisDist = DeterminePathProgress();
				float otherDist = enemy.DeterminePathProgress();
				
				// this lemming stops behind an ally that is further ahead
				if(otherDist > thisDist) {
					
					
					collidingAlly = collider.gameObject;
					animation.Stop();
				}
			}
			// battle
			else if(teamID != enemy.teamID) {
				// Units of different teams battle on contact; same-team contact while stunned does
				// nothing.
				BattleWith(enemy);
			}
		}
		else if(colliderTag == "Waypoint"){
			// Any Waypoint trigger advances the target by one, whichever waypoint it belongs to.
			NextWaypoint();
		}
	}
	
	private void OnTriggerExit(Collider collider) {
		// Only leaving the ally that blocked movement releases it; leaving other units has no
		// effect.
		if(collidingAlly == collider.gameObject) {
			collidingAlly = null;
		}
	}
	
}
