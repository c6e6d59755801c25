/*
 * Builds one weapon's stats from a preset. Field initializers give fallback values, and the
 * constructor turns three PlayerPrefs shop flags into multipliers. A switch on the preset then
 * overwrites the name, type, projectile count, range, cooldown, speed and damage, each with a
 * current value and a bound. setupUpgradeStats runs last, turning ten times each ratio of current
 * to maximum into a truncated integer level and picking a scope code from that level. It stores
 * four upgradeStat entries, so the upgrade data depends on the switch having run first.
 */
using System;
using UnityEngine;
using Random = System.Random;

public class weaponTemplate
{
    /// <summary>
    /// Has no field default, so a preset without a switch case leaves it at the enum's zero value.
    /// </summary>
    public weapon weaponType;
    /// <summary>
    /// Four entries in fixed order: 0 power, 1 range, 2 speed, 3 projectiles; filled only by
    /// setupUpgradeStats.
    /// </summary>
    public upgradeStat[] mUpgradeStat;
    /// <summary>
    /// Levels computed in setupUpgradeStats as ten times current over maximum, truncated toward
    /// zero; the speed level is set to 0 or 3 instead.
    /// </summary>
    public int firstLevelSetupRange;
    public int firstLevelSetupSpeed;
    public int firstLevelSetupPower;
    public int firstLevelSetupProj;
    
    
    /// <summary>
    /// These initializers only remain for a preset the switch does not handle, since each handled
    /// case assigns all eleven of these fields.
    /// </summary>
    public string weaponName = "rockets";
    public int numProjectiles = 1;
    public int maxNumProjectiles = 6;

    public float weaponRange = 10f;
    public float weaponMaxRange = 19;
    public float weaponCooldown = 1f;
    public float weaponMinCooldown = .5f;
    public float weaponSpeed = 1.2f;
    public float weaponMaxSpeed = 3.2f;
    public float weaponDamage = 1f;
    public float weaponMaxDamage = 2;

    /// <summary>
    /// Scope codes passed to upgradeStat; setupUpgradeStats assigns each of them again during
    /// construction.
    /// </summary>
    public int levelScopeRange = 3112011;
    public int levelScopeSpeed = 2111010;
    public int levelScopePower = 3112011;
    public int levelScopeProj = 2000202;

