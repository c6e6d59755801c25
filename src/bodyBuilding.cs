/*
 * Runs one building slot on a body, from construction through levelling up to ship production,
 * driven by a status code that Update reads every frame. build starts development (status 1), and
 * Update counts the build timer until the template's build time, scaled for the player, is
 * reached. It then levels the building up, spawns its mesh, stats and weapon on the first level,
 * and applies side effects by building type. A completed ship dock can switch to status 3 through
 * produceShip and spawn ships through levelAi. setup must run before Update, since only setup
 * assigns lAi and the building template.
 */
using UnityEngine;

public class bodyBuilding : MonoBehaviour {

    public buildingTemplate bTemplate;

    public int level = 0;
	/// <summary>
	/// Update reads status 3 as a ship build, and produceShip only starts one from status 2.
	/// </summary>
	public int status = 0;		//0-no building, 1-in development, 2-completed, 3-building ship
    /// <summary>
    /// Update stops calling levelUp once level reaches this cap, but still finishes the build.
    /// </summary>
    static int maxLevel = 10;
    public string strStatus = string.Empty;
    public float currBuildTime = 0;
    public float currShipBuildTime = 0;

    //weapons - maxLevel =10;
    public bodyWeapon bWeapon;

    //sGeneral
    public shipTemplate[] sTemplates;   //up to 16 ship templates
    /// <summary>
    /// Sizes the per-type upgrade counter in Update; the ship dock itself creates only 11 templates
    /// (16 - 5).
    /// </summary>
    static int maxNumSTemplates = 16;

    /// <summary>
    /// Base time of the ship being built; 1 is the idle value restored after each batch and on
    /// destroy.
    /// </summary>
    public float currShipTemplateBuildTime = 1;
    /// <summary>
    /// -1 means no ship is queued; Update indexes sTemplates with it once the ship timer passes.
    /// </summary>
    public int currShipTemplateBuildIndex = -1;
    /// <summary>
    /// Works as a batch count: checkShipFunds multiplies costs by it, and each finished ship
    /// decrements it until it is back at 1.
    /// </summary>
    public int selectionCostMul = 1; //multiplies ship costs

    /// <summary>
    /// 1 is the player and -1 the enemy, as the tags, log messages and enemy flags below use it.
    /// </summary>
    public int bOwner = 0;     
    private GameObject bParent = null;
    public bodyTiles bTile;

    public statInfo stInfo = null;
    private levelLog lLog;
    public Vector3 mWorldPosition = new Vector3(0,0,0);

    private Camera cam;
    private Camera viewCam;
    private levelAi lAi;
    private GameObject fxLevelUp;

    // Use this for initialization
    public void Start()
    {
        //get log
        lLog = GameObject.Find("AI").GetComponent<levelLog>();

        //load device variables
        mWorldPosition = new Vector3(0, 0, 0);
        // Update and spawn compare the two cameras' enabled flags to decide whether effects and
        // meshes are shown.
        cam = GameObject.Find("Main Camera").GetComponent<Camera>();
        viewCam = GameObject.Find("viewCamera").GetComponent<Camera>();

        fxLevelUp = (GameObject)Resources.Load("fxLevelUp", typeof(GameObject));
    }

