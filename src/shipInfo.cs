/*
 * Drives one ship in a Unity scene: setting up its stats and weapons from a template, showing it
 * on screen, moving it, and levelling it up. setupShipType picks the owner from the object's tag
 * and adds statInfo and bodyWeapon components. Start reads shipOwner to pick the outline colours,
 * so the owner has to be set by then. Update and OnGUI then keep visibility, a destination
 * pointer, scavenger behaviour and health or shield bars in step with the shared status and stInfo
 * fields. sendShipTo and its variants change status and the movement target, and levelUp steps
 * weapons, stats, cargo and outline colour once per level.
 */
using System;
using UnityEngine;

public class shipInfo : MonoBehaviour
{
	public string shipName;

	public int shipOwner;

	public ship shipType;

	/// <summary>
	/// Replaced in setupShipType by a newly added statInfo component, which OnGUI and levelUp then
	/// read.
	/// </summary>
	public statInfo stInfo;

	public shipTemplate shipTempl;

	/// <summary>
	/// Start sets this to 2 and each send method sets it to 1; the scavenger logic in Update and
	/// sendShipToClosestDebris only acts while it is 2.
	/// </summary>
	public int status;

	public const int maxLevel = 8;

	private float debrisTickTime;

	private levelAi lAi;

	public int level;

	public GameObject homeDockGO;

	public bodyInfo currentlyOrbiting;

	public bodyInfo currentlyExcavating;

	public bodyWeapon[] bWeapons;

	public int mRemoteResourceTransferTickCount;

	private float mRemoteResourceTransferTickTime;

	private bodyMovement bMovement;

	private timeTrailFX tTrailFX;

	private Rect infoRect;

	public bool isFullScrn = false;

	private Camera cam;

	private float scrnHeight;

	private float irWidth;

	private Texture hpBckgTex;

	private Texture hpFillTex;

	private Texture shieldFillTex;

	private Texture powerUpTex;

	/// <summary>
	/// Seconds left to draw the power-up icon; levelUp sets it to 3 and OnGUI counts it down, so a
	/// negative value means hidden.
	/// </summary>
	private float drawPowerUpTexTimer = -1f;

	private LensFlare shipIndicator;

	public string outline_name;

	public Material outline_mat;

	/// <summary>
	/// Eight tint colours, indexed by level - 1 in levelUp, so the array length matches maxLevel.
	/// </summary>
	public Color[] outline_col;

	private GameObject outline;

	private timeTrailFX destinationPointer;

	private GameObject destinationPointerGO;

