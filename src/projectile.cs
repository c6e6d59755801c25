/*
 * Flies a reusable projectile from its launcher to a target along a randomized cubic Bezier curve
 * and adds damage when it gets close. Setup must run first: it caches the camera and level
 * controller, loads effects and stores speed and damage maxima. Shoot activates an idle projectile
 * through setActive, which builds the control points and hit radius. Update advances the curve
 * each frame until a hit, a lost target or the lifetime ends it, and setActive(false) hides it
 * again.
 */
using UnityEngine;

public class projectile : MonoBehaviour
{
	public bool isActive;
	public bool isFrozen;
	
	public Object basePS;
	public GameObject targetGO;
	Vector3 targetDir;
	
	public float avgDamage;
	float maxAvgDamage;
	public float weaponDamageMul;
	public float damageDone;
	
	public Camera cam;
	Vector3 currVelDir;
	timeTrailFX tTrailFX;
	ParticleSystem propFX;
	
	public float projSpeed;
	float maxProjSpeed;
	float projLife;
	float maxProjLife = 5;
	
	Vector3[]bPoints;
	float t;
	float checkSize = 0.06f;
	
	bool launcherPresent;
	Transform launcherTransform;
	
	Vector3 oversizeScale;
	Vector3 normalsizeScale;
	
	AudioSource expSound;
	levelAi lAi;
	
