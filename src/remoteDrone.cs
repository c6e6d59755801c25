/*
 * Runs a drone that waits hidden at its dock, flies straight at a target, damages it on contact
 * and returns to wait again. Setup supplies the dock, type, damage, main target and speed. Update
 * alternates between counting down the cooldown and flying toward targetGO. If the dock or every
 * target is gone when it would launch or return, the drone destroys itself.
 */
using UnityEngine;

public class remoteDrone : MonoBehaviour
{
	public drone dType;
	
	float hpDestrPercentage;
	float selfDestrMagnitude = 1f;
	float shieldDestrPercentage = 0.05f;
	float cooldownTimer = 5.0f;
	float droneCooldownTime = 5.0f;
	
	float droneSpeed = 1.8f;
	
	GameObject homeDock;
	GameObject targetGO;
	GameObject mainTargetGO;
		
	Object basePS;
	LensFlare lf;
	
	levelAi lAi;
	
	int level = 1;
	int maxLevel = 8;
	
	void Start()
	{		
		basePS = Resources.Load("fxExplosionProjectile");
		gameObject.renderer.enabled = false;		
		
		lAi = GameObject.Find("AI").GetComponent<levelAi>();
		
		lf = gameObject.GetComponent<LensFlare>();
		lf.enabled = false;
	}
	
	public void Setup(GameObject dock, drone type, float mag, GameObject mTarget, float dSpeed)
	{
		homeDock = dock;
		dType = type;
		selfDestrMagnitude = mag;
		
		mainTargetGO = mTarget;
		
		cooldownTimer = droneCooldownTime;
		
		droneSpeed = dSpeed;
	}
	
	void Update()
	{
		if (targetGO) {
			
			float checkSize = 0.06f;
			if (targetGO.renderer) {
				if (0.5f * targetGO.renderer.bounds.size.x > 0.03f) {
					checkSize = 0.5f * targetGO.renderer.bounds.size.x;
				}
			}
			
			// checkSize is a squared radius: half the target's renderer width, or 0.06 when that
			// is 0.03 or less.
			if ( (targetGO.transform.position - gameObject.transform.position).sqrMagnitude < checkSize) {
				Instantiate(basePS, gameObject.transform.position, gameObject.transform.rotation);
				statInfo sInfo = targetGO.GetComponent<statInfo>();
				if (sInfo) {
					// EMP drones deal shield and hull percentages; hpDestrPercentage starts at
					// zero, so hull damage begins only after levelUp. Other types pass
					// selfDestrMagnitude to addDamage.
					if (dType == drone.emp) {
						if (shieldDestrPercentage > 0) {
							sInfo.addShieldDamage(shieldDestrPercentage, gameObject.transform.position);
						}
						if (hpDestrPercentage > 0) {
							sInfo.addHpDamage(hpDestrPercentage, gameObject.transform.position);	
						}
					} else {
						sInfo.addDamage(selfDestrMagnitude, gameObject.transform.position);
					}
				}
				targetGO = null;
				if (homeDock != null) {
					gameObject.transform.position = homeDock.transform.position;
					gameObject.renderer.enabled = false;
					lf.enabled = false;
					cooldownTimer = droneCooldownTime;
				} else {
					Destroy(gameObject);	
				}
			} else {
				// Aims at the target's current position each frame, so a moving target is
				// followed.
				Vector3 curveDir = (targetGO.transform.position - gameObject.transform.position);
				curveDir.Normalize();
				Vector3 moveDir = droneSpeed * curveDir * Time.deltaTime;
				Vector3 newPosition = gameObject.transform.position + moveDir;
				gameObject.transform.LookAt(newPosition);
				gameObject.transform.position = newPosition;
			}
		} else {
			if (cooldownTimer > 0) {
				cooldownTimer -= Time.deltaTime;
				if (cooldownTimer <= 0) {
					// Without a main target, the first non-null enemy spawn point becomes it.
					if (mainTargetGO == null) {
						if (lAi.enemySpawnPoint != null) {
							for (int i = 0; i < lAi.enemySpawnPoint.Length; i++) {
								if (lAi.enemySpawnPoint[i] != null) {
									mainTargetGO = lAi.enemySpawnPoint[i];
									break;	
								}
							}
						}
					}
					if (homeDock != null && mainTargetGO != null) {
						targetGO = mainTargetGO;
						gameObject.renderer.enabled = true;
						lf.enabled = true;
					} else {
						Destroy(gameObject);	
					}
				}
			}
		}
	}
	
	public void levelUp()
	{
		// At most seven upgrades: at level 8 the drone has 0.35 hull and 0.75 shield percentage
		// and has gained 1.75 speed.
		if (level < maxLevel) {
			level++;
			hpDestrPercentage += 0.05f;
			shieldDestrPercentage += 0.1f;
			droneSpeed += 0.25f;
		}
	}
}
