/*
 * Builds the fixed stats of one ship kind from an integer id. A switch fills in the name, hit
 * points, icon, prefab name, resource cost, an optional cargo hold, speed and score. Armed kinds
 * also get a weaponTemplate built from a preset, and forceNoExtraPower is passed along so the
 * weapon can ignore purchased boosts. Build time starts from a formula on the id, and many cases
 * add a fixed amount to it. After the switch the constructor caches a text form of the cost for
 * getCostStr, while getParsedValue is a separate formatter that shortens large numbers.
 */
using UnityEngine;

/// <summary>
/// Holds one ship kind's data; every field except costStr is public and can be changed after
/// construction, but costStr is only built by the constructor.
/// </summary>
public class shipTemplate
{
    /// <summary>
    /// Set by casting the id, which never throws, so an id outside the named ship values still gets
    /// a value here and reaches the default case.
    /// </summary>
    public ship sType;
    public string sName;
    /// <summary>
    /// The constructor always sets this to false; nothing in this class sets it to true.
    /// </summary>
    public bool isDiscovered;
    public float maxHp;
    /// <summary>
    /// Resource amounts as bodyResource(index, amount) pairs, using resource indices 0 to 3 and
    /// holding 2 to 4 entries; null only for the default case.
    /// </summary>
    public bodyResource[] cost;
    /// <summary>
    /// Cost text built once by setCostStr at the end of the constructor; replacing cost afterwards
    /// does not update it.
    /// </summary>
    private string costStr;

    /// <summary>
    /// Only Scavenger (2), Transporter (4) and Module carrier (7) get a hold of four slots, one per
    /// resource index 0 to 3, all starting at zero; other ids leave it null, so callers must check
    /// before indexing.
    /// </summary>
    public bodyResource[] cargo;
    /// <summary>
    /// Paired with cargo: 200, 20000 and 3000 for the three ships with holds, and 0 otherwise.
    /// </summary>
    public int cargoSize;

    /// <summary>
    /// Starts at 2·sqrt(3·(id+1)), so higher ids take longer before any per-case addition.
    /// </summary>
    public float shipBuildTime;
    /// <summary>
    /// Keeps the 0.12 fallback unless the case sets its own; the Nuclear bomb and the default case
    /// keep it.
    /// </summary>
    public float shipSpeed;
    public Texture iconTex;
    public string meshName;
    public float scoreValue;
    /// <summary>
    /// orbitSelectionData and isNew are not assigned in this class, so they start at 0 and false.
    /// </summary>
    public int orbitSelectionData;
    public bool isNew;
    
    /// <summary>
    /// Null for ids 2, 4, 5, 6 and the default case, which create no weapon, so code reading it
    /// must handle null.
    /// </summary>
    public weaponTemplate wTemplate;

