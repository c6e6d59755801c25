/*
 * Builds the data for one building type from an integer id: the constructor's switch fills in the
 * name, mesh and icon asset names, build time, score, a cost array and an optional product array
 * scaled by four multipliers. Once cost is set, its text is cached in costStr, and levelUp later
 * grows buildTime, production and cost in place before rebuilding that text, so getCostStr always
 * matches the current cost. Per-product countdown timers start at -1 and are only decreased by
 * tickProduction once something outside this class makes them non-negative. checkFunds tests one
 * resource against the scaled cost, and getParsedValue turns large numbers into short G/M/k text.
 */
using UnityEngine;
using System.Linq;

//Building baseclass, handles price,name and a visual description
public class buildingTemplate
{
    public int buildId;                             //buildings ID
    public bool isDiscovered;                       //Building available from start?
    public string buildingName;                     //Show to the user!

    public GameObject baseGO;                       //Visual object
    public string meshName;                         //Filepath

    public bodyResource[] cost;                     //Cost per building
    public bodyResource[] product;                  //(optional): Resources produced
    /// <summary>
    /// Parallel to product and filled with 8 for every entry by the constructor; null whenever
    /// product is null.
    /// </summary>
    public float[] productTick;                     //Per tick temp for development
    /// <summary>
    /// Parallel to product; each entry starts at -1, and tickProduction only counts down entries
    /// that are zero or above.
    /// </summary>
    public float[] productTickTime;                 //per tick remaining timer

    private Texture iconTex;                        //(optional): use building as texture

    public float buildTime;                         //Max. time per build

    public float scoreValue;                        //Score this building gives you
    public bool isNew;

    /// <summary>
    /// Cached cost text, rebuilt by setCostStr after construction and after every levelUp.
    /// </summary>
    private string costStr = string.Empty;