    private void setupUpgradeStats()
    {
        // A new array on each call, so all four entries are replaced rather than updated.
        mUpgradeStat = new upgradeStat[4];

        if (true)
        {
            levelScopeRange = 2112111;
            // Example: light rockets give 10·14/20 = 7 and keep 2112111; light ion pulsar gives
            // 3.6, truncated to 3, and selects 110112. The range modifier doubles both range and
            // maximum, so it never changes the level.
            firstLevelSetupRange = (int) (10f * weaponRange / weaponMaxRange);

            if (firstLevelSetupRange == 4)
            {
                levelScopeRange = 10112;
            }

            else if (firstLevelSetupRange == 3)
            {
                levelScopeRange = 110112;
            }

            else if (firstLevelSetupRange == 2)
            {
                levelScopeRange = 101121;
            }
            else if (firstLevelSetupRange == 1)
            {
                levelScopeRange = 1111122;
            }
        }

        if (true)
        {
            levelScopeSpeed = 2111010;
            firstLevelSetupSpeed = 0; // is there speed reduction on this weapon
            // Any positive weaponSpeed gives level 3, which is true for every preset in the switch
            // and for the 1.2 default; zero or negative speed keeps 0.
            if (weaponSpeed > 0f)
            {
                firstLevelSetupSpeed = 3;
            }
            else
            {
                levelScopeSpeed = 2121012;
            }
        }


        if (true)
        {
            levelScopePower = 11111;
            // Example: light rockets give 10·1/8 = 1.25, so level 1 and 1102112; heavy rockets
            // give 0.79, so level 0 and 112122; the laser gives 5.06, so level 5 and keeps 11111.
            // effectModifierSM scales damage and maximum alike, leaving the level unchanged.
            firstLevelSetupPower = (int) (10f*weaponDamage/weaponMaxDamage);
            if (firstLevelSetupPower == 4)
            {
                levelScopePower = 1010111;
            }
            else if (firstLevelSetupPower == 3)
            {
                levelScopePower = 1011111;
            }
            else if (firstLevelSetupPower == 2)
            {
                levelScopePower = 1111111;
            }

            else if (firstLevelSetupPower == 1)
            {
                levelScopePower = 1102112;
            }
            else if (firstLevelSetupPower == 0)
            {
                levelScopePower = 112122;
            }
        }

        if (true)
        {
            // Reads firstLevelSetupSpeed from the speed block above, so it must stay after that
            // block; with weaponSpeed 1.1 the level is 3 and this picks 2011011.
            if (firstLevelSetupSpeed == 4)
            {
                levelScopeSpeed = 1011101;
            }
            else if (firstLevelSetupSpeed == 3)
            {
                levelScopeSpeed = 2011011;
            }
            else if (firstLevelSetupSpeed == 2)
            {
                levelScopeSpeed = 3111001;
            }
            else if (firstLevelSetupSpeed == 1)
            {
                levelScopeSpeed = 3112001;
            }

            else if (firstLevelSetupSpeed == 0)
            {
                levelScopeSpeed = 3112011;
            }
        }
        if (true)
        {
            levelScopeProj = 9000;
            // The 10f promotes the integer count to float, so this is not integer division: light
            // rockets give 1/4, so level 2 and 30303; heavy rockets give 2/5, so level 4 and 90;
            // one of one gives 10 and keeps 9000.
            firstLevelSetupProj = (int)(10f * numProjectiles / maxNumProjectiles);

            if (firstLevelSetupProj == 5)
            {
                levelScopeProj = 900;
            }
            else if (firstLevelSetupProj == 4)
            {
                levelScopeProj = 90;
            }
            else if (firstLevelSetupProj == 3)
            {
                levelScopeProj = 505;
            }
            else if (firstLevelSetupProj == 2)
            {
                levelScopeProj = 30303;
            }
            else if (firstLevelSetupProj == 1)
            {
                levelScopeProj = 202022;
            }

        }

        // Base values are ten times the level, such as 30 for speed level 3; this order decides
        // which index stands for which stat for anyone reading mUpgradeStat.
        mUpgradeStat[0] = new upgradeStat(10f * firstLevelSetupPower, levelScopePower);
        mUpgradeStat[1] = new upgradeStat(10f * firstLevelSetupRange, levelScopeRange);
        mUpgradeStat[2] = new upgradeStat(10f * firstLevelSetupSpeed, levelScopeSpeed);
        mUpgradeStat[3] = new upgradeStat(10f * firstLevelSetupProj, levelScopeProj);
    }