    /// <summary>
    /// forceNoExtraPower is only forwarded to weaponTemplate, where it decides whether shop flags
    /// in PlayerPrefs scale the weapon.
    /// </summary>
    public shipTemplate(int id, bool forceNoExtraPower)
    {
        sType = (ship)id;
        // Example: id 0 gives 2·sqrt(3) ≈ 3.46, and case 0 adds 3 for about 6.46; id 2 gives
        // 2·sqrt(9) = 6 plus 5 = 11; id 4 keeps 2·sqrt(15) ≈ 7.75 because its case adds nothing.
        shipBuildTime = 2f * Mathf.Sqrt(3 * (id + 1));
        shipSpeed = .12f;
        isDiscovered = false;
        // Starting at 0 means only the cases with a hold need to set the capacity.
        cargoSize = 0;
        switch (id)
        {
            case 0: //light rocket
                {                /* Small ship, light slow protector ship */
                    sName = "Light rocket ship";
                    maxHp = 12;
                    // Resources.Load returns null when no asset of that name is found, so iconTex
                    // can be null; the load repeats on every construction.
                    iconTex = (Texture)Resources.Load("icon_sh_lr", typeof(Texture));
                    // Only a prefab name is stored; loading the mesh is left to the callers.
                    meshName = "sh_lr_pref";
                    cost = new bodyResource[2];
                    // This ship costs 30 of resource index 0 and 10 of index 2.
                    cost[0] = new bodyResource(0, 30);
                    cost[1] = new bodyResource(2, 10);
                    shipSpeed = .29f;
                    scoreValue = 5;
                    shipBuildTime += 3;

                    // The weapon is built now, so the PlayerPrefs shop flags are read when this
                    // template is created, not when the ship later fires.
                    wTemplate = new weaponTemplate(weaponPresets.light_rockets, forceNoExtraPower);
                }
                break;
            case 1:
                {
                    /* Small ship, heavy slow destroyer*/
                    sName = "Heavy rocket ship";
                    maxHp = 50;
                    iconTex = (Texture)Resources.Load("icon_sh_hr", typeof(Texture));
                    meshName = "sh_hr_pref";
                    cost = new bodyResource[3];
                    cost[0] = new bodyResource(0, 350);
                    cost[1] = new bodyResource(1, 10);
                    cost[2] = new bodyResource(2, 25);
                    shipSpeed = .19f;
                    shipBuildTime += 10;
                    scoreValue = 50;
                    wTemplate = new weaponTemplate(weaponPresets.heavy_rockets, forceNoExtraPower);
                }
                break;
            case 2:
                {
                    /* Middle Ship, middle cargo ship */
                    sName = "Scavenger";
                    maxHp = 10;
                    iconTex = (Texture)Resources.Load("icon_sh_sc", typeof(Texture));
                    meshName = "sh_sc_pref";
                    cost = new bodyResource[3];
                    cost[0] = new bodyResource(0, 300);
                    cost[1] = new bodyResource(2, 300);
                    cost[2] = new bodyResource(3, 350);
                    scoreValue = 90;
                    shipBuildTime += 5;

                    // Four empty slots, one per resource index, set alongside the cargoSize below.
                    cargo = new bodyResource[4];
                    cargo[0] = new bodyResource(0, 0);
                    cargo[1] = new bodyResource(1, 0);
                    cargo[2] = new bodyResource(2, 0);
                    cargo[3] = new bodyResource(3, 0);
                    cargoSize = 200;
                    shipSpeed = .3f;
                }
                break;
            case 3:
                {
                    sName = "Laser ship";
                    maxHp = 32;
                    iconTex = (Texture)Resources.Load("icon_sh_ls", typeof(Texture));
                    meshName = "sh_ls_pref";

                    shipSpeed = 0.32f;

                    cost = new bodyResource[3];
                    cost[0] = new bodyResource(0, 50);
                    cost[1] = new bodyResource(1, 500);
                    cost[2] = new bodyResource(2, 300);
                    scoreValue = 500;
                    shipBuildTime += 10;

                    wTemplate = new weaponTemplate(weaponPresets.light_laser, forceNoExtraPower);
                }
                break;
            case 4:
                {
                    /* carrier ship */
                    sName = "Transporter";
                    maxHp = 180;
                    iconTex = (Texture)Resources.Load("icon_sh_tr", typeof(Texture));
                    meshName = "sh_tr_pref";
                    cost = new bodyResource[4];
                    cost[0] = new bodyResource(0, 100);
                    cost[1] = new bodyResource(1, 50);
                    cost[2] = new bodyResource(2, 150);
                    cost[3] = new bodyResource(3, 20);
                    cargo = new bodyResource[4];
                    cargo[0] = new bodyResource(0, 0);
                    cargo[1] = new bodyResource(1, 0);
                    cargo[2] = new bodyResource(2, 0);
                    cargo[3] = new bodyResource(3, 0);
                    scoreValue = 150;
                    // The largest hold here: 20000, against 200 for the Scavenger and 3000 for the
                    // Module carrier.
                    cargoSize = 20000;
                    shipSpeed = .25f;
                }
                break;
            case 5:
                {
                    /* Nuclear bomb */
                    sName = "Nuclear bomb";
                    maxHp = 18;
                    iconTex = (Texture)Resources.Load("icon_sh_pd", typeof(Texture));
                    meshName = "sh_pd_pref";
                    cost = new bodyResource[4];
                    cost[0] = new bodyResource(0, 20);
                    cost[1] = new bodyResource(1, 50);
                    cost[2] = new bodyResource(2, 250);
                    cost[3] = new bodyResource(3, 650);
                    scoreValue = 400;
                    // The Nuclear bomb gets no weapon and keeps the 0.12 fallback speed.
                    shipBuildTime += 15;
                }
                break;
            case 6:
                {
                    sName = "Remote bio-lab";
                    maxHp = 20;
                    iconTex = (Texture)Resources.Load("icon_sh_bl", typeof(Texture));
                    meshName = "sh_bl_pref";
                    cost = new bodyResource[2];
                    cost[0] = new bodyResource(0, 200);
                    cost[1] = new bodyResource(2, 80);
                    scoreValue = 150;
                    // No build-time addition here, so the Bio-lab builds in 2·sqrt(21) ≈ 9.17.
                    shipSpeed = 1;
                }
                break;
            case 7: //carrier ship
                {
                    sName = "Module carrier";
                    maxHp = 100;
                    iconTex = (Texture)Resources.Load("icon_sh_mc", typeof(Texture));
                    meshName = "sh_mc_pref";
                    cost = new bodyResource[2];
                    cost[0] = new bodyResource(0, 450);
                    cost[1] = new bodyResource(2, 300);
                    shipSpeed = .3f;
                    cargo = new bodyResource[4];
                    cargo[0] = new bodyResource(0, 0);
                    cargo[1] = new bodyResource(1, 0);
                    cargo[2] = new bodyResource(2, 0);
                    cargo[3] = new bodyResource(3, 0);
                    // Module carrier is the only id with both a hold and a weapon.
                    cargoSize = 3000;
                    scoreValue = 900;
                    shipBuildTime += 5;

                    wTemplate = new weaponTemplate(weaponPresets.light_rockets, forceNoExtraPower);
                }
                break;
            case 8: //enemy attack
                {
                    // Ids 8, 9, 14 and 15 share the cost 1000, 600, 200 and 800 and add nothing to
                    // build time.
                    sName = "Enemy warfighter";
                    maxHp = 20;
                    iconTex = (Texture)Resources.Load("icon_sh_ewf", typeof(Texture));
                    meshName = "sh_ewf_pref";
                    cost = new bodyResource[4];
                    cost[0] = new bodyResource(0, 1000);
                    cost[1] = new bodyResource(1, 600);
                    cost[2] = new bodyResource(2, 200);
                    cost[3] = new bodyResource(3, 800);
                    shipSpeed = 0.19f;
                    scoreValue = 900;
                    wTemplate = new weaponTemplate(weaponPresets.light_ion_pulsar, forceNoExtraPower);
                }
                break;
            case 9: //enemy attack heavy
                {
                    sName = "Enemy bomber";
                    maxHp = 70;
                    iconTex = (Texture)Resources.Load("icon_sh_eb", typeof(Texture));
                    meshName = "sh_eb_pref";
                    cost = new bodyResource[4];
                    cost[0] = new bodyResource(0, 1000);
                    cost[1] = new bodyResource(1, 600);
                    cost[2] = new bodyResource(2, 200);
                    cost[3] = new bodyResource(3, 800);
                    shipSpeed = 0.14f;
                    scoreValue = 2500;
                    wTemplate = new weaponTemplate(weaponPresets.heavy_ion_pulsar, forceNoExtraPower);
                }
                break;
            case 10:
                {
                    sName = "Destroyer";
                    // 2000 hit points, the highest of all ids.
                    maxHp = 2000;
                    iconTex = (Texture)Resources.Load("icon_sh_de", typeof(Texture));
                    meshName = "sh_ed_pref";
                    cost = new bodyResource[4];
                    cost[0] = new bodyResource(0, 1000);
                    cost[1] = new bodyResource(1, 8000);
                    cost[2] = new bodyResource(2, 2000);
                    cost[3] = new bodyResource(3, 12000);
                    shipSpeed = 0.11f;
                    wTemplate = new weaponTemplate(weaponPresets.destroyer_bomb, forceNoExtraPower);
                    scoreValue = 4500;
                }
                break;
            case 11:
                {
                    // Ids 11 to 13 cost the same as single ships 0, 1 and 3 but have five times
                    // their hit points and score: 60 against 12 and 25 against 5 here.
                    sName = "Light rocket squadron";
                    maxHp = 60;
                    iconTex = (Texture)Resources.Load("icon_sq_sh_lr", typeof(Texture));
                    meshName = "sq_sh_lr_pref";
                    cost = new bodyResource[2];
                    cost[0] = new bodyResource(0, 30);
                    cost[1] = new bodyResource(2, 10);
                    shipSpeed = .29f;
                    scoreValue = 25;
                    shipBuildTime += 15;

                    wTemplate = new weaponTemplate(weaponPresets.sq_light_rockets, forceNoExtraPower);
                }
                break;
            case 12:
                {
                    sName = "Heavy rocket squadron";
                    maxHp = 250;
                    iconTex = (Texture)Resources.Load("icon_sq_sh_hr", typeof(Texture));
                    meshName = "sq_sh_hr_pref";
                    cost = new bodyResource[3];
                    cost[0] = new bodyResource(0, 350);
                    cost[1] = new bodyResource(1, 10);
                    cost[2] = new bodyResource(2, 25);
                    shipSpeed = .19f;
                    shipBuildTime += 10;
                    scoreValue = 250;
                    wTemplate = new weaponTemplate(weaponPresets.sq_heavy_rockets, forceNoExtraPower);
                }
                break;
            case 13:
                {
                    sName = "Laser ship squadron";
                    maxHp = 160;
                    iconTex = (Texture)Resources.Load("icon_sq_sh_ls", typeof(Texture));
                    meshName = "sq_sh_ls_pref";

                    shipSpeed = 0.32f;

                    cost = new bodyResource[3];
                    cost[0] = new bodyResource(0, 50);
                    cost[1] = new bodyResource(1, 500);
                    cost[2] = new bodyResource(2, 300);
                    scoreValue = 2500;
                    shipBuildTime += 10;

                    wTemplate = new weaponTemplate(weaponPresets.sq_heavy_laser, forceNoExtraPower);
                }
                break;
           
            case 14:
                {
                    // Ids 14 and 15 match 8 and 9 in cost, speed, score and weapon preset, with
                    // five times the hit points (100 against 20, 350 against 70).
                    sName = "Warfighter squadron";
                    maxHp = 100;
                    iconTex = (Texture)Resources.Load("icon_sq_sh_ewf", typeof(Texture));
                    meshName = "sq_sh_ewf_pref";
                    cost = new bodyResource[4];
                    cost[0] = new bodyResource(0, 1000);
                    cost[1] = new bodyResource(1, 600);
                    cost[2] = new bodyResource(2, 200);
                    cost[3] = new bodyResource(3, 800);
                    shipSpeed = 0.19f;
                    scoreValue = 900;
                    wTemplate = new weaponTemplate(weaponPresets.light_ion_pulsar, forceNoExtraPower);
                }
                break;
            case 15:
                {
                    sName = "Bomber squadron";
                    maxHp = 350;
                    iconTex = (Texture)Resources.Load("icon_sq_sh_eb", typeof(Texture));
                    meshName = "sq_sh_eb_pref";
                    cost = new bodyResource[4];
                    cost[0] = new bodyResource(0, 1000);
                    cost[1] = new bodyResource(1, 600);
                    cost[2] = new bodyResource(2, 200);
                    cost[3] = new bodyResource(3, 800);
                    shipSpeed = 0.14f;
                    scoreValue = 2500;
                    wTemplate = new weaponTemplate(weaponPresets.heavy_ion_pulsar, forceNoExtraPower);
                }
                break;
            // An unknown id logs a warning and yields a placeholder with 1000 hit points and no
            // cost, icon, mesh, cargo or weapon.
            default:
                Debug.Log("Warning wrong sTemplate at: " + id);
                sName = "debug";
                maxHp = 1000;
                break;
        }

        // Must run after the switch because it reads the cost chosen there.
        setCostStr();
    }