    //Constructor
    public buildingTemplate(int id, float mulSteelProd, float mulHydroProd, float mulSiliconProd, float mulUranProd, bool addExtraProduction)
    {
        buildId = id;

        // Fallback mesh, kept only by the default case because ids 0 to 10 each set their own
        // meshName.
        meshName = "b_shipdock_pref";
        isDiscovered = false;

        // Ids 0 to 10 are known. Any other id falls to default, which leaves cost, product and
        // iconTex null and buildTime and scoreValue at 0.
        switch (id)
        {

            case 0:
                buildingName = "Steel factory"; meshName = "b_steelfactory_pref";
                iconTex = (Texture)Resources.Load("icon_b_steelfactory", typeof(Texture));
                buildTime = 5;
                cost = new bodyResource[2];
                cost[0] = new bodyResource(0, 15);
                cost[1] = new bodyResource(2, 5);

                // With extra production all four resource indices are produced, each base amount
                // times its multiplier: steel pairs with index 0, hydro with 1, silicon with 2 and
                // uranium with 3. For example, mulSteelProd 1.5 gives product[0] a value of 9.
                if (addExtraProduction)
                {
                    product = new bodyResource[4];
                    product[0] = new bodyResource(0, 6 * mulSteelProd);
                    product[1] = new bodyResource(2, 2 * mulSiliconProd);
                    product[2] = new bodyResource(1, 4 * mulHydroProd);
                    product[3] = new bodyResource(3, 3 * mulUranProd);
                }
                else
                {
                    // Without extra production ids 0 to 2 still produce two resources. Array
                    // position is not the resource index: here product[1] is index 2, while id 1
                    // puts index 1 first.
                    product = new bodyResource[2];
                    product[0] = new bodyResource(0, 6 * mulSteelProd);
                    product[1] = new bodyResource(2, 2 * mulSiliconProd);
                }
                scoreValue = 10;
                break;
            case 1:
                buildingName = "Hydrogen plant"; meshName = "b_hydroplant";
                iconTex = (Texture)Resources.Load("icon_b_hydroplant", typeof(Texture)); 
                buildTime = 8;
                cost = new bodyResource[2];
                cost[0] = new bodyResource(0, 120);
                cost[1] = new bodyResource(2, 120);

                if (addExtraProduction)
                {
                    product = new bodyResource[4];
                    product[0] = new bodyResource(0, 4 * mulSteelProd);
                    product[1] = new bodyResource(2, 2 * mulSiliconProd);
                    product[2] = new bodyResource(1, 6 * mulHydroProd);
                    product[3] = new bodyResource(3, 3 * mulUranProd);
                }
                else
                {
                    product = new bodyResource[2];
                    product[0] = new bodyResource(1, 6 * mulHydroProd);
                    product[1] = new bodyResource(0, 4 * mulSteelProd);
                }
                scoreValue = 30;
                break;

            case 2:
                buildingName = "Uranium plant"; meshName = "b_uraniumplant";
                iconTex = (Texture)Resources.Load("icon_b_uraniumplant", typeof(Texture));
                buildTime = 15;
                cost = new bodyResource[2];
                cost[0] = new bodyResource(0, 100);
                cost[1] = new bodyResource(2, 150);

                if (addExtraProduction)
                {
                    product = new bodyResource[4];
                    product[0] = new bodyResource(0, 4 * mulSteelProd);
                    product[1] = new bodyResource(2, 2 * mulSiliconProd);
                    product[2] = new bodyResource(1, 6 * mulHydroProd);
                    product[3] = new bodyResource(3, 8 * mulUranProd);
                }
                else
                {
                    product = new bodyResource[2];
                    product[0] = new bodyResource(3, 8 * mulUranProd);
                    product[1] = new bodyResource(0, 4 * mulSteelProd);
                }
                scoreValue = 60;
                break;

            case 3:
                buildingName = "Ship dock"; meshName = "b_shipdock_pref";
                buildTime = 10;
                cost = new bodyResource[2];
                cost[0] = new bodyResource(0, 50);
                cost[1] = new bodyResource(2, 15);
                iconTex = (Texture)Resources.Load("icon_b_shipdock", typeof(Texture));

                // For ids 3 to 10 production exists only with addExtraProduction, always with base
                // amounts 3, 2, 3, 3. Otherwise product stays null.
                if (addExtraProduction)
                {
                    product = new bodyResource[4];
                    product[0] = new bodyResource(0, 3 * mulSteelProd);
                    product[1] = new bodyResource(2, 2 * mulSiliconProd);
                    product[2] = new bodyResource(1, 3 * mulHydroProd);
                    product[3] = new bodyResource(3, 3 * mulUranProd);
                }

                scoreValue = 20;
                break;

            case 4:
                buildingName = "Shield generator";
                buildTime = 12;

                cost = new bodyResource[4];
                cost[0] = new bodyResource(0, 40);
                cost[1] = new bodyResource(1, 120);
                cost[2] = new bodyResource(2, 500);
                cost[3] = new bodyResource(3, 600);
                meshName = "b_shieldgen";
                iconTex = (Texture)Resources.Load("icon_b_shieldgen", typeof(Texture));

                if (addExtraProduction)
                {
                    product = new bodyResource[4];
                    product[0] = new bodyResource(0, 3 * mulSteelProd);
                    product[1] = new bodyResource(2, 2 * mulSiliconProd);
                    product[2] = new bodyResource(1, 3 * mulHydroProd);
                    product[3] = new bodyResource(3, 3 * mulUranProd);
                }

                scoreValue = 40;
                break;

            case 5:
                buildingName = "Outpost"; 
                buildTime = 16;
                cost = new bodyResource[4];
                cost[0] = new bodyResource(0, 2200);
                cost[1] = new bodyResource(1, 1000);
                cost[2] = new bodyResource(2, 2000);
                cost[3] = new bodyResource(3, 1500);

                if (addExtraProduction)
                {
                    product = new bodyResource[4];
                    product[0] = new bodyResource(0, 3 * mulSteelProd);
                    product[1] = new bodyResource(2, 2 * mulSiliconProd);
                    product[2] = new bodyResource(1, 3 * mulHydroProd);
                    product[3] = new bodyResource(3, 3 * mulUranProd);
                }

                meshName = "b_outpost";
                iconTex = (Texture)Resources.Load("icon_b_outpost", typeof(Texture));
                scoreValue = 160;
                break;


            case 6:
                buildingName = "Missle turret"; buildTime = 5;
                cost = new bodyResource[2];
                cost[0] = new bodyResource(0, 40);
                cost[1] = new bodyResource(1, 20);
                meshName = "b_turret_pref";
                iconTex = (Texture)Resources.Load("icon_b_rocket_turret", typeof(Texture));

                if (addExtraProduction)
                {
                    product = new bodyResource[4];
                    product[0] = new bodyResource(0, 3 * mulSteelProd);
                    product[1] = new bodyResource(2, 2 * mulSiliconProd);
                    product[2] = new bodyResource(1, 3 * mulHydroProd);
                    product[3] = new bodyResource(3, 3 * mulUranProd);
                }

                scoreValue = 15;
                break;
            case 7:
                buildingName = "Laser turret"; buildTime = 5;
                cost = new bodyResource[3];
                cost[0] = new bodyResource(0, 10);
                cost[1] = new bodyResource(2, 120);
                cost[2] = new bodyResource(3, 80);
                meshName = "b_laser_pref";
                iconTex = (Texture)Resources.Load("icon_b_laser_turret", typeof(Texture));

                if (addExtraProduction)
                {
                    product = new bodyResource[4];
                    product[0] = new bodyResource(0, 3 * mulSteelProd);
                    product[1] = new bodyResource(2, 2 * mulSiliconProd);
                    product[2] = new bodyResource(1, 3 * mulHydroProd);
                    product[3] = new bodyResource(3, 3 * mulUranProd);
                }

                scoreValue = 30;
                break;
            case 8:
                buildingName = "Neutron bomb"; buildTime = 6;
                cost = new bodyResource[3];
                cost[0] = new bodyResource(0, 250);
                cost[1] = new bodyResource(2, 200);
                cost[2] = new bodyResource(3, 100);
                meshName = "b_bomb";
                iconTex = (Texture)Resources.Load("icon_b_bomb_turret", typeof(Texture));

                if (addExtraProduction)
                {
                    product = new bodyResource[4];
                    product[0] = new bodyResource(0, 3 * mulSteelProd);
                    product[1] = new bodyResource(2, 2 * mulSiliconProd);
                    product[2] = new bodyResource(1, 3 * mulHydroProd);
                    product[3] = new bodyResource(3, 3 * mulUranProd);
                }

                scoreValue = 120;
                break;

            case 9:
                buildingName = "Positron gun"; buildTime = 12;
                cost = new bodyResource[4];
                cost[0] = new bodyResource(0, 400);
                cost[1] = new bodyResource(1, 800);
                cost[2] = new bodyResource(2, 600);
                cost[3] = new bodyResource(3, 900);
                meshName = "b_anti_pref";
                iconTex = (Texture)Resources.Load("icon_b_anti_turret", typeof(Texture));

                if (addExtraProduction)
                {
                    product = new bodyResource[4];
                    product[0] = new bodyResource(0, 3 * mulSteelProd);
                    product[1] = new bodyResource(2, 2 * mulSiliconProd);
                    product[2] = new bodyResource(1, 3 * mulHydroProd);
                    product[3] = new bodyResource(3, 3 * mulUranProd);
                }

                scoreValue = 220;
                break;

            case 10:
                buildingName = "Nano-drones"; buildTime = 6;
                cost = new bodyResource[3];
                cost[0] = new bodyResource(1, 500);
                cost[1] = new bodyResource(2, 600);
                cost[2] = new bodyResource(3, 1000);
                meshName = "b_drones";
                iconTex = (Texture)Resources.Load("icon_b_drones", typeof(Texture));

                if (addExtraProduction)
                {
                    product = new bodyResource[4];
                    product[0] = new bodyResource(0, 3 * mulSteelProd);
                    product[1] = new bodyResource(2, 2 * mulSiliconProd);
                    product[2] = new bodyResource(1, 3 * mulHydroProd);
                    product[3] = new bodyResource(3, 3 * mulUranProd);
                }

                scoreValue = 800;
                break;

            // An unknown id still yields a usable object, named "debug" and marked discovered.
            default:
                Debug.Log("wrong building setup!"); 
                buildingName = "debug"; 
                isDiscovered = true;
                break;





        }

        // Timer arrays are created only when product exists, so tickProduction must handle them
        // being null.
        if (product != null)
        {
            productTick = new float[product.Length];
            productTickTime = new float[product.Length];
            for (int i = 0; i < product.Length; i++)
            {
                // -1 marks the timer as idle, because tickProduction skips negative entries.
                productTickTime[i] = -1;
                productTick[i] = 8;
            }
        }
        


        // Runs after the switch so the text reflects the cost that was just chosen; with a null
        // cost it stays empty.
        setCostStr();
    }

