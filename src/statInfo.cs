/*
 * Keeps a unit's hull and optional shield and applies damage, with the shield absorbing hits
 * before the hull. When the hull reaches zero, die marks the unit dead, then makes its explosion,
 * sound, debris and any nuclear blast, and either frees the building's tile or destroys the
 * object. A unit with selfDestroyable off is only marked dead; its explosion and debris come later
 * from preDestroy, which runs once.
 */
using UnityEngine;

//hull, shield and the end of every unit: ships, buildings, planet halos, enemy bases
public class statInfo : MonoBehaviour {
	//0 building, 1 ship or planet halo, 2 nuclear bomb, 3 enemy base, 4 enemy ship
	private int sType = 1;

	//hull
	private float hp = 1.0f;
	private float maxHp = 1.0f;

	//shield - takes damage before the hull
	public bool hasShield = false;
	private int shieldLevel = 0;
	private float shieldFactor = 0.0f;
	private float shield = 0.0f;
	private float maxShield = 0.0f;

	public bool isDead = false;
	public bool underAttack = false;
	public float underAttackTimer = 0.0f;
	private float underAttackTime = 3.0f; //seconds underAttack lasts after a hit

	public bool selfDestroyable = true; //false: planet halo, stays when at 0 hull
	public int expSound = 0; //0 small, 1 large
	public bodyBuilding bBuilding = null;

	//debris
	private bool debrisSpawn = false;
	private int minDebris = 0;
	private int maxDebris = 0;
	private float debrisScatter = 0.5f;

	//nuclear bomb blast
	private float nuclearLasts = 1.0f;
	private float nuclearMagnitude = 100.0f;

	private Object basePS = null;
	private bool preDestroyDone = false;
	private levelAi lAi = null;

	public void SetupHp(float h, float maxH, float p3) {
		maxHp = maxH;
		hp = Mathf.Clamp(h, 0.0f, maxHp);
		if(hasShield) {
			// The shield is rebuilt here only if SetupShieldLevel ran first; for example, level 1
			// with maxHp 100 gives a full shield of 200.
			maxShield = (shieldLevel+1)*shieldFactor*maxHp;
			shield = maxShield;
		}
	}

	public void setType(int type, int owner = -1) {
		sType = type;
	}

	public void setDebrisSpawn(bool spawn, int minNum, int maxNum) {
		debrisSpawn = spawn;
		minDebris = minNum;
		maxDebris = maxNum;
	}

	public void SetupShieldLevel(int level, float size) {
		hasShield = true;
		shieldLevel = level;
		shieldFactor = 1.0f; //size does not change the shield's strength
		// For example, level 2 with maxHp 50 gives 150; called before SetupHp, it uses maxHp 1
		// until SetupHp recomputes it.
		maxShield = (shieldLevel+1)*shieldFactor*maxHp;
		shield = maxShield;
	}

	public void levelUp() {
		if(isDead) {
			return;
		}
		// Hull grows by the square root of the old maximum, for example 100 to 110, and damage
		// already taken stays the same; a level 0 shield becomes level 1, going from 100 to 220,
		// and gains 120.
		float addHp = Mathf.Sqrt(maxHp);
		maxHp += addHp;
		hp += addHp;
		if(hasShield) {
			shieldLevel++;
			float newMaxShield = (shieldLevel+1)*shieldFactor*maxHp;
			shield += newMaxShield-maxShield;
			maxShield = newMaxShield;
		}
	}

	public void addDamage(float damage, Vector3 fromPos) {
		if(isDead || damage <= 0.0f) {
			return;
		}
		setUnderAttack();
		if(hasShield && shield > 0.0f) {
			// For example, a shield of 30 hit for 50 drops to 0, and the hull takes the remaining
			// 20.
			float absorbed = Mathf.Min(shield, damage);
			shield -= absorbed;
			damage -= absorbed;
		}
		damageHull(damage);
	}

	public void addHpDamage(float fraction, Vector3 fromPos) {
		if(isDead || fraction <= 0.0f) {
			return;
		}
		setUnderAttack();
		// The fraction is of maxHp and skips the shield.
		damageHull(fraction*maxHp);
	}

	public void addShieldDamage(float fraction, Vector3 fromPos) {
		if(isDead || fraction <= 0.0f || !hasShield) {
			return;
		}
		setUnderAttack();
		// This reduces only the shield, by a fraction of maxShield, and can never kill the unit.
		shield = Mathf.Clamp(shield-fraction*maxShield, 0.0f, maxShield);
	}

	//0..1
	public float getHp() {
		if(maxHp <= 0.0f) {
			return 0.0f;
		}
		return Mathf.Clamp(hp/maxHp, 0.0f, 1.0f);
	}

	public float getHpF() {
		return hp;
	}

	//0..1
	public float getShield() {
		if(!hasShield || maxShield <= 0.0f) {
			return 0.0f;
		}
		return Mathf.Clamp(shield/maxShield, 0.0f, 1.0f);
	}