    /// <summary>
    /// Divides by 1e9, 1e6 or 1e3 once val passes just under that power and adds G, M or k; 999.99
    /// or less prints as a whole number. Example: 1500 gives 1.5 and "1.5k", 2500000 gives "2.50M",
    /// and 420 gives "420".
    /// </summary>
    public string getParsedValue(float val)
    {
        if (val > 999999999.99)
        {
            return (val / 1000000000).ToString("#.00") + "G";
        }
        else if (val > 999999.99)
        {
            return (val / 1000000).ToString("#.00") + "M";
        }
        else if (val > 999.99f)
        {
            return (val / 1000).ToString("#.0") + "k";
        }
        else
        {
            // Negative values also end up here; "#0" keeps a zero from printing as an empty
            // string.
            return val.ToString("#0");
        }
    }

    private void setCostStr()
    {
        // Reset first so the text is rebuilt rather than appended to; with a null cost it stays
        // empty.
        costStr = string.Empty;
        if (cost == null)
        {
            return;
        }
        for (int i = 0; i < cost.Length; i++)
        {
            // Each entry adds short name, amount and a space, so the text ends with a trailing
            // space; for id 0 it is the index-0 short name with 30, then the index-2 short name
            // with 10.
            costStr = costStr + cost[i].resShortName + cost[i].resValue + " ";
        }
    }

    /// <summary>
    /// Returns the cached text, which after construction is never null.
    /// </summary>
    public string getCostStr()
    {
        return costStr;
    }
}