    /// <summary>
    /// Creates the building template only when none exists, so calling it again keeps the current
    /// template; destroyBuilding clears the template first so that this rebuilds it at level 0.
    /// </summary>
    public void setup(int id)
    {
        // lAi is assigned only here, so Update must not run its player or ship paths before setup.
        lAi = GameObject.Find("AI").GetComponent<levelAi>();
        if (lAi == null)
        {
            Debug.Log(gameObject.name + "no ai found!");
        }

        if (bTemplate == null)
        {
            //shop bonuses
            float mulSteelProd = 1.0f;
            float mulHydroProd = 1.0f;
            float mulSiliconProd = 1.0f;
            float mulUranProd = 1.0f;
            // Shop flags shop_0 and shop_4 both double steel and silicon; having both still gives
            // 2x, not 4x.
            if (PlayerPrefs.GetInt("shop_0") == 1)
            {
                mulSteelProd = 2.0f;
                mulSiliconProd = 2.0f;
            }
            if (PlayerPrefs.GetInt("shop_4") == 1)
            {
                mulSteelProd = 2.0f;
                mulSiliconProd = 2.0f;
            }
            bool shopBonus = false;
            if (PlayerPrefs.GetInt("shop_3") == 1)
            {
                shopBonus = true;
            }
            bTemplate = new buildingTemplate(id, mulSteelProd, mulHydroProd, mulSiliconProd, mulUranProd, shopBonus);

            // Only a ship dock gets ship templates, and each one is created with the enemy flag
            // taken from the owner.
            if (id == (int)building.ship_dock)
            {
                sTemplates = new shipTemplate[maxNumSTemplates - 5];
                bool isEnemy = false;
                if (bOwner == -1) isEnemy = true;

                for (int i = 0; i < sTemplates.Length; i++)
                {
                    sTemplates[i] = new shipTemplate(i, isEnemy);
                }

                //ships discovered in this level
                if (lAi.discoverShips != null)
                {
                    for (int d = 0; d < lAi.discoverShips.Length; d++)
                    {
                        for (int i = 0; i < sTemplates.Length; i++)
                        {
                            if (lAi.discoverShips[d] == sTemplates[i].sType)
                            {
                                sTemplates[i].isDiscovered = true;
                                sTemplates[i].isNew = true;
                            }
                        }
                    }
                }

                //ships discovered before
                for (int d = 0; d < lAi.alreadyDiscoveredShips.Length; d++)
                {
                    if (lAi.alreadyDiscoveredShips[d])
                    {
                        for (int i = 0; i < sTemplates.Length; i++)
                        {
                            if (d == (int)sTemplates[i].sType)
                            {
                                sTemplates[i].isDiscovered = true;
                            }
                        }
                    }
                }
            }
        }
    }