	public float getShieldF() {
		if(!hasShield) {
			return 0.0f;
		}
		return shield;
	}

	public Object getBasePS() {
		if(basePS == null) {
			if(sType == 3) {
				basePS = Resources.Load("fxBlastPlanet");
			} else {
				basePS = Resources.Load("fxExplosionProjectile");
			}
		}
		return basePS;
	}

	//planet halo: its end, just before its planet is destroyed
	public void preDestroy() {
		// Setting isDead here makes all later damage, and die itself, return early.
		if(preDestroyDone) {
			return;
		}
		preDestroyDone = true;
		isDead = true;
		hp = 0.0f;
		spawnExplosion();
		spawnDebris();
	}

	void Update() {
		if(underAttackTimer > 0.0f) {
			underAttackTimer -= Time.deltaTime;
			if(underAttackTimer <= 0.0f) {
				underAttackTimer = 0.0f;
				underAttack = false;
			}
		}
	}

	private void setUnderAttack() {
		underAttack = true;
		underAttackTimer = underAttackTime;
	}

	private void damageHull(float damage) {
		hp -= damage;
		if(hp <= 0.0f) {
			hp = 0.0f;
			die();
		}
	}

	private void die() {
		if(isDead) {
			return;
		}
		isDead = true;
		hp = 0.0f;

		if(!selfDestroyable) {
			//planet halo stays at 0 hull, its planet is destroyed by the weapon; see preDestroy
			return;
		}

		findAi();
		// A unit counts as a building only when it has both bodyBuilding and a tile.
		bool isBuilding = bBuilding && bBuilding.bTile;
		if(!isBuilding) {
			//a building's explosion is made by bodyBuilding.destroyBuilding
			spawnExplosion();
		}
		if(lAi && lAi.bc) {
			lAi.bc.p_expSound(expSound, getSoundVolume());
		}
		spawnDebris();

		//nuclear bomb blasts its area
		if(sType == 2 && lAi) {
			lAi.setExplosion(gameObject.transform.position, nuclearLasts, nuclearMagnitude, true);
		}

		//building frees its tile
		if(isBuilding) {
			bBuilding.bTile.delBuilding();
		} else {
			Destroy(gameObject);
		}
	}

	private void findAi() {
		if(lAi == null) {
			GameObject ai = GameObject.Find("AI");
			if(ai) {
				lAi = ai.GetComponent<levelAi>();
			}
		}
	}

	private float getSoundVolume() {
		GameObject camGO = GameObject.Find("Main Camera");
		// Large explosions always play at full volume; for example, a squared distance of 20 gives
		// (1-0.1)² = 0.81, and 100 gives 0.25, raised to the 0.3 floor.
		if(camGO == null || expSound == 1) {
			return 1.0f;
		}
		Vector3 camPos = camGO.transform.position;
		float vol = Mathf.Pow(camPos.x-gameObject.transform.position.x, 2.0f) + Mathf.Pow(camPos.y-gameObject.transform.position.y, 2.0f);
		vol /= 200.0f;
		vol = Mathf.Pow(Mathf.Clamp(1.0f-vol, 0.0f, 1.0f), 2.0f);
		return Mathf.Clamp(vol, 0.3f, 1.0f);
	}

	private void spawnExplosion() {
		Object ps = getBasePS();
		if(ps) {
			Instantiate(ps, gameObject.transform.position, gameObject.transform.rotation);
		}
	}

	private void spawnDebris() {
		if(!debrisSpawn) {
			return;
		}
		Object debrisPref = Resources.Load("debris_piece");
		if(debrisPref == null) {
			return;
		}
		// The integer Random.Range excludes its upper bound, so the +1 makes maxDebris reachable.
		int numDebris = Random.Range(minDebris, maxDebris+1);
		Vector3 here = gameObject.transform.position;
		for(int i=0; i<numDebris; i++) {
			Vector3 offset = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), 0.0f);
			// Replacing a near-zero offset keeps Normalize from producing a useless direction.
			if(offset.sqrMagnitude < 0.0001f) {
				offset.x = 1.0f;
			}
			offset.Normalize();
			// Pieces start 0.1 to 0.5 units from the centre when debrisScatter is 0.5.
			offset = Random.Range(0.2f, 1.0f)*debrisScatter*offset;

			GameObject debrisGO = Instantiate(debrisPref, here+offset, Quaternion.identity) as GameObject;
			if(debrisGO == null) {
				continue;
			}
			debrisGO.tag = "debris";
			//an asteroid the scavengers can mine (resources are made by its bodyInfo.Start)
			bodyInfo dInfo = debrisGO.GetComponent<bodyInfo>();
			if(dInfo) {
				dInfo.bodyType = 2;
				dInfo.bodyOwner = 0;
				dInfo.isStatic = false;
			}
			debrisMovement dM = debrisGO.GetComponent<debrisMovement>();
			if(dM) {
				// Each piece is pushed outward along its own offset direction.
				dM.addFakeForce(Random.Range(0.2f, 1.0f), offset);
			}
		}
	}
}
