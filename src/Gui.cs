/*
 * Draws the in-game HUD and handles mouse selection of lemmings for a networked two-team match.
 * Update raycasts on left-button hold to pick a lemming, and records it as the active lemming with
 * a friendly or enemy overlay mode. OnGUI then draws the top bar with scores, energy and squires,
 * the overlay for that lemming, and one spawn button per own lane. The host (not a client) plays
 * team 1 with red textures, and a client plays team 2 with blue ones. Upgrade and spawn actions
 * are passed on to the lemming's LemmingController and the lane's LemmingSpawner.
 */
using System;
using UnityEngine;
using System.Linq;

public class Gui : MonoBehaviour {
    
    // Set Camera in Editor
    public Camera camera;
    
    // Lane markers
    public Transform[] Lanes;
    
    // Overlay Textures
    private enum Overlay { None, Friendly, Enemy };
    public Texture2D OverlayTexture_1;
    public Texture2D OverlayTexture_2;
    public Texture2D TextFrameRedTexture;
    public Texture2D TextFrameBlueTexture;
    public Texture2D FlashTexture;
    public Texture2D SquireTexture;
    public Texture2D BoxTexture;
    public Texture2D BoxTextureActive;
    public Texture2D BoxTextureHover;
    /// <summary>
    /// Holds an Overlay value cast to int, read by the switch in OnGUI to pick which overlay to
    /// draw.
    /// </summary>
    private int currentOverlay;
    
    // Spawn Area Textures
    public Texture2D ButtonTextureRed;
    public Texture2D ButtonActiveTextureRed;
    public Texture2D ButtonHoverTextureRed;
    public Texture2D ButtonTextureBlue;
    public Texture2D ButtonActiveTextureBlue;
    public Texture2D ButtonHoverTextureBlue;
    
    // Upgrade Textures
    public Texture2D[] Weapon;
    public Texture2D[] Resistance;
    public Texture2D[] Skill;
    
    // Enemy Upgrade Textures
    public Texture2D[] EnemyWeapon;
    public Texture2D[] EnemyResistance;
    public Texture2D[] EnemySkill;
    
    // GUI Styles
    private GUIStyle myStyle;
    private GUIStyle myStyleBig;
    private GUIStyle myButtonStyle;
    private GUIStyle myBoxButtonStyle;
    private GUIStyle myBoxButtonDisStyle;
    private GUIStyle myIconButtonStyle;
    public GUIStyle myQuitButtonStyle;
    
    // Special String
    public string playerSquires;
    
    // Last spawn time
    private float lastSpawnTime;
    
    // Singleton
    private static Gui instance;
    
    // Currently selected lemming
    public GameObject activeLemming { get; private set; }
    