	public void Setup(float pSpeed, float mSpeed, float pDamage, float mDamage, bool isF, Transform lTransform, bool lPresent)
	{
		cam = GameObject.Find("Main Camera").GetComponent<Camera>();
		currVelDir = new Vector3(0,0,0);
		
		basePS = Resources.Load("fxExplosionProjectile");
		
		lAi = GameObject.Find("AI").GetComponent<levelAi>();
		if (lAi.bc.guiSounds) {
			expSound = GetComponent<AudioSource>();
		}
		
		tTrailFX = gameObject.GetComponent<timeTrailFX>();
		// Without gfxQuality the trail component is removed, not just disabled.
		if (tTrailFX && !lAi.gfxQuality) {
			Destroy(tTrailFX);
			tTrailFX = null;
		}
		
		oversizeScale = new Vector3(6,6,6);
		normalsizeScale = new Vector3(1,1,1);
		
		isActive = false;
		isFrozen = isF;
		gameObject.renderer.enabled = false;
		Vector3 temp = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), 
									UnityEngine.Random.Range(-1.0f, 1.0f), 
									UnityEngine.Random.Range(-1.0f, 1.0f));
		// A near-zero vector has no usable direction, so it is replaced by the x axis.
		if (temp.sqrMagnitude < 0.0001f) {
			temp.x = 1;	
		}
		temp.Normalize();
		targetDir = temp;	
		bPoints = new Vector3[4];
		bPoints[0] = Vector3.zero;
		bPoints[1] = Vector3.zero;
		bPoints[2] = Vector3.zero;
		bPoints[3] = Vector3.zero;
		
		avgDamage = pDamage;
		weaponDamageMul = 1f;
		damageDone = 0;

		projSpeed = pSpeed;
		maxAvgDamage = mDamage;
		maxProjSpeed = mSpeed;
		launcherPresent = lPresent;
		launcherTransform = lTransform;
		
		GameObject createdCloseUp = (GameObject) Instantiate(Resources.Load("fxProjectileCloseUp", typeof(GameObject)));
		createdCloseUp.transform.position = gameObject.transform.position;
		createdCloseUp.transform.rotation = gameObject.transform.rotation;
		createdCloseUp.transform.parent = gameObject.transform;
		
		propFX = gameObject.GetComponentInChildren<ParticleSystem>();
		if (propFX) {
			propFX.Stop();
		} else {
			Debug.Log("propFX not found on " + gameObject.name);	
		}
		
	}
	
	public void setActive(bool active, GameObject target)
	{
		if (!isFrozen) {
			// Once damageDone is positive and the target still exists, a call with active true
			// falls into the deactivation branch instead.
			if ((targetGO == null || damageDone <= 0f) && active) {
				isActive = active;
				if (launcherTransform) {
					gameObject.renderer.enabled = active;
					gameObject.transform.position = launcherTransform.position;
					gameObject.transform.rotation = launcherTransform.rotation;
					t = 0f;
					targetGO = target;
					if (tTrailFX) {
						tTrailFX.enabled = true;	
					}
					projLife = 0f;
					Vector3 tvec =  target.transform.position - launcherTransform.position;
					Vector3 normvec = target.transform.position - launcherTransform.position;
					normvec.Normalize();
					

					// nvec is perpendicular to the launch direction and the z axis, with a random
					// signed length.
					Vector3 nvec = UnityEngine.Random.Range(-1f, 1f) * Vector3.Cross(normvec, new Vector3(0,0,1));
					Vector3 yvec = new Vector3(UnityEngine.Random.Range(-0.2f, 0.2f), 0.3f, UnityEngine.Random.Range(-0.2f, 0.2f));
					yvec.Normalize();
					// The curve ends at the target's launch-time position. With a launcher present
					// the first inner point sits three units roughly upward. Otherwise both inner
					// points lie along the launch line, pushed to opposite sides by nvec, giving
					// an S-shaped path.
					bPoints[0] = launcherTransform.position;
					if (launcherPresent) {
						bPoints[1] =launcherTransform.position + 3*yvec; 	
					} else {
						bPoints[1] =launcherTransform.position + UnityEngine.Random.Range(0.1f, 0.3f) * tvec + UnityEngine.Random.Range(0.8f, 2.0f) * nvec; 
					}
					bPoints[2] = launcherTransform.position + UnityEngine.Random.Range(0.4f, 0.7f) * tvec - UnityEngine.Random.Range(0.8f, 2.0f) * nvec;
					bPoints[3] = target.transform.position;
					if (!cam.enabled && propFX) {
						propFX.Play();	
					}
					
					// checkSize is compared with a squared distance in Update. It is 1.1 times a
					// shielded target's scale, 0.7 of the renderer width when the camera is
					// enabled (at least 0.06), otherwise 0.03.
					statInfo targettedInfo = targetGO.GetComponent<statInfo>();
					if (targettedInfo && targettedInfo.hasShield) {
						checkSize = 1.1f  * targetGO.transform.localScale.x;	
					} else {
						if (cam.enabled) {
							checkSize = 0.06f;
							if (targetGO.renderer) {
								if (0.7f * targetGO.renderer.bounds.size.x > 0.03f) {
									checkSize = 0.7f * targetGO.renderer.bounds.size.x;
								}
							}
						} else {
							checkSize = 0.03f;	
						}
					}
				}
				
			} else {
				isActive = active;
				if (propFX) {
					propFX.Stop();	
				}
				
				// A maxed lifetime keeps the projectile counted as spent.
				projLife = maxProjLife;
				if (tTrailFX) {
					tTrailFX.enabled = false;	
				}
				gameObject.renderer.enabled = false;
			}
		}
	}

	
	/// <summary>
	/// Returns true only when the projectile was idle and not frozen; false lets the caller try
	/// another one.
	/// </summary>
	public bool Shoot(int numProjectiles, int currProjInd, GameObject go, Vector3 fromPos)
	{
		if (!isFrozen) {
			if (!isActive) {
				Vector3 newDir = new Vector3(0,0,0);
				float normal;
				
				if (currProjInd + 1 < numProjectiles / 2.0f) {
					normal = 1;
				} else {
					normal = -1;
				}
				newDir.x += 0.3f*currProjInd * normal;
				
				setActive(true, go);	
				return true;
			}
		}	
		return false;
	}
	
	public void Update()
	{
		if (!isFrozen) {
			if (isActive) {
				
				if (cam.enabled) {
					gameObject.transform.localScale = oversizeScale;	
				} else {
					gameObject.transform.localScale = normalsizeScale;	
				}
				
				projLife += Time.deltaTime;
				if (projLife >= maxProjLife) {
					setActive(false, gameObject);	
				} else {
				
					if(targetGO == null) {
						setActive(false, gameObject);	
					} else {
						Vector3 oldPos = gameObject.transform.position;
						targetDir = (bPoints[3] - gameObject.transform.position);
						
						// With a launcher, t grows by (t + 0.03) times speed per second, so flight
						// accelerates: at speed 1 and 0.02 s frames t gains 0.0006 at t = 0 but
						// 0.0106 at t = 0.5. Otherwise t reaches 1 after 1/projSpeed seconds.
						if (launcherPresent) {
							t += (t + 0.03f) * projSpeed * Time.deltaTime;
						} else {
							t += projSpeed * Time.deltaTime;	
						}
						
						// Hit test uses the position before this frame's move, measured to the
						// curve's endpoint.
						if (targetDir.sqrMagnitude < checkSize) {
							
							// Each hit has a 0.1 times deltaTime chance to deal ten times
							// avgDamage; the multiplier resets right after.
							if (Random.Range(0f,1f) < 0.1f * Time.deltaTime) {
								weaponDamageMul = 10f;
							}
							damageDone += weaponDamageMul * avgDamage;
							weaponDamageMul = 1f;
							if (lAi.registeredProjExplSounds < 4) {
								Instantiate(basePS, gameObject.transform.position, gameObject.transform.rotation);
							}
							targetDir.Normalize();
							bodyMovement bMov = targetGO.GetComponent<bodyMovement>();
							if (bMov && bMov.parentStatus == buildStatus.built) {
								bMov.addFakeForce(Random.Range(0.2f,0.4f),targetDir);	
							}
							setActive(false, gameObject);
							if (expSound && !expSound.isPlaying && lAi.registeredProjExplSounds < 4 && lAi.registeredProjExplSoundsTimer < 0.4f) {
								float vol;
								Vector3 camPos = cam.transform.position;
								// Volume falls off with squared x and y distance to the camera. A
								// squared distance of 100 gives 0.5, squared to 0.25, then a
								// random volume from 0.075 to 0.25. At 0.1 or less nothing plays
								// and the counters stay unchanged.
								vol = Mathf.Pow(Mathf.Abs(camPos.x - gameObject.transform.position.x),2) + Mathf.Pow(Mathf.Abs(cam.transform.position.y - gameObject.transform.position.y),2);
								vol /= 200;
								vol = Mathf.Pow(Mathf.Clamp(1-vol,0,1f), 2);
								vol = Random.Range(0.3f * vol, vol);
								if (vol > 0.1f) {
									expSound.volume = vol;
									expSound.Play();
									lAi.registeredProjExplSoundsTimer = 1.2f;
									lAi.registeredProjExplSounds++;
								}
							}
						} else {
							// Cubic Bezier evaluation; the projectile then faces along its
							// displacement since the last frame.
							gameObject.transform.position = bPoints[0] * Mathf.Pow(1-t,3) + 3 * bPoints[1] * t * Mathf.Pow(1-t,2) + 3*bPoints[2] * t * t * (1-t) + bPoints[3] * t * t * t;	
							
							currVelDir = gameObject.transform.position - oldPos;
							
							gameObject.transform.LookAt(gameObject.transform.position + currVelDir);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Scales the Setup maxima, e.g. power 0.5 with mDamage 20 gives avgDamage 10.
	/// </summary>
	public void levelUp(float power, float speed)
	{
		avgDamage = power * maxAvgDamage;
		projSpeed = speed * maxProjSpeed;
	}
}