    private void setCostStr()
    {
        // Cleared first so that a rebuild after levelUp replaces the old text instead of appending
        // to it.
        costStr = string.Empty;

        if (cost == null)
        {
            return;
        }

        for (int i = 0; i < cost.Length; i++)
        {
            // Each entry adds its short name, its value and a space, so the finished text ends
            // with a trailing space.
            costStr += cost[i].resShortName + cost[i].resValue.ToString() + " ";
        }
    }

    /// <summary>
    /// Uses no instance state. The tests are strict, so exactly 1000000 falls to the k branch as
    /// "1000.0k". 1500 gives "1.5k", 2500000 gives "2.50M", and 999.99 is not above 999.99f, so
    /// "#0" rounds it to "1000".
    /// </summary>
    public string getParsedValue(float val)
    {
        if (val > 1000000000)
        {
            return (val / 1000000000).ToString("#.00") + "G";
        }
        if (val > 1000000)
        {
            return (val / 1000000).ToString("#.00") + "M";
        }

        if (val > 999.99f)
        {
            return (val / 1000).ToString("#.0") + "k";
        }

        return val.ToString("#0");
    }

    public string getCostStr()
    {
        return costStr;
    }

    /// <summary>
    /// Only counts timers down and produces nothing itself. A timer at 0.1 ticked by 0.5 ends at
    /// -0.4 and is skipped from then on.
    /// </summary>
    public void tickProduction(float deltaTime)
    {
        if(productTickTime != null)

        {
            for (int i = 0; i < productTickTime.Length; i++)
            {
                if (productTickTime[i] >= 0)
                {
                    productTickTime[i] -= deltaTime;
                }
            }
        }


        

    }