    // Called when script is initialized
    private void Start()
    {
        // Plain text style for the energy and squire counters.
        myStyle = new GUIStyle();
        myStyle.alignment = TextAnchor.MiddleLeft;
        myStyle.normal.textColor = Color.white;
        myStyle.fontSize = 16;
        
        // Larger bold style for the two score labels.
        myStyleBig = new GUIStyle();
        myStyleBig.alignment = TextAnchor.MiddleLeft;
        myStyleBig.normal.textColor = Color.white;
        myStyleBig.fontSize = 20;
        myStyleBig.fontStyle = FontStyle.Bold;
        
        myButtonStyle = new GUIStyle();
        // The host gets red spawn buttons and a client gets blue ones, matching the colour of its
        // own frame drawn at the left in OnGUI.
        if (!Network.isClient) {
            myButtonStyle.normal.background = ButtonTextureRed;
            myButtonStyle.onNormal.background = ButtonTextureRed;
            myButtonStyle.onHover.background = ButtonHoverTextureRed;
            myButtonStyle.hover.background = ButtonHoverTextureRed;
            myButtonStyle.onActive.background = ButtonActiveTextureRed;
            myButtonStyle.active.background = ButtonActiveTextureRed;
        }
        else {
            myButtonStyle.normal.background = ButtonTextureBlue;
            myButtonStyle.onNormal.background = ButtonTextureBlue;
            myButtonStyle.onHover.background = ButtonHoverTextureBlue;
            myButtonStyle.hover.background = ButtonHoverTextureBlue;
            myButtonStyle.onActive.background = ButtonActiveTextureBlue;
            myButtonStyle.active.background = ButtonActiveTextureBlue;
        }
        
        // No background, so icon buttons show only their texture content.
        myIconButtonStyle = new GUIStyle();
        myIconButtonStyle.normal.background = null;
        
        myBoxButtonStyle = new GUIStyle();
        myBoxButtonStyle.onNormal.background = BoxTexture;
        myBoxButtonStyle.normal.background = BoxTexture;
        myBoxButtonStyle.onActive.background = BoxTextureActive;
        myBoxButtonStyle.active.background = BoxTextureActive;
        myBoxButtonStyle.onHover.background = BoxTextureHover;
        myBoxButtonStyle.hover.background = BoxTextureHover;
        
        // Every state uses the same BoxTexture, so these boxes give no hover or press feedback and
        // read as disabled.
        myBoxButtonDisStyle = new GUIStyle();
        myBoxButtonDisStyle.onNormal.background = BoxTexture;
        myBoxButtonDisStyle.normal.background = BoxTexture;
        myBoxButtonDisStyle.onActive.background = BoxTexture;
        myBoxButtonDisStyle.active.background = BoxTexture;
        myBoxButtonDisStyle.onHover.background = BoxTexture;
        myBoxButtonDisStyle.hover.background = BoxTexture;
    }
    
    // Called once per frame
    private void Update(){
        
        // In tutorial mode no clicks are handled here and the overlay keeps its current state.
        if (Config.isTutorial) {
            return;   
        }
            
        // Check left mouse button
        if (Input.GetMouseButton(0)) {
            // GetMouseButton reports the held state, so while the button stays down a raycast runs
            // every frame and follows the cursor onto other lemmings.
            CheckClick();
        }
        
        // Check right mouse button
        if (Input.GetMouseButton(1)) {
            // Right click hides the overlay but leaves activeLemming set; clicking the same
            // lemming again brings the overlay back.
            currentOverlay = (int)Overlay.None;
        }
    }
    
    /// <summary>
    /// Resets both the overlay mode and the selection, so neither overlay can draw a lemming that
    /// has been removed.
    /// </summary>
    public void ClearActiveLemming() {
        Debug.Log("Clear");
        currentOverlay = (int)Overlay.None;
        activeLemming = null;
    }
    