    //Update is called once per frame in unity, unlike fixedupdate
    void Update()
    {
        //building production
        if (bTemplate != null)
        {
            // Only one timer advances per frame, chosen by status; a ship timer keeps its value
            // while status is anything but 3.
            if (status == 1)
            {
                currBuildTime += Time.deltaTime;
            }
            if (status == 3)
            {
                currShipBuildTime += Time.deltaTime;
            }

            float bT = bTemplate.buildTime;
            // For the player the building time is scaled; for example a build time of 20 with
            // bBuildTimeMul 0.25 needs 5 seconds.
            if (bOwner == 1) bT *= lAi.bBuildTimeMul;

            // Once the timer reaches the threshold, the reset to status 2 below runs whatever the
            // status; the level-up work only runs if the building was in development.
            if (currBuildTime >= bT)
            {
                if (status == 1)
                {
                    bodyInfo playerB = null;
                    // The body owning the tile is the tile's parent, and it gets halo, defense
                    // line and neighbour shield updates.
                    playerB = bTile.gameObject.transform.parent.gameObject.GetComponent<bodyInfo>();

                    if (level < maxLevel)
                    {
                        if (fxLevelUp)
                        {
                            if (cam.enabled == false)
                            {
                                // The effect sits 12% of the way from the building toward the view
                                // camera, and only while the main camera is off.
                                Vector3 fxPos = gameObject.transform.position + 0.12f * (viewCam.transform.position - gameObject.transform.position);
                                GameObject fx = (GameObject)Instantiate(fxLevelUp, fxPos, gameObject.transform.rotation);
                                fx.transform.parent = gameObject.transform;
                            }
                        }

                        bTemplate.levelUp();
                        // On the first level stInfo is not yet created, because spawn adds it
                        // after level becomes 1.
                        if (level != 0 && stInfo)
                        {
                            stInfo.levelUp();
                        }
                        level++;
                    }

                    //now what building is it?
                    if (level == 1)
                    {
                        //building started: spawn mesh
                        spawn(!cam.enabled);
                        if (playerB) playerB.setHaloColor(false);
                    }
                    else
                    {
                        // Turret buildings get their weapon in spawn on level 1; later levels
                        // upgrade that weapon and show a ring effect at the body.
                        if(bTemplate.buildId == (int)building.missle_turret || bTemplate.buildId == (int)building.laser_turret
                            || bTemplate.buildId == (int)building.neutron_bomb || bTemplate.buildId == (int)building.antimatter_gun)
                        {
                            bWeapon.levelUp();

                            if (lAi && lAi.bc && playerB)
                            {
                                lAi.bc.addFx_Ring(playerB.gameObject.transform.position, Quaternion.identity, 1.0f);
                            }
                        }
                    }

                    if (bTemplate.buildId == (int)building.outpost)
                    {
                        if (bOwner == 1)
                        {
                            // Outpost level L lowers each player multiplier to 1/(L+1) only if
                            // that is lower; at level 3 it becomes 0.25 and the log says "4x
                            // faster".
                            if (lAi.bBuildTimeMul > 1.0f / (level+1))
                            {
                                lAi.bBuildTimeMul = 1.0f / (level+1);
                                lLog.addToLog("Build time: " + (1.0f / lAi.bBuildTimeMul).ToString("#0") + "x faster.", lAi.bc.iconBuildingsTex, true);
                            }
                            if(lAi.bBuildCostMul > 1.0f / (level+1))
                            {
                                lAi.bBuildCostMul = 1.0f / (level+1);
                                lLog.addToLog("Building costs: " + (1.0f / lAi.bBuildCostMul).ToString("#0") + "x down.", lAi.bc.iconBuildingsTex, true);
                            }
                        }
                    }
                    //automatically upgrade the ascocia ship templates
                    else if (bTemplate.buildId == (int)building.ship_dock && level > 1)
                    {
                        // Each dock level past 1 upgrades the general templates and then every
                        // tagged object of the same owner.
                        lAi.bc.upgradeGeneralShipTemplates(level);

                        //all templates have been upgraded, now worry about the ingame ships
                        string player = "enemy";
                        if (bOwner == 1) player = "Player";
                        // Ships and buildings of one side share a tag ("Player" or "enemy"), so
                        // one search covers both.
                        GameObject[] allObjs = GameObject.FindGameObjectsWithTag(player);
                      
                        //individual upgrade stats
                        int[] upg = new int[maxNumSTemplates];
                        // Counts upgraded ships per ship type so the log gets one line per type.
                        for(int i=0; i<upg.Length; i++)
                        {
                            upg[i]=0;
                        }

                        //for every ship update the following:
                        //- weapon dmg
                        //- hull hp
                        //- hull dmg
                        //- shield
                        for (int i = 0; i < allObjs.Length; i++)
                        {
                            //check not twice to update itself
                            if (allObjs[i].GetInstanceID() != gameObject.GetInstanceID())
                            {
                                shipInfo s = allObjs[i].GetComponent<shipInfo>();
                                if (s)
                                {
                                    // shipInfo.levelUp returns true when that ship was actually
                                    // upgraded, and only those count.
                                    if(s.levelUp(level))
                                    {
                                        upg[(int)s.shipType]++;
                                    }
                                    
                                }
                                else
                                {
                                    //if building update weapon, hull and shield
                                    statInfo s_i = allObjs[i].GetComponent<statInfo>();
                                    // Other ship docks of the same owner are synced to one level:
                                    // an upgrade in progress on them is cancelled first.
                                    if (s_i != null && s_i.bBuilding != null 
                                        && s_i.bBuilding.bTemplate.buildId == (int)building.ship_dock)
                                    {
                                        if (s_i.bBuilding.status == 1)
                                        {
                                            s_i.bBuilding.cancelUpgrade();
                                        }

                                        int lvlUpDiff = level - s_i.bBuilding.level;
                                        // If the other dock is higher, this dock is raised step by
                                        // step to its level, levelling template and stats each
                                        // step.
                                        if (lvlUpDiff < 0)
                                        {
                                            for (int l = 0; l < -lvlUpDiff; l++)
                                            {
                                                if (level < s_i.bBuilding.level)
                                                {
                                                    level++;
                                                    if (bTemplate != null)
                                                    {
                                                        bTemplate.levelUp();
                                                    }
                                                    if (stInfo != null)
                                                    {
                                                        stInfo.levelUp();
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            for (int l = 0; l < lvlUpDiff; l++)
                                            {
                                                // If this dock is higher, the other dock is raised
                                                // up to this level, but only while it is above 0 and
                                                // below the cap; a dock at level 0 is left as it is.
                                                if (s_i.bBuilding.level < level && s_i.bBuilding.level > 0 && s_i.bBuilding.level < maxLevel)
                                                {
                                                    s_i.bBuilding.level++;
                                                    s_i.bBuilding.bTemplate.levelUp();
                                                    s_i.levelUp();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        //if something has changed report it
                        bool doEnemy = false;
                        if (bOwner == -1) doEnemy = true;

                        for(int i=0; i<upg.Length; i++)
                        {
                            if(upg[i] > 0)
                            {
                                //report this ship
                                shipTemplate upgT = new shipTemplate(i, doEnemy);
                                // A count of 3 for one type logs "3x <name> upgraded."; the
                                // template is built only to read its name and icon.
                                lLog.addToLog(upg[i] + "x " + upgT.sName + " upgraded.", upgT.iconTex, false);
                            }
                        }
                    }
                    //repair hull and shield for neighbour bases
                    else if (bTemplate.buildId == (int)building.shield_generator)
                    {
                        if (playerB)
                        {
                            for (int i = 0; i < playerB.bTiles.Length; i++)
                            {
                                if (playerB.bTiles[i] != null)
                                    if (playerB.bTiles[i].baseB != null)
                                        if (playerB.bTiles[i].baseB.stInfo != null)
                                        {
                                            // A shield generator sets the shield of the base on
                                            // each neighbouring tile to its own level, with 0.1 as
                                            // the second value.
                                            playerB.bTiles[i].baseB.stInfo.SetupShieldLevel(level, 0.1f);
                                        }
                            }
                        }
                    }
                    else if(bTemplate.buildId == (int)building.nano_drones)
                    {
                        if(lAi.enemySpawnPoint != null)
                        {
                            // Scans the enemy spawn points in order and stops after the first
                            // drone it sets up, so at most one drone is set up per completed
                            // level.
                            int numSpawn = lAi.enemySpawnPoint.Length;
                            if (numSpawn > 0) {
                                for (int i = 0; i < numSpawn; i++)
                                {
                                    if (lAi.enemySpawnPoint[i] != null)
                                    {
                                        //found one, spawn drones
                                        GameObject drone_esp = (GameObject)Instantiate(Resources.Load("drone_esp_pref"), gameObject.transform.position + new Vector3(0,0.5f,0), Quaternion.identity);
                                        remoteDrone rD = drone_esp.GetComponent<remoteDrone>();
                                        statInfo stI = bTile.baseB.GetComponentInChildren<statInfo>();
                                        if (stI)
                                        {
                                            // The drone is set up from the stats object in this
                                            // tile's base, with the target spawn point and the
                                            // distance and tether values given inline.
                                            rD.Setup(
                                                stI.gameObject,
                                                drone.emp, //spread death
                                                100.0f, //start to follow at this distance
                                                lAi.enemySpawnPoint[i],
                                                1.2f // tether length
                                            );
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if(playerB)
                    {
                        //repair related: improve shields of neighbours
                        if (bTemplate.buildId != (int)building.shield_generator)
                        {
                            for (int i = 0; i < playerB.bTiles.Length; i++)
                            {
                                if (playerB.bTiles[i] != null && playerB.bTiles[i].baseB != null)
                                    if (playerB.bTiles[i].baseB.stInfo != null)
                                    {
                                        // A building next to any shield generator gets a shield at
                                        // its own new level; one neighbour is enough, hence the
                                        // break.
                                        if (playerB.bTiles[i].baseB.bTemplate.buildId == (int)building.shield_generator)
                                        {
                                            stInfo.SetupShieldLevel(level, 0.1f);
                                            break;
                                        }
                                    }
                            }
                        }

                        //set new defense line
                        playerB.setDefenseLinePoints();
                    }

                    if(bOwner == 1)
                    {
                        if (lAi.bc.guiSounds)
                        {
                            lAi.bc.guiSounds.PlayOneShot(lAi.bc.buildReady);
                        }
                        // The completion message and sound are for the player only.
                        lLog.addToLog(bTemplate.buildingName + " lvl [" + level + "] completed.", bTemplate.getBuildingsIcon(), false);
                    }
                }
                // Ends the build: timer cleared and building back to completed, which also lets
                // production tick below.
                currBuildTime = 0;
                status = 2;
                strStatus = string.Empty;
                if (bOwner == 1)
                {
                    lLog.showScore();
                }
            }

            //building ship
            float sT = currShipTemplateBuildTime;
            if (bOwner == 1) sT *= lAi.bBuildTimeMul;

            // Uses a strict comparison; while idle the timer is 0 and the base time is 1, so
            // nothing spawns.
            if (currShipBuildTime > sT)
            {
                bodyInfo playerB = null;
                if(bTile && bTile.gameObject.transform.parent)
                {
                    playerB = bTile.gameObject.transform.parent.gameObject.GetComponent<bodyInfo>();
                }
                if (playerB)
                {
                    // With a body the ship spawns offset by half the body's scale from the
                    // building; without one it spawns at the building itself.
                    lAi.spawnShip(bOwner, sTemplates[currShipTemplateBuildIndex], playerB.gameObject,
                            (gameObject.transform.position + 0.5f *playerB.gameObject.transform.localScale), level);
                }
                else
                {
                    lAi.spawnShip(bOwner, sTemplates[currShipTemplateBuildIndex], null, gameObject.transform.position, level);
                }
                lLog.addToLog(sTemplates[currShipTemplateBuildIndex].sName + " completed.", sTemplates[currShipTemplateBuildIndex].iconTex, false);
                if (bOwner == 1)
                {
                    lLog.showScore();
                }

                currShipBuildTime = 0;
                // With a batch of 3, the first two ships leave the dock in status 3 and decrement
                // the count, and the third resets the dock to idle.
                if (selectionCostMul == 1)
                {
                    currShipTemplateBuildTime = 1;
                    currShipTemplateBuildIndex = -1;
                    status = 2;
                    strStatus = string.Empty;
                    if (bOwner == 1)
                    {
                        if (lAi.bc.guiSounds)
                        {
                            lAi.bc.guiSounds.PlayOneShot(lAi.bc.buildReady);
                        }
                    }
                }
                else
                {
                    selectionCostMul--;
                }
            }

            if (status == 2)
            {
                // Resource production runs only while the building is completed, not while
                // developing or building ships.
                bTemplate.tickProduction(Time.deltaTime);
            }
        }
    }
    /// <summary>
    /// Drops progress on an upgrade in development without changing the level; used when ship docks
    /// are synced.
    /// </summary>
    public void cancelUpgrade()
    {
        currBuildTime = 0;
        status = 2;
        strStatus = string.Empty;
    }

    /// <summary>
    /// Checks only the cost entry whose resource matches bR, so each resource needs its own call;
    /// with a batch of 2 and a cost of 50, at least 100 is needed.
    /// </summary>
    public bool checkShipFunds(bodyResource bR, int templateInd)
    {
        bool isOk = true;

        //check if it is okay to build - enough resources?
        for (int j = 0; j < sTemplates[templateInd].cost.Length; j++)
        {
            if (bR.resIndex == sTemplates[templateInd].cost[j].resIndex
                && bR.resValue < ((float)selectionCostMul * sTemplates[templateInd].cost[j].resValue))
            {
                isOk = false;
                break;
            }
        }
        return isOk;
    }

	//start the build process
    public bool build(int ownerId, GameObject parent, bodyTiles bt)
    {
		strStatus = "Developing:\n";
		status = 1;
        bOwner = ownerId;
        bParent = parent;
        bTile = bt;
       
        return true;
    }
    public void destroyBuilding()
    {
        // The destruction effect is placed slightly toward and above the view camera, under the
        // tile's base object.
        if(stInfo && viewCam.enabled)
        {
            GameObject fx = (GameObject)Instantiate(stInfo.getBasePS());
            fx.transform.position = bTile.baseGO.transform.position - 0.02f*viewCam.transform.forward + 0.02f*viewCam.transform.up;
            fx.transform.parent = bTile.baseGO.transform;
        }

        strStatus = string.Empty;
        status = 0;
        
        level = 0;
        currBuildTime = 0;
        currShipTemplateBuildTime = 1;
        currShipTemplateBuildIndex = -1;
        currShipBuildTime = 0;

        // Removes weapon components from this object and from the spawned base, and clears its
        // projectiles first, so a destroyed turret stops firing.
        bodyWeapon ownWeapon = gameObject.GetComponent<bodyWeapon>();
        if(ownWeapon)
        {
            Destroy(ownWeapon);
        }
        if (bWeapon != null)
        {
            bWeapon.DestroyAllProjectiles();
            Destroy(bWeapon);
        }
        if(stInfo)
        {
            Destroy(stInfo);
        }
        if (bTemplate != null)
        {
            // The build id is kept so that setup recreates a fresh level-0 template of the same
            // type after the mesh is removed.
            int id = bTemplate.buildId;
            if (bTemplate.baseGO)
            {
                Destroy(bTemplate.baseGO);
            }
            bTemplate = null;
            setup(id);
        }

        //update halo
        bodyInfo playerB = bParent.gameObject.transform.parent.gameObject.transform.parent.gameObject.GetComponent<bodyInfo>();
        if (playerB)
        {
            playerB.setHaloColor(false);
        }
    }

    public int getMaxLevel()
    {
        return maxLevel;
    }

    public string getCostStr()
    {
        return bTemplate.getCostStr();
    }
    /// <summary>
    /// Called once on reaching level 1; it creates the base object that stats, weapons and
    /// visibility calls use later.
    /// </summary>
    private void spawn(bool doEnableView)
    {
        //spawn mesh
        bTemplate.baseGO = (GameObject)Instantiate(Resources.Load(bTemplate.meshName, typeof(GameObject)));
        bTemplate.baseGO.transform.rotation = bParent.transform.rotation;
        bTemplate.baseGO.transform.position = bParent.transform.position;
        // The mesh is parented to the slot and copies its position and rotation, so it moves with
        // the body.
        bTemplate.baseGO.transform.parent = bParent.transform;
        
        if (bOwner == -1)
        {
            bTemplate.baseGO.tag = "enemy";
        }
        else if(bOwner == 1)
        {
            bTemplate.baseGO.tag = "Player";
        }

        //stats
        stInfo = bTemplate.baseGO.AddComponent<statInfo>();
		stInfo.setType(0, bOwner);
        // Every building starts with 80 of 80 hitpoints; getBuildProgress reports this hp once the
        // building is complete.
        stInfo.SetupHp(80.0f, 80.0f, 0.1f);
		stInfo.bBuilding = this;

        MeshRenderer meshR = bTemplate.baseGO.GetComponentInChildren<MeshRenderer>();
        SkinnedMeshRenderer meshRSkinned = bTemplate.baseGO.GetComponentInChildren<SkinnedMeshRenderer>();

        // Renderer materials are handed to the tile, and a model may have a plain and a skinned
        // renderer, each handled separately.
        if (meshR != null)
        {
            meshR.enabled = doEnableView;
            bTile.setMaterial(meshR.material);
        }
        if (meshRSkinned != null)
        {
            meshRSkinned.enabled = doEnableView;
            bTile.setMaterial(meshRSkinned.material);
        }

        //setup weapon
        //extra setup for enemies
        bool doEnemy = false;
        if (bOwner == -1)
        {
            // Enemy buildings mark their tile with the invalid color.
            bTile.setInvalidColor();
            doEnemy = true;
        }

        //check for weapons
        if (bTemplate.buildId == (int)building.missle_turret)
        {
            bWeapon = bTemplate.baseGO.AddComponent<bodyWeapon>();
            weaponTemplate wt1 = new weaponTemplate(weaponPresets.heavy_rocket_turret, doEnemy);
            bWeapon.Setup(wt1, bTemplate.baseGO, bOwner);
            bWeapon.bOwner = bOwner;
        }
        else if (bTemplate.buildId == (int)building.laser_turret)
        {
            bWeapon = bTemplate.baseGO.AddComponent<bodyWeapon>();
            weaponTemplate wt1 = new weaponTemplate(weaponPresets.heavy_laser_turret, doEnemy);
            bWeapon.Setup(wt1, bTemplate.baseGO, bOwner);
            bWeapon.bOwner = bOwner;
        }
        else if (bTemplate.buildId == (int)building.neutron_bomb)
        {
            bWeapon = bTemplate.baseGO.AddComponent<bodyWeapon>();
            weaponTemplate wt1 = new weaponTemplate(weaponPresets.neutron_bomb_turret, doEnemy);
            bWeapon.Setup(wt1, bTemplate.baseGO, bOwner);
            bWeapon.bOwner = bOwner;
        }
        else if (bTemplate.buildId == (int)building.antimatter_gun)
        {
            bWeapon = bTemplate.baseGO.AddComponent<bodyWeapon>();
            weaponTemplate wt1 = new weaponTemplate(weaponPresets.positron_gun_turret, doEnemy);
            bWeapon.Setup(wt1, bTemplate.baseGO, bOwner);
            bWeapon.bOwner = bOwner;
        }
    }

	//returns progress in [0-1] being 100% if completed
    public float getBuildProgress()
    {
        float prog = -1;
        if (bTemplate != null)
        {
            if (status == 1)
            {
                float bT = bTemplate.buildTime;
                if (bOwner == 1) bT *= lAi.bBuildTimeMul;
                prog = currBuildTime / bT;
            }
            if (status == 2 && bTemplate.baseGO != null)
            {
                // When completed, the bar shows the building's hp instead of progress.
                prog = stInfo.getHp();
            }
            if (status == 3)
            {
                float sT = currShipTemplateBuildTime;
                if (bOwner == 1) sT *= lAi.bBuildTimeMul;
                prog = currShipBuildTime / sT;
            }
        }
        return prog;
    }

    public float getBuildShield()
    {
        //update healthbar
        if (bTemplate.baseGO != null && stInfo.hasShield)
        {
            return stInfo.getShield();
        }
        else
        {
            return -1;
        }
    }

    public float getScoreValue()
    {
        if (bTemplate != null)
        {
            // The score grows with each level; level 0 scores nothing.
            return (level * bTemplate.scoreValue);
        }
        else
            return 0;
    }

    /// <summary>
    /// A ship can be started only from the completed state; the index must point into sTemplates,
    /// since Update reads it when the ship is done.
    /// </summary>
    public bool produceShip(int templateInd)
    {
        bool isOk = false;
        if (status == 2)
        {
            isOk = true;
            status = 3;
            currShipTemplateBuildTime = sTemplates[templateInd].shipBuildTime;
            currShipTemplateBuildIndex = templateInd;
        }
        return isOk;
    }
    /// <summary>
    /// Only toggles renderer visibility; the object, stats and weapon keep running.
    /// </summary>
    public void hideAll()
    {
        if (bTemplate != null && bTemplate.baseGO)
        {
            MeshRenderer meshR = bTemplate.baseGO.GetComponentInChildren<MeshRenderer>();
            SkinnedMeshRenderer meshRSkinned = bTemplate.baseGO.GetComponentInChildren<SkinnedMeshRenderer>();

            if (meshR != null) meshR.enabled = false;

            if (meshRSkinned != null) meshRSkinned.enabled = false;
        }
    }
    /// <summary>
    /// Turns on the same plain and skinned renderers that hideAll turns off.
    /// </summary>
    public void showAll()
    {
        if (bTemplate != null && bTemplate.baseGO)
        {
            MeshRenderer meshR = bTemplate.baseGO.GetComponentInChildren<MeshRenderer>();
            SkinnedMeshRenderer meshRSkinned = bTemplate.baseGO.GetComponentInChildren<SkinnedMeshRenderer>();

            if (meshR != null) meshR.enabled = true;

            if (meshRSkinned != null) meshRSkinned.enabled = true;
        }
    }
}