	private void Start()
	{
		this.cam = GameObject.Find("Main Camera").GetComponent<Camera>();
		this.scrnHeight = this.cam.GetScreenHeight();
		// Info rect side grows with both screen height and the ship's world width; for example,
		// with a 1000-pixel screen and a 2-unit ship it is 0.12 * 1000 * 2 = 240 pixels.
		this.irWidth = 0.12f * this.scrnHeight * this.gameObject.renderer.bounds.size.x;
		this.lAi = GameObject.Find("AI").GetComponent<levelAi>();
		this.tTrailFX = this.GetComponent<timeTrailFX>();
		// With low graphics quality the trail component is removed and the destination pointer is
		// never created, so every later use of either checks it first.
		if (this.tTrailFX && !this.lAi.gfxQuality)
		{
			UnityEngine.Object.Destroy(this.tTrailFX);
			this.tTrailFX = null;
		}
		if (this.lAi.gfxQuality)
		{
			this.destinationPointerGO = new GameObject();
			this.destinationPointer = this.destinationPointerGO.AddComponent<timeTrailFX>();
			this.destinationPointer.enabled = false;
			this.destinationPointer.emit = false;
		}
		this.infoRect = new Rect(0f, 0f, this.irWidth, this.irWidth);
		this.status = 2;
		this.debrisTickTime = 0f;
		// The outline is a separate object parented to the ship at the end of this block, so it
		// follows the ship's position and rotation.
		this.outline = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(this.outline_name, typeof(GameObject)));
		if (this.outline)
		{
			this.outline_col = new Color[8];
			this.outline.renderer.material = (Material)UnityEngine.Object.Instantiate(Resources.Load("sh_outline", typeof(Material)));
			this.outline_mat = this.outline.renderer.material;
			// Owner 1 gets one set of eight tints and every other owner gets another; index 0 is
			// used until the first level-up.
			if (this.shipOwner == 1)
			{
				this.outline_col[0] = new Color(0.3f, 0.3f, 0.3f, 1f);
				this.outline_col[1] = new Color(0.15f, 0.5f, 0f, 1f);
				this.outline_col[2] = new Color(0f, 0.5f, 0.5f, 1f);
				this.outline_col[3] = new Color(0f, 0.15f, 0.5f, 1f);
				this.outline_col[4] = new Color(0.15f, 0f, 0.5f, 1f);
				this.outline_col[5] = new Color(0.5f, 0f, 0.4f, 1f);
				this.outline_col[6] = new Color(0.5f, 0.5f, 0.3f, 1f);
				this.outline_col[7] = new Color(0.5f, 0.6f, 0.5f, 1f);
			}
			else
			{
				this.outline_col[0] = new Color(0.5f, 0f, 0f, 1f);
				this.outline_col[1] = new Color(0.5f, 0.25f, 0f, 1f);
				this.outline_col[2] = new Color(0.5f, 0.25f, 0.35f, 1f);
				this.outline_col[3] = new Color(0.5f, 0.15f, 0.5f, 1f);
				this.outline_col[4] = new Color(0.5f, 0.1f, 0.1f, 1f);
				this.outline_col[5] = new Color(0.5f, 0.2f, 0.2f, 1f);
				this.outline_col[6] = new Color(0.5f, 0.3f, 0.3f, 1f);
				this.outline_col[7] = new Color(0.5f, 0.4f, 0.4f, 1f);
			}
			if (this.tTrailFX)
			{
				this.tTrailFX.setMat((Material)UnityEngine.Object.Instantiate(Resources.Load("red_trail", typeof(Material))));
				this.tTrailFX.material.SetColor("_TintColor", this.outline_col[0]);
			}
			if (this.destinationPointer)
			{
				this.destinationPointer.setMat((Material)UnityEngine.Object.Instantiate(Resources.Load("red_trail", typeof(Material))));
				this.destinationPointer.material.SetColor("_TintColor", this.outline_col[0]);
			}
			this.outline_mat.SetColor("_TintColor", this.outline_col[0]);
			this.outline.transform.position = this.gameObject.transform.position;
			this.outline.transform.rotation = this.gameObject.transform.rotation;
			this.outline.transform.parent = this.gameObject.transform;
		}
		// Falls back to the object tagged main_star when no home dock has been assigned.
		if (this.homeDockGO == null)
		{
			this.homeDockGO = GameObject.FindGameObjectWithTag("main_star");
		}
	}

	/// <summary>
	/// Builds the ship from template sT. The tag chooses the owner (1 for Player, -1 for enemy) and
	/// the health-bar texture. Health is doubled when PlayerPrefs shop_5 is 1. Each branch then
	/// chooses the weapon, the statInfo type and the debris spawn arguments, and for owner 1 with
	/// shop_8 set, a shield scaled by the current level. Enemy branches never get a shield, and the
	/// destroyer always gets one. nuclear_bomb gets no weapon, so bWeapons stays null for it. The
	/// home dock is taken from the movement's parent body at the end.
	/// </summary>
	public void setupShipType(shipTemplate sT)
	{
		this.shipName = sT.sName;
		this.shipIndicator = this.GetComponent<LensFlare>();
		// A tag other than Player or enemy leaves shipOwner and hpFillTex unchanged.
		if (this.gameObject.tag == "Player")
		{
			this.shipOwner = 1;
			this.hpFillTex = (Texture)Resources.Load("gui_hpbar_fill", typeof(Texture));
			this.shipIndicator.color = Color.green;
		}
		else if (this.gameObject.tag == "enemy")
		{
			this.shipOwner = -1;
			this.hpFillTex = (Texture)Resources.Load("gui_hpbar_enemy_fill", typeof(Texture));
			this.shipIndicator.color = Color.red;
		}
		this.shieldFillTex = (Texture)Resources.Load("gui_shieldbar_fill", typeof(Texture));
		this.hpBckgTex = (Texture)Resources.Load("gui_hpbar", typeof(Texture));
		this.powerUpTex = (Texture)Resources.Load("icon_researchup", typeof(Texture));
		this.bMovement = this.gameObject.GetComponent<bodyMovement>();
		this.stInfo = this.GetComponent<statInfo>();
		this.shipTempl = sT;
		this.shipType = sT.sType;
		this.stInfo = this.gameObject.AddComponent<statInfo>();
		if (PlayerPrefs.GetInt("shop_5") == 1)
		{
			this.stInfo.SetupHp(2f * sT.maxHp, 2f * sT.maxHp, 0.2f);
		}
		else
		{
			this.stInfo.SetupHp(sT.maxHp, sT.maxHp, 0.2f);
		}
		bool hasShieldUpgrade = false;
		if (PlayerPrefs.GetInt("shop_8") == 1)
		{
			hasShieldUpgrade = true;
		}
		if (sT.sType == ship.light_rocket_ship || sT.sType == ship.module_carrier)
		{
			this.bWeapons = new bodyWeapon[1];
			this.bWeapons[0] = this.gameObject.AddComponent<bodyWeapon>();
			this.bWeapons[0].Setup(sT.wTemplate, this.gameObject, this.shipOwner);
			this.stInfo.setType(1, this.shipOwner);
			this.stInfo.setDebrisSpawn(true, 0, 1);
			if (this.shipOwner == 1 && hasShieldUpgrade)
			{
				this.stInfo.SetupShieldLevel(this.level, 1f);
			}
		}
		else if (sT.sType == ship.heavy_rocket_ship)
		{
			this.bWeapons = new bodyWeapon[1];
			this.bWeapons[0] = this.gameObject.AddComponent<bodyWeapon>();
			this.bWeapons[0].Setup(sT.wTemplate, this.gameObject, this.shipOwner);
			this.stInfo.setType(1, this.shipOwner);
			this.stInfo.setDebrisSpawn(true, 1, 5);
			if (this.shipOwner == 1 && hasShieldUpgrade)
			{
				this.stInfo.SetupShieldLevel(this.level, 1.1f);
			}
		}
		else if (sT.sType == ship.enemy_warfighter)
		{
			this.bWeapons = new bodyWeapon[1];
			this.bWeapons[0] = this.gameObject.AddComponent<bodyWeapon>();
			this.bWeapons[0].Setup(sT.wTemplate, this.gameObject, this.shipOwner);
			this.stInfo.setType(4, this.shipOwner);
			this.stInfo.setDebrisSpawn(true, 0, 2);
		}
		else if (sT.sType == ship.laser_ship)
		{
			this.bWeapons = new bodyWeapon[1];
			this.bWeapons[0] = this.gameObject.AddComponent<bodyWeapon>();
			this.bWeapons[0].Setup(sT.wTemplate, this.gameObject, this.shipOwner);
			this.stInfo.setType(1, this.shipOwner);
			this.stInfo.setDebrisSpawn(true, 1, 3);
			if (this.shipOwner == 1 && hasShieldUpgrade)
			{
				this.stInfo.SetupShieldLevel(this.level, 1f);
			}
		}
		else if (sT.sType == ship.enemy_bomber || sT.sType == ship.squadron_enemy_bomber)
		{
			this.bWeapons = new bodyWeapon[1];
			this.bWeapons[0] = this.gameObject.AddComponent<bodyWeapon>();
			this.bWeapons[0].Setup(sT.wTemplate, this.gameObject, this.shipOwner);
			this.stInfo.setType(4, this.shipOwner);
			this.stInfo.setDebrisSpawn(true, 1, 5);
		}
		else if (sT.sType == ship.destroyer)
		{
			this.bWeapons = new bodyWeapon[1];
			this.bWeapons[0] = this.gameObject.AddComponent<bodyWeapon>();
			this.bWeapons[0].Setup(sT.wTemplate, this.gameObject, this.shipOwner);
			this.bWeapons[0].hackDestroyerSelfDamage = true;
			this.stInfo.setDebrisSpawn(true, 1, 5);
			this.stInfo.setType(1, this.shipOwner);
			// Destroyer shields grow with the square of level + 2: level 0 gives 4, level 1 gives
			// 9.
			this.stInfo.SetupShieldLevel((this.level + 2) * (this.level + 2), 1.6f);
		}
		else if (this.shipType == ship.nuclear_bomb)
		{
			// The nuclear bomb is marked not dockable and gets no weapon.
			this.bMovement.dockable = false;
			this.stInfo.setType(2, this.shipOwner);
			this.stInfo.setDebrisSpawn(true, 1, 3);
		}
		else if (sT.sType == ship.squadron_light_rocket_ship)
		{
			this.bWeapons = new bodyWeapon[1];
			this.bWeapons[0] = this.gameObject.AddComponent<bodyWeapon>();
			this.bWeapons[0].Setup(sT.wTemplate, this.gameObject, this.shipOwner);
			this.stInfo.setType(1, this.shipOwner);
			this.stInfo.setDebrisSpawn(true, 2, 4);
			if (this.shipOwner == 1 && hasShieldUpgrade)
			{
				this.stInfo.SetupShieldLevel(this.level, 1.3f);
			}
		}
		else if (sT.sType == ship.squadron_heavy_rocket_ship)
		{
			this.bWeapons = new bodyWeapon[1];
			this.bWeapons[0] = this.gameObject.AddComponent<bodyWeapon>();
			this.bWeapons[0].Setup(sT.wTemplate, this.gameObject, this.shipOwner);
			this.stInfo.setType(1, this.shipOwner);
			this.stInfo.setDebrisSpawn(true, 1, 4);
			if (this.shipOwner == 1 && hasShieldUpgrade)
			{
				this.stInfo.SetupShieldLevel(this.level, 1.4f);
			}
		}
		else if (sT.sType == ship.squadron_laser_ship)
		{
			this.bWeapons = new bodyWeapon[1];
			this.bWeapons[0] = this.gameObject.AddComponent<bodyWeapon>();
			this.bWeapons[0].Setup(sT.wTemplate, this.gameObject, this.shipOwner);
			this.stInfo.setType(1, this.shipOwner);
			this.stInfo.setDebrisSpawn(true, 2, 5);
			if (this.shipOwner == 1 && hasShieldUpgrade)
			{
				this.stInfo.SetupShieldLevel(this.level, 1.3f);
			}
		}
		else if (sT.sType == ship.squadron_enemy_warfighter)
		{
			this.bWeapons = new bodyWeapon[1];
			this.bWeapons[0] = this.gameObject.AddComponent<bodyWeapon>();
			this.bWeapons[0].Setup(sT.wTemplate, this.gameObject, this.shipOwner);
			this.stInfo.setType(4, this.shipOwner);
			this.stInfo.setDebrisSpawn(true, 1, 2);
		}
		else
		{
			this.stInfo.setType(1, this.shipOwner);
			if (this.shipOwner == 1 && hasShieldUpgrade)
			{
				this.stInfo.SetupShieldLevel(this.level, 1f);
			}
		}
		this.homeDockGO = this.bMovement.parentBody;
	}

	/// <summary>
	/// Returns the body the movement component is attached to, or the object tagged main_star when
	/// there is none.
	/// </summary>
	public GameObject getParentBody()
	{
		if (this.bMovement.parentBody)
		{
			return this.bMovement.parentBody;
		}
		return GameObject.FindGameObjectWithTag("main_star");
	}

	private void Update()
	{
		// Ship and outline are drawn only while the main camera is enabled.
		this.gameObject.renderer.enabled = this.cam.enabled;
		if (this.outline)
		{
			this.outline.renderer.enabled = this.cam.enabled;
		}
		if (this.destinationPointer != null && this.destinationPointer.enabled)
		{
			// The pointer moves 6 units per second toward the destination. It switches itself off
			// once the squared distance is 0.8 or less, which is about 0.89 units.
			Vector3 toDestination = this.bMovement.getDestinationPos() - this.destinationPointer.gameObject.transform.position;
			if (toDestination.sqrMagnitude > 0.8f)
			{
				toDestination.Normalize();
				this.destinationPointer.gameObject.transform.Translate(6f * Time.deltaTime * toDestination);
			}
			else
			{
				this.destinationPointer.enabled = false;
				this.destinationPointer.emit = false;
			}
		}
		// Scavengers that are at status 2 look for debris every 5 seconds, and each candidate
		// passes with a 0.6 chance.
		if (this.shipType == ship.scavenger)
		{
			if (this.status == 2)
			{
				this.debrisTickTime += Time.deltaTime;
				if (this.debrisTickTime > 5f)
				{
					this.debrisTickTime = 0f;
					this.sendShipToClosestDebris(0.6f);
				}
			}
			// Remote transfer runs one tick every 2 seconds while the count is positive. Each tick
			// pulls 0.1 * cargoSize from the orbited body, so a cargoSize of 20 moves 2 per tick.
			if (this.mRemoteResourceTransferTickCount > 0)
			{
				this.mRemoteResourceTransferTickTime += Time.deltaTime;
				if (this.mRemoteResourceTransferTickTime > 2f)
				{
					this.mRemoteResourceTransferTickTime = 0f;
					this.mRemoteResourceTransferTickCount--;
					// When the count reaches zero or nothing is being orbited, the ship returns to
					// status 2 and heads for its home dock.
					if (this.currentlyOrbiting == null || this.mRemoteResourceTransferTickCount == 0)
					{
						this.status = 2;
						this.sendShipTo(this.homeDockGO);
						this.mRemoteResourceTransferTickCount = 0;
					}
					else if (this.currentlyOrbiting && !this.currentlyOrbiting.setResourcesToShip(this, 0.1f * (float)this.shipTempl.cargoSize))
					{
						this.mRemoteResourceTransferTickCount = 0;
						this.currentlyOrbiting.setDestroyed(true);
					}
				}
			}
		}
	}

	private void OnGUI()
	{
		// No GUI is drawn while the main camera is disabled, which matches the renderer toggling
		// in Update.
		if (!this.cam.enabled)
		{
			return;
		}
		if (this.drawPowerUpTexTimer > 0f)
		{
			GUI.DrawTexture(this.getShipInfoRect(-0.5f, -0.5f), this.powerUpTex);
			this.drawPowerUpTexTimer -= Time.deltaTime;
		}
		// Bars appear only while the ship is under attack. For a screen height of 800 the bar is
		// 80 by 20 pixels, centred above the ship, and 0.5 health fills 40 pixels. The shield bar
		// is stacked one bar height above.
		if (this.stInfo.underAttack)
		{
			Rect shipInfoRect = this.getShipInfoRect(0f, 0f);
			this.shipIndicator.brightness = 4f * this.stInfo.underAttackTimer;
			shipInfoRect.width = 0.1f * this.scrnHeight;
			shipInfoRect.height = 0.025f * this.scrnHeight;
			shipInfoRect.x -= 0.5f * shipInfoRect.width;
			shipInfoRect.y -= shipInfoRect.height;
			float hp = this.stInfo.getHp();
			// A full bar (hp of 0.9999 or more) is not drawn.
			if (hp < 0.9999f)
			{
				shipInfoRect.width = 0.1f * this.scrnHeight;
				GUI.DrawTexture(shipInfoRect, this.hpBckgTex);
				shipInfoRect.width = hp * shipInfoRect.width;
				GUI.DrawTexture(shipInfoRect, this.hpFillTex);
			}
			if (this.stInfo.hasShield)
			{
				float shield = this.stInfo.getShield();
				if (shield < 0.9999f)
				{
					shipInfoRect.y -= shipInfoRect.height;
					shipInfoRect.width = 0.1f * this.scrnHeight;
					GUI.DrawTexture(shipInfoRect, this.hpBckgTex);
					shipInfoRect.width = shield * shipInfoRect.width;
					GUI.DrawTexture(shipInfoRect, this.shieldFillTex);
				}
			}
		}
		else
		{
			this.shipIndicator.brightness = 0f;
		}
	}

	/// <summary>
	/// WorldToScreenPoint measures y from the bottom of the screen, and GUI measures it from the
	/// top, so y is flipped. Offsets are fractions of the rect size: (-0.5, -0.5) centres the rect
	/// on the ship. The shared infoRect field is changed in place.
	/// </summary>
	private Rect getShipInfoRect(float offsetX, float offsetY)
	{
		Vector3 scrnPos = this.cam.WorldToScreenPoint(this.gameObject.transform.position);
		scrnPos.y = this.scrnHeight - scrnPos.y;
		this.infoRect.x = scrnPos.x + offsetX * this.infoRect.width;
		this.infoRect.y = scrnPos.y + offsetY * this.infoRect.height;
		return this.infoRect;
	}

	/// <summary>
	/// The rect size is scaled by 35 / fov, so at fov 70 it is half the base size, and it is
	/// centred on the ship's screen position.
	/// </summary>
	public Rect getShipInfoCamZoomRect()
	{
		Rect result = this.infoRect;
		result.width *= 35f / this.cam.fov;
		result.height = result.width;
		Vector3 scrnPos = this.cam.WorldToScreenPoint(this.gameObject.transform.position);
		scrnPos.y = this.scrnHeight - scrnPos.y;
		result.x = scrnPos.x - 0.5f * result.width;
		result.y = scrnPos.y - 0.5f * result.height;
		return result;
	}

	public string getInfoContent()
	{
		return this.shipName;
	}

	/// <summary>
	/// Picks among non-null debris by squared distance, starting from a bound of 100000. Each
	/// candidate that is closer than the current best is accepted only if a random roll is below
	/// rndChance. The pick may therefore not be the nearest, and when nothing passes the ship is
	/// not moved.
	/// </summary>
	public void sendShipToClosestDebris(float rndChance)
	{
		if (this.status == 2 && this.lAi.bc.gDebris != null && this.lAi.bc.gDebris.Length > 0)
		{
			int closest = -1;
			float closestDist = 100000f;
			for (int i = 0; i < this.lAi.bc.gDebris.Length; i++)
			{
				if (this.lAi.bc.gDebris[i] != null)
				{
					float sqrDist = (this.lAi.bc.gDebris[i].transform.position - this.gameObject.transform.position).sqrMagnitude;
					if (closestDist > sqrDist && rndChance > UnityEngine.Random.Range(0f, 1f))
					{
						closestDist = sqrDist;
						closest = i;
					}
				}
			}
			if (closest >= 0)
			{
				this.sendShipTo(this.lAi.bc.gDebris[closest]);
			}
		}
	}

	/// <summary>
	/// Leaving any body clears currentlyOrbiting and sets status 1. The pointer restarts from the
	/// ship's current position so its trail starts at the ship.
	/// </summary>
	public void sendShipTo(GameObject go)
	{
		this.currentlyOrbiting = null;
		this.status = 1;
		this.bMovement.setDestination(go);
		if (this.destinationPointer)
		{
			this.destinationPointer.gameObject.transform.position = this.gameObject.transform.position;
			this.destinationPointer.enabled = true;
			this.destinationPointer.emit = true;
		}
	}

	/// <summary>
	/// Destroys the separate pointer object, which is not a child of the ship; OnDestroy calls
	/// this.
	/// </summary>
	public void cleanShipData()
	{
		if (this.destinationPointer)
		{
			this.destinationPointer.enabled = true;
			UnityEngine.Object.Destroy(this.destinationPointerGO);
		}
	}

	private void OnDestroy()
	{
		this.cleanShipData();
	}

	/// <summary>
	/// Like sendShipTo but aims at a point and does not start the destination pointer.
	/// </summary>
	public void sendShipToFreeSpace(Vector3 to)
	{
		this.currentlyOrbiting = null;
		this.status = 1;
		this.bMovement.setDestination(to);
	}

	public float getShipScoreValue()
	{
		return this.shipTempl.scoreValue;
	}

	/// <summary>
	/// Returns false when already at maxLevel or at or above toLevel. maxLevel is checked only
	/// before the loop, which runs up to toLevel. Each step levels every weapon and stInfo and
	/// doubles a positive cargoSize below the bound. The shared template is changed in place. Going
	/// from level 1 to 3 runs two steps.
	/// </summary>
	public bool levelUp(int toLevel)
	{
		if (this.level >= maxLevel || this.level >= toLevel)
		{
			return false;
		}
		this.drawPowerUpTexTimer = 3f;
		for (int i = this.level; i < toLevel; i++)
		{
			if (this.bWeapons != null)
			{
				for (int j = 0; j < this.bWeapons.Length; j++)
				{
					this.bWeapons[j].levelUp();
				}
			}
			this.stInfo.levelUp();
			if (this.shipTempl.cargoSize > 0 && this.shipTempl.cargoSize < 9.663676e+08f)
			{
				this.shipTempl.cargoSize *= 2;
			}
			this.level++;
			// After the increment, level n uses colour n - 1, so level 1 keeps the starting tint
			// and level 2 gets index 1. The colour changes only while that index fits in
			// outline_col.
			if (this.outline_mat && this.outline_col.Length > this.level - 1)
			{
				this.outline_mat.SetColor("_TintColor", this.outline_col[this.level - 1]);
				if (this.tTrailFX)
				{
					this.tTrailFX.material.SetColor("_TintColor", this.outline_col[this.level - 1]);
				}
				if (this.destinationPointer)
				{
					this.destinationPointer.material.SetColor("_TintColor", this.outline_col[this.level - 1]);
				}
			}
		}
		return true;
	}
}