    /// <summary>
    /// Checks only the one resource passed in; a resource not in cost passes. Example: a cost of 15
    /// with globalCostMul 2 and bR.resValue 25 fails, since 25 &lt; 30. No loop break, so every
    /// matching entry is tested.
    /// </summary>
    public bool checkFunds(bodyResource bR, float globalCostMul)
    {
        bool funds = true;

        for (int i = 0; i < cost.Length; i++)
        {
            if (bR.resIndex == cost[i].resIndex)
            {
                if (bR.resValue < globalCostMul * cost[i].resValue)
                {
                    funds = false;
                }
            }

        }
        return funds;
    }

    /// <summary>
    /// Mutates this instance in place, so each call compounds on the previous level's values.
    /// </summary>
    public void levelUp()
    {
        // Growth slows with the square root: 5 becomes 5 + 1.6 × 2.236 ≈ 8.58.
        buildTime = buildTime + 1.6f * Mathf.Sqrt(buildTime);

        if (product != null)
        {
            for (int i = 0; i < product.Length; i++)
            {
                // Roughly doubles each amount and adds one: 6 becomes 6 + (int)7.5 = 13.
                product[i].resValue = product[i].resValue + (int)(product[i].resValue + 1.5f);
            }
        }

        // Upper clamp for any single cost after scaling.
        float maxCost = 500000000000;

        // Unlike product, cost is not null-checked here.
        for (int i = 0; i < cost.Length; i++)
        {
            // The square-root factor is truncated to an int before multiplying. 15 gives sqrt(8.5)
            // ≈ 2.92, truncated to 2, so 30. 120 gives sqrt(61) ≈ 7.81, truncated to 7, so 840. A
            // cost of 0 stays 0.
            cost[i].resValue = cost[i].resValue * (int)Mathf.Sqrt(0.5f * cost[i].resValue + 1.0f);
            // The three reductions run in order on the updated value, so 3e9 is first halved to
            // 1.5e9 and then multiplied by 0.05 to 7.5e7.
            if (cost[i].resValue > 1000000)
            {
                cost[i].resValue *= 0.5f;
            }
            if (cost[i].resValue > 1000000000)
            {
                cost[i].resValue *= 0.05f;
            }
            // Applied last, after both reductions, so it only catches values still above the
            // limit.
            if (cost[i].resValue > maxCost)
            {
                cost[i].resValue = maxCost - 1000;
            }
        }

        // Keeps the cached text in step with the raised cost.
        setCostStr();
    }

    /// <summary>
    /// Returns only the name; cost and production are not included.
    /// </summary>
    public string getBuildingsContent()
    {

        return  buildingName  ;
                

    }

    /// <summary>
    /// Null for an unknown id, since the default case loads no icon.
    /// </summary>
    public Texture getBuildingsIcon()
    {
        return iconTex;
    }

}