    /// <summary>
    /// Passing forceNoExtraPower as true skips every shop flag, so all three multipliers stay 1.
    /// </summary>
    public weaponTemplate(weaponPresets id, bool forceNoExtraPower)
    {

        float rangeModifier = 1;
        float effectModifierSM = 1;
        float effectModifierLG = 1;

        // PlayerPrefs.GetInt returns 0 for a missing key, so an unset flag counts as not bought;
        // shop_6 doubles range and maximum range of light and heavy rockets, light laser, the
        // three squadron presets and the destroyer bomb.
        if (!forceNoExtraPower && PlayerPrefs.GetInt("shop_6") == 1)
        {
            rangeModifier = 2;
        }
        // shop_7 doubles damage and maximum damage, but only for the four turret presets.
        if (!forceNoExtraPower && PlayerPrefs.GetInt("shop_7") == 1)
        {
            effectModifierSM = 2;
        }
        // shop_9 doubles range and maximum range of the same four turret presets.
        if (!forceNoExtraPower && PlayerPrefs.GetInt("shop_9") == 1)
        {
            effectModifierLG = 2;

        }

        // A preset without a case keeps the field initializers and the zero weaponType.
        switch (id)
        {
            case weaponPresets.light_rockets:
            {
                weaponName = "light rockets";
                weaponType = weapon.rocket_projectiles;
                numProjectiles = 1;
                maxNumProjectiles = 4;
                weaponRange = 14f * rangeModifier;
                weaponMaxRange = 20f * rangeModifier;
                weaponCooldown = 1f;
                weaponSpeed = 1.1f;
                weaponDamage = 1f;
                weaponMinCooldown = .8f;
                weaponMaxSpeed = 2.2f;
                weaponMaxDamage = 8f;
                }
                break;
            case weaponPresets.heavy_rockets:
                {
                weaponName = "heavy rockets";
                weaponType = weapon.rocket_projectiles;
                numProjectiles = 2;
                maxNumProjectiles = 5;
                weaponRange = 13.5f* rangeModifier;
                weaponMaxRange = 22f * rangeModifier;
                weaponCooldown = 1f;
                weaponSpeed = 1.1f;
                weaponDamage = 1.1f;
                weaponMinCooldown = .8f;
                weaponMaxSpeed = 2.2f;
                weaponMaxDamage = 14f;
                }
                break;
            case weaponPresets.light_laser:
                {  
                weaponName = "laser";
                weaponType = weapon.laser;
                numProjectiles = 1;
                maxNumProjectiles = 2;
                weaponRange = 14f * rangeModifier;
                weaponMaxRange = 24f * rangeModifier;
                weaponCooldown = 2.5f;
                weaponSpeed = 1.4f;
                weaponDamage = 8.1f;
                weaponMinCooldown = 1.8f;
                weaponMaxSpeed = 1.8f;
                weaponMaxDamage = 16f;  
                }
                break;
            case weaponPresets.light_ion_pulsar:
                {
                weaponName = "ion pulsar";
                weaponType = weapon.ion_pulsar;
                numProjectiles = 2;
                maxNumProjectiles = 4;
                // The ion pulsar, atmosphere destroyer and defender presets ignore all three
                // modifiers.
                weaponRange = 9f;
                weaponMaxRange = 25f;
                weaponCooldown = 1f;
                weaponSpeed = .6f;
                weaponDamage = 1.5f;
                weaponMinCooldown = .8f;
                weaponMaxSpeed = 1.6f;
                weaponMaxDamage = 2f;
                }
                break;
            case weaponPresets.heavy_ion_pulsar:
                {
                weaponName = "ion pulsar";
                weaponType = weapon.ion_pulsar;
                numProjectiles = 4;
                maxNumProjectiles = 6;
                weaponRange = 13f;
                weaponMaxRange = 25f;
                weaponCooldown = 1f;
                weaponSpeed = .7f;
                weaponDamage = 1.5f;
                weaponMinCooldown = .8f;
                weaponMaxSpeed = 1.6f;
                weaponMaxDamage = 8f;
                }
                break;
            case weaponPresets.heavy_rocket_turret:
                {
                weaponName = "heavy rockets";
                weaponType = weapon.rocket_projectiles;
                numProjectiles = 2;
                maxNumProjectiles = 5;
                // Turrets scale range by effectModifierLG rather than rangeModifier, so shop_9,
                // not shop_6, extends them.
                weaponRange = 11f * effectModifierLG;
                weaponMaxRange = 32f * effectModifierLG;
                weaponCooldown = 2f;
                weaponSpeed = 1.8f;
                weaponDamage = 3f*effectModifierSM;
                weaponMinCooldown = 1.2f;
                weaponMaxSpeed = 4.2f;
                weaponMaxDamage = 21f*effectModifierSM;
                }
                break;
            case weaponPresets.heavy_laser_turret:
                {
                weaponName = "stationery lasers";
                weaponType = weapon.laser;
                numProjectiles = 1;
                maxNumProjectiles = 1;
                weaponRange = 15f *effectModifierLG;
                weaponMaxRange = 32f* effectModifierLG;
                weaponCooldown = 3.8f;
                weaponSpeed = .1f;
                weaponDamage = 8f*effectModifierSM;
                weaponMinCooldown = 2.2f;
                weaponMaxSpeed = 1f;
                weaponMaxDamage = 32f * effectModifierSM;
                }
                break;
            case weaponPresets.neutron_bomb_turret:
                {
                weaponName = "neutron bomb";
                weaponType = weapon.neutron_bomb;
                numProjectiles = 1;
                maxNumProjectiles = 3;
                weaponRange = 32f * effectModifierLG;
                weaponMaxRange = 48f * effectModifierLG;
                weaponCooldown = 10f;
                weaponSpeed = (2.5f); 
                weaponDamage = 20f * effectModifierSM;
                weaponMinCooldown = 4f;
                weaponMaxSpeed = 5f;
                weaponMaxDamage = 70f * effectModifierSM;
                }
                break;
            case weaponPresets.positron_gun_turret:
                {
                weaponName = "positron beam";
                weaponType = weapon.positron_gun;
                numProjectiles = 1;
                maxNumProjectiles = 1;
                weaponRange = 17f * effectModifierLG;
                weaponMaxRange = 42f * effectModifierLG;
                weaponCooldown = 4.5f;
                weaponSpeed = .1f;
                weaponDamage = 12f * effectModifierSM;
                weaponMinCooldown = 2.5f;
                weaponMaxSpeed = 0.2f;
                weaponMaxDamage = 82f * effectModifierSM;
                }
                break;
            case weaponPresets.atmosphere_destroyer:
                {
                weaponName = "antimatter ray";
                weaponType = weapon.atmosphere_destroyer;
                numProjectiles = 1;
                maxNumProjectiles = 1;
                weaponRange = 16;
                // Range equals maximum range, so the range level is 10 and the default range code
                // stays.
                weaponMaxRange = 16;
                weaponCooldown = 10;
                weaponSpeed = (1.1f);
                weaponDamage = 80f;
                weaponMinCooldown = 8f;
                weaponMaxSpeed = 2f;
                weaponMaxDamage = 120f;
                }
                break;
            case weaponPresets.defender_ion_pulsar:
                {
                weaponName = "ion wave";
                weaponType = weapon.ion_pulsar;
                numProjectiles = 1;
                maxNumProjectiles = 3;
                weaponRange = 9f;
                weaponMaxRange = 25f;
                weaponCooldown = 2f;
                weaponSpeed = .4f;
                weaponDamage = 1f;
                weaponMinCooldown = 1.3f;
                weaponMaxSpeed = .8f;
                weaponMaxDamage = 3f;
                }
                break;
            case weaponPresets.sq_light_rockets:
                { 
                weaponName = "squadron light rockets";
                weaponType = weapon.rocket_projectiles;
                numProjectiles = 4;
                maxNumProjectiles = 8;
                weaponRange = 16.5f * rangeModifier;
                weaponMaxRange = 27f * rangeModifier;
                weaponCooldown = 1f;
                weaponSpeed = 1.1f;
                weaponDamage = 2.5f;
                weaponMinCooldown = .8f;
                weaponMaxSpeed = 3.2f;
                weaponMaxDamage = 25f;
                }
                break;
            case weaponPresets.sq_heavy_rockets:
                {
                weaponName = "heavy rocket squadron";
                weaponType = weapon.rocket_projectiles;
                numProjectiles = 2;
                maxNumProjectiles = 6;
                weaponRange = 12f * rangeModifier;
                weaponMaxRange = 32f * rangeModifier;
                weaponCooldown = 2f;
                weaponSpeed = 1.8f;
                weaponDamage = 15f;
                weaponMinCooldown = 1.2f;
                weaponMaxSpeed = 4.2f;
                weaponMaxDamage = 60f;
                }
                break;
            case weaponPresets.sq_heavy_laser:
                {
                weaponName = "heavy lasers squadron";
                weaponType = weapon.laser;
                numProjectiles = 1;
                maxNumProjectiles = 1;
                weaponRange = 15f * rangeModifier;
                weaponMaxRange = 32f* rangeModifier;
                weaponCooldown = 2f;
                weaponSpeed = .1f;
                weaponDamage = 12f;
                weaponMinCooldown = .6f;
                weaponMaxSpeed = 1f;
                weaponMaxDamage = 53f;
                }
                break;
            case weaponPresets.destroyer_bomb:
                {
                weaponName = "neutron bomb";
                weaponType = weapon.neutron_bomb;
                numProjectiles = 1;
                maxNumProjectiles = 4;
                weaponRange = 32 * rangeModifier;
                weaponMaxRange = 48f * rangeModifier;
                weaponCooldown = 4.5f; 
                weaponSpeed = (2.5f); 
                weaponDamage = 35f; 
                weaponMinCooldown = 2f;
                weaponMaxSpeed = 5f; 
                weaponMaxDamage = 250f; 
                }
                break;
        }

        // Must follow the switch, because the levels are computed from the values just assigned.
        setupUpgradeStats();
    }
}