    // Checks if the user has clicked on a lemming
    private void CheckClick() {
        RaycastHit hit;
        Ray ray = camera.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out hit)) {
            // Uses the root object so a click on any child collider still selects the whole
            // lemming.
            GameObject go = hit.collider.transform.root.gameObject;
            
            if (go.tag == "Lemming") {
                LemmingController lc = go.GetComponent<LemmingController>();
                
                // The host (not a client) owns team 1 and a client (not a server) owns team 2.
                // When neither flag is set, both teams count as friendly.
                if ((!Network.isClient && lc.teamID == 1) || (!Network.isServer && lc.teamID == 2)) {
                    ClickMy(go);
                }
                else {
                    ClickEnemy(go);
                }
            }
        }
    }
    
    // Called if a friendly lemming has been clicked
    private void ClickMy(GameObject lemming) {
        activeLemming = lemming;
        currentOverlay = (int)Overlay.Friendly;
    }
    
    // Called if an enemy lemming has been clicked
    private void ClickEnemy(GameObject lemming) {
        activeLemming = lemming;
        currentOverlay = (int)Overlay.Enemy;
    }
    
    // Resizes a set of UI-Elements to ensure scalability
    Vector2 GetScaleSize(Vector2 tex, Vector2 frame) {
        // With frame (Screen.width, 10) as passed from OnGUI, this value is 10 / 10 = 1.
        float frameYDivFrameX = frame.y / Mathf.Max(frame.y, 1);
        float texYDivTexX = tex.y / Mathf.Max(tex.x, 1);
        float whatToMul = 0;

        // Picks one axis to fit. Example: a 1024x128 texture on a 1920-wide screen gives 0.125 <
        // 1, so the factor is 1920 / 1024 = 1.875, and the result is 1920x240, filling the screen
        // width.
        if (texYDivTexX < frameYDivFrameX)
        {
            whatToMul = frame.x / Mathf.Max(tex.x, 1);
        }
        else
        {
            // Taller textures are scaled so their height matches frame.y instead.
            whatToMul = frame.y / Mathf.Max(tex.y, 1);
        }

        // Results are truncated to whole pixels and kept at least 1, so a tiny or zero-sized
        // texture never produces an empty rect.
        tex.y = (int)Mathf.Max(tex.y * whatToMul, 1);
        tex.x = (int)Mathf.Max(tex.x * whatToMul, 1);
        return tex;
    }
    
    // Called for rendering and handling GUI events
    private void OnGUI() {
        
        // GUI.Button returns true only on the click event, even though OnGUI can run several times
        // per frame. The connection is closed before the Menu scene loads.
        if (GUI.Button(new Rect(Screen.width/2 - 50, 10, 100, 40), "End Game", myQuitButtonStyle)) {
            NetworkManager.Instance.Disconnect();
            Application.LoadLevel("Menu");
        }
        
        // Draw skill window
        Vector2 newSize = GetScaleSize(new Vector2(OverlayTexture_1.width,OverlayTexture_1.height),new Vector2(Screen.width,10));
        // Each side sees its own colour frame at the left and the opponent's at the right.
        if(!Network.isClient)
        {
            GUI.DrawTexture(new Rect( 0,0, newSize.x, newSize.y), OverlayTexture_1);
            GUI.DrawTexture(new Rect(5f, 5f, 70, 40), TextFrameRedTexture);
            GUI.DrawTexture(new Rect(5f, 40, 30, 60), FlashTexture);
            GUI.DrawTexture(new Rect(88f, 8f, 30, 30), SquireTexture);
            GUI.DrawTexture(new Rect(Screen.width - 80, 5f, 70, 40), TextFrameBlueTexture);
        }
        else
        {
            // The client uses the second overlay texture with the frame colours swapped.
            GUI.DrawTexture(new Rect( 0,0, newSize.x, newSize.y), OverlayTexture_2);
            GUI.DrawTexture(new Rect(5f, 5f, 70, 40), TextFrameBlueTexture);
            GUI.DrawTexture(new Rect(5f, 40, 30, 60), FlashTexture);
            GUI.DrawTexture(new Rect(88f, 8f, 30, 30), SquireTexture);
            GUI.DrawTexture(new Rect(Screen.width - 80, 5f, 70, 40), TextFrameRedTexture);
        }
        
        if(!Network.isClient)
        {
            // The host's own score (scoreA) is shown at the left and the opponent's at the right.
            // The client branch below mirrors this with scoreB.
            GUI.Label(new Rect(35, 16, 50, 20), ""+GameState.scoreA,myStyleBig);
            GUI.Label(new Rect(Screen.width - 50, 16, 50, 20), ""+GameState.scoreB,myStyleBig);
            
            // Draw flash energy
            GUI.Label(new Rect(35,60,100,20),""+GameState.energyA, myStyle);
            // Draw squires
            GUI.Label(new Rect(120,12,40,20),""+GameState.squiresA+"/"+(Config.maxSquires*Lanes.Length/2), myStyle);
        }
        else
        {
            GUI.Label(new Rect(35, 16, 50, 20), ""+GameState.scoreB ,myStyleBig);
            GUI.Label(new Rect(Screen.width - 50, 16, 50, 20), ""+GameState.scoreA,myStyleBig);
            
            // Draw flash energy
            GUI.Label(new Rect(35,60,100,20),""+GameState.energyB, myStyle);
            // Draw squires
            GUI.Label(new Rect(120,12,100,20),""+GameState.squiresB+"/"+(Config.maxSquires*Lanes.Length/2), myStyle);
        }
        
        // Draws at most one overlay. Overlay.None falls through to default and draws nothing.
        switch (currentOverlay) {
        case (int)Overlay.Friendly:
            DrawFriendlyOverlay();
            break;
        case (int)Overlay.Enemy:
            DrawEnemyOverlay();
            break;
        default:
            break;
        }
        
        // Iterate over lane markers and create clickable buttons for each one
        foreach (Transform lane in Lanes) {
            // Get screen coordinates
            Vector3 screen = camera.WorldToScreenPoint(lane.transform.position);
            
            // Check for team
            if ((!Network.isClient && lane.GetComponentInChildren<LemmingSpawner>().teamID == 1) || (Network.isClient && lane.GetComponentInChildren<LemmingSpawner>().teamID == 2)) {
                
                // Define clickable area
                Rect pos = new Rect(screen.x + 48, Screen.height - screen.y - 24, 36, 64);
                
                // Check if enough money is available
                GUI.enabled = GameState.canSpawn(Lanes.Length/2);
                
                // Create a GUI button
                if (GUI.Button(pos, "", myButtonStyle) && !Config.isTutorial) {
                    
                    // Spawn a lemming at the current lane marker
                    SpawnLemming(lane);
                }
                
                // Restores GUI.enabled so later controls, including the next frame's End Game
                // button, are not drawn disabled.
                GUI.enabled = true;
            }
        }
    }
    
    // Draws the overlay for a selected friendly lemming
    private void DrawFriendlyOverlay() {
        // The overlay mode can be set while no lemming is selected, so this guard prevents a null
        // access.
        if (null == activeLemming) {
            return;
        }
        
        // WorldToScreenPoint has its origin at the bottom left while GUI rects start at the top
        // left, hence the Screen.height - screen.y flip.
        Vector3 screen = camera.WorldToScreenPoint(activeLemming.transform.position);
        LemmingController lc = activeLemming.GetComponent<LemmingController>();
        // The panel is shifted left by the width of the current resistance icon. It is 90x30, with
        // three rows stacked 32 pixels apart below the lemming's screen position.
        Rect pos = new Rect(screen.x - Resistance[lc.currentResistance].width, Screen.height - screen.y, 90, 30);
        
        // The labels show levels out of 3, so at weapon level 3 the box is drawn in the disabled
        // style and its result is ignored. Weapon therefore needs at least four textures.
        if (lc.currentWeapon == 3) {
            GUI.Button(new Rect(pos.x, pos.y, pos.width, pos.height), "", myBoxButtonDisStyle);
        }
        else if (GUI.Button(new Rect(pos.x, pos.y, pos.width, pos.height), "", myBoxButtonStyle)) {
            lc.UpgradeWeapon();
        }
        
        // The icon button's result is ignored, so only the surrounding box upgrades the weapon.
        GUI.Button(new Rect(pos.x + 2, pos.y + 2, 26, 26), Weapon[lc.currentWeapon], myIconButtonStyle);
        GUI.Label(new Rect(pos.x + 30, pos.y, pos.width - 30, pos.height), lc.currentWeapon + "/3");
        
        if (lc.currentResistance == 3) {
            GUI.Button(new Rect(pos.x, pos.y + 32, pos.width, pos.height), "", myBoxButtonDisStyle);
        }
        else if (GUI.Button(new Rect(pos.x, pos.y + 32, pos.width, pos.height), "", myBoxButtonStyle)) {
            lc.UpgradeResistance();
        }
        
        // In the resistance row the icon is also clickable and calls UpgradeResistance itself,
        // unlike the weapon icon. This happens even at level 3, where the box is disabled.
        if (GUI.Button(new Rect(pos.x + 2, pos.y + 2 + 32, 26, 26), Resistance[lc.currentResistance], myIconButtonStyle)) {
            lc.UpgradeResistance();
        }
        
        GUI.Label(new Rect(pos.x + 30, pos.y + 32, pos.width - 30, pos.height), lc.currentResistance + "/3");
        
        // Buttons varying depending of type
        if (lc.specialAbility.Equals(LemmingController.Ability.Standard)) {
            if (GUI.Button(new Rect(pos.x + 2, pos.y + 66, 26, 26), ( (lc.specialAbility.Equals(LemmingController.Ability.Standard)) ? Skill[(int)LemmingController.Ability.Shy] : Skill[(int)lc.specialAbility]), myIconButtonStyle)) {
                lc.SetAbility(LemmingController.Ability.Shy);
            }
            
            if (GUI.Button(new Rect(pos.x + pos.width/3 + 2, pos.y + 66, 26, 26), ( (lc.specialAbility.Equals(LemmingController.Ability.Standard)) ? Skill[(int)LemmingController.Ability.Cleric] : Skill[(int)lc.specialAbility]), myIconButtonStyle)) {
                lc.SetAbility(LemmingController.Ability.Cleric);
            }
            
            if (GUI.Button(new Rect(pos.x + 2 + 2*(pos.width/3), pos.y + 66, 26, 26), ( (lc.specialAbility.Equals(LemmingController.Ability.Standard)) ? Skill[(int)LemmingController.Ability.Brave] : Skill[(int)lc.specialAbility]), myIconButtonStyle)) {
                lc.SetAbility(LemmingController.Ability.Brave);
            }
        }
        
        // Once an ability is set, the third row's box switches to the disabled style so it no
        // longer looks clickable.
        if (!lc.specialAbility.Equals(LemmingController.Ability.Standard)) {
            GUI.Button(new Rect(pos.x, pos.y + 64, pos.width, pos.height), "", myBoxButtonDisStyle);
        }
        else {
            GUI.Button(new Rect(pos.x, pos.y + 64, pos.width, pos.height), "", myBoxButtonStyle);
        }
        
        // After a choice, only the chosen ability's icon is drawn, kept in the same slot it had as
        // a choice, so its position shows which ability it is.
        if (!lc.specialAbility.Equals(LemmingController.Ability.Standard)) {
            if (lc.specialAbility == LemmingController.Ability.Shy) {
                GUI.Button(new Rect(pos.x + 2, pos.y + 66, 26, 26), Skill[(int)LemmingController.Ability.Shy], myIconButtonStyle);
            }
                
            if (lc.specialAbility == LemmingController.Ability.Cleric) {
                GUI.Button(new Rect(pos.x + pos.width/3 + 2, pos.y + 66, 26, 26), Skill[(int)LemmingController.Ability.Cleric], myIconButtonStyle);    
            }
                
            if (lc.specialAbility == LemmingController.Ability.Brave) {
                GUI.Button(new Rect(pos.x + 2 + 2*(pos.width/3), pos.y + 66, 26, 26), Skill[(int)LemmingController.Ability.Brave], myIconButtonStyle);
            }
        }
        else {
            // Draws the three choice icons again with their click results ignored; the clickable
            // versions come from the Standard branch above.
            GUI.Button(new Rect(pos.x + 2, pos.y + 66, 26, 26), Skill[(int)LemmingController.Ability.Shy], myIconButtonStyle);
            GUI.Button(new Rect(pos.x + pos.width/3 + 2, pos.y + 66, 26, 26), Skill[(int)LemmingController.Ability.Cleric], myIconButtonStyle);    
            GUI.Button(new Rect(pos.x + 2 + 2*(pos.width/3), pos.y + 66, 26, 26), Skill[(int)LemmingController.Ability.Brave], myIconButtonStyle);    
        }
    }
    
    // Draws the overlay for a selected enemy lemming
    private void DrawEnemyOverlay() {
        // Same null guard and panel position as the friendly overlay, but nothing here can be
        // clicked.
        if (null == activeLemming) {
            return;
        }
        
        Vector3 screen = camera.WorldToScreenPoint(activeLemming.transform.position);
        LemmingController lc = activeLemming.GetComponent<LemmingController>();
        Rect pos = new Rect(screen.x - Resistance[lc.currentResistance].width, Screen.height - screen.y, 90, 30);
        
        GUI.DrawTexture(new Rect(pos.x, pos.y, pos.width, pos.height), BoxTexture);
        
        // Each enemyKnowledge level reveals one more row: above 0 the weapon, above 1 the
        // resistance, above 2 the ability. Index 4 holds the texture for an unknown value, so
        // EnemyWeapon needs at least five entries.
        Texture2D weaponTexture = (lc.enemyKnowledge > 0) ? EnemyWeapon[lc.currentWeapon] : EnemyWeapon[4];
        string weaponString = (lc.enemyKnowledge > 0) ? "" + lc.currentWeapon : "?";
        GUI.Label(new Rect(pos.x + 2, pos.y + 2, 26, 26), weaponTexture);
        GUI.Label(new Rect(pos.x + 30, pos.y + 2, pos.width - 30, pos.height), weaponString);
        
        GUI.DrawTexture(new Rect(pos.x, pos.y + 32, pos.width, pos.height), BoxTexture);
        
        // Uses the same hidden-icon convention, so EnemyResistance also needs at least five
        // entries.
        Texture2D resistanceTexture = (lc.enemyKnowledge > 1) ? EnemyResistance[lc.currentResistance] : EnemyResistance[4];
        string resistanceString = (lc.enemyKnowledge > 1) ? "" + lc.currentResistance : "?";
        GUI.Label(new Rect(pos.x + 2, pos.y + 2 + 32, 26, 26), resistanceTexture);
        GUI.Label(new Rect(pos.x + 30, pos.y + 32, pos.width - 30, pos.height), resistanceString);
        
        GUI.DrawTexture(new Rect(pos.x, pos.y + 64, pos.width, pos.height), BoxTexture);
        
        // EnemySkill[1] marks the known ability, and its x position tells which one it is: Shy at
        // +2, Cleric at +30, Brave at +60. When the ability is unknown, EnemySkill[0] fills all
        // three slots.
        if (lc.enemyKnowledge > 2) {
            // Display ability of type
            if (lc.specialAbility.Equals(LemmingController.Ability.Shy)) {
                GUI.Label(new Rect(pos.x + 2, pos.y + 64, 26, 26), EnemySkill[1]);
            }
            if (lc.specialAbility.Equals(LemmingController.Ability.Cleric)) {
                GUI.Label(new Rect(pos.x + 30, pos.y + 64, 26, 26), EnemySkill[1]);
            }
            if (lc.specialAbility.Equals(LemmingController.Ability.Brave)) {
                GUI.Label(new Rect(pos.x + 60, pos.y + 64, 26, 26), EnemySkill[1]);
            }
        }
        else {
            GUI.Label(new Rect(pos.x + 2, pos.y + 64, 26, 26), EnemySkill[0]);
            GUI.Label(new Rect(pos.x + 30, pos.y + 64, 26, 26), EnemySkill[0]);
            GUI.Label(new Rect(pos.x + 60, pos.y + 64, 26, 26), EnemySkill[0]);
        }
    }
    
    // Called when an user clicks a spawn point
    private void SpawnLemming(Transform lane) {
        
        // SpawnLemming() shall be called on the LemmingSpawner script
        lane.GetComponentInChildren<LemmingSpawner>().SpawnLemming();
    }
}
