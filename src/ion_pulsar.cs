using UnityEngine;

/// <summary>
/// Homing projectile that flies a cubic Bezier path from startingPos to the target's launch
/// position and adds its damage to damageDone on arrival.
/// </summary>
public class ion_pulsar : MonoBehaviour {
	public bool isActive, isFrozen;
	public Object basePS;
	
	public GameObject targetGO;
	public Vector3 startingPos;
	private Vector3 targetDir;
	public float avgDamage;
	private float maxAvgDamage;
	public float weaponDamageMul, damageDone;
	
	public Camera cam;
	
	private Vector3 currVelDir;
	public float projSpeed;
	private float maxProjSpeed;
	private float maxProjLife = 5.0f;
	private float projLife;
	
	private Vector3[] bPoints;
	private float t;
	
	private Vector3 oversizeScale, normalsizeScale;
	
	private levelAi lAi;
	private AudioSource expSound;
	private float checkSize = 0.06f;
	
	public void Setup(float pSpeed, float mSpeed, float pDamage, float mDamage, bool isF, levelAi ai){
		cam = GameObject.Find("Main Camera").GetComponent<Camera>();
		currVelDir = new Vector3(0.0f, 0.0f, 0.0f);
		
		basePS = Resources.Load("fxExplosionProjectile");
		
		oversizeScale = new Vector3(3.0f, 3.0f, 3.0f);
		normalsizeScale = new Vector3(0.8f, 0.8f, 0.8f);
		
		isActive = false;
		
		isFrozen = isF;
		
		lAi = ai;
		if(lAi.bc.guiSounds){
			expSound = GetComponent("AudioSource") as AudioSource;
		}
		
		//set renderer off until shot
		gameObject.renderer.enabled = false;
		
		//random target direction
		Vector3 testVec = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
		// A near-zero vector cannot be normalized to unit length, so x is forced to 1 to keep
		// targetDir a unit vector.
		if(testVec.sqrMagnitude < 0.0001f){
			testVec.x = 1.0f;
		}
		testVec.Normalize();
		targetDir = testVec;
		
		bPoints = new Vector3[4];
		bPoints[0] = Vector3.zero;
		bPoints[1] = Vector3.zero;
		bPoints[2] = Vector3.zero;
		bPoints[3] = Vector3.zero;
		
		avgDamage = pDamage;
		weaponDamageMul = 1.0f;
		damageDone = 0.0f;
		//select random speed
		projSpeed = pSpeed + Random.Range(-0.2f*pSpeed, 0.2f*pSpeed);
		maxAvgDamage = mDamage;
		maxProjSpeed = mSpeed;
	}
	
	public void setActive(bool active, GameObject target){
		if(!isFrozen){
			gameObject.transform.position = startingPos;
			t = 0.0f;
			// Once damage has been recorded on a target, an activation request only sets projLife
			// to maxProjLife, so the next Update deactivates the projectile without flying.
			if((targetGO != null && damageDone > 0.0f) || active == false){
				isActive = active;
				projLife = maxProjLife;
				//hide missile
				gameObject.renderer.enabled = false;
			}else{
				isActive = active;
				gameObject.renderer.enabled = active;
				targetGO = target;
				//reset lifetime counter
				projLife = 0.0f;
				Vector3 straightVec = target.transform.position - startingPos;
				Vector3 tmpVec = target.transform.position - startingPos;
				tmpVec.Normalize();
				// Cross product with Z gives a sideways direction in the XY plane, scaled randomly
				// by -1..1, which bends the path.
				Vector3 updownVec = Random.Range(-1.0f, 1.0f)*Vector3.Cross(tmpVec, new Vector3(0.0f, 0.0f, 1.0f));
				//missile path
				bPoints[0] = startingPos;
				// Control points sit at 10-30% and 40-70% of the way on opposite sides of the
				// straight line, giving an S-shaped path.
				bPoints[1] = startingPos + Random.Range(0.1f, 0.3f)*straightVec + Random.Range(0.8f, 2.0f)*updownVec;
				bPoints[2] = startingPos + Random.Range(0.4f, 0.7f)*straightVec - Random.Range(0.8f, 2.0f)*updownVec;
				// The end point is fixed at launch, and the hit test at 155 measures against it
				// rather than the target's current position.
				bPoints[3] = target.transform.position;
				//get check Size for reaching target
				statInfo sInfo = targetGO.GetComponent("statInfo") as statInfo;
				// checkSize is compared with a squared distance, e.g. a shielded target with scale
				// x 2 gives (1+2)*0.06 = 0.18.
				if(sInfo && sInfo.hasShield){
					checkSize = (1.0f + targetGO.transform.localScale.x)*0.06f;
				}else if(cam.enabled){
					checkSize = 0.06f;
					if(targetGO.renderer){
						// A renderer 1.0 wide gives 0.6; widths up to 0.05 keep 0.06.
						if(0.6f*(targetGO.renderer.bounds.size.x) > 0.03f){
							checkSize = 0.6f*(targetGO.renderer.bounds.size.x);
						}
					}
				}else{
					checkSize = 0.02f;
				}
			}
		}
	}
	
	public bool Shoot(int numProjectiles, int currProjInd, GameObject go, Vector3 fromPos){
		if(!isFrozen
		&& !isActive){
			startingPos = fromPos;
			//set to active and apply shooting to target
			setActive(true, go);
			return true;
		}
		return false;
	}
	
	// Update is called once per frame
	public void Update(){
		if(!isFrozen && isActive){
			if(cam.enabled){
				gameObject.transform.localScale = oversizeScale;
			}else{
				gameObject.transform.localScale = normalsizeScale;
			}
			//increase time lived
			projLife += Time.deltaTime;
			//if time lived is past limit - deactivate
			if(projLife >= maxProjLife){
				setActive(false, gameObject);
			}else{
				//if no target has been set u shouldn't do anything with this projectile ;)
				if(targetGO == null){
					setActive(false, gameObject);
					lAi.setExplosion(gameObject.transform.position, 0.3f, (0.3f)*(Mathf.Sqrt(avgDamage)), false);
				}else{
					//move towards target
					//location prior to changing it by moving along path
					Vector3 prevPos = gameObject.transform.position;
					//direction to target
					targetDir = (bPoints[3] - gameObject.transform.position);
					// t reaches 1 at bPoints[3] after 1/projSpeed seconds; it is not clamped, so
					// past 1 the curve keeps going until the hit test or lifetime stops it.
					t += projSpeed*Time.deltaTime;
					//if close enough
					if(targetDir.sqrMagnitude < checkSize){
						// Tenfold hit with chance 0.2*deltaTime, about 0.33% at 60 fps; the
						// multiplier is reset right after.
						if(Random.Range(0.0f, 1.0f) < (0.2f)*Time.deltaTime){
							weaponDamageMul = 10.0f;
						}
						damageDone += weaponDamageMul*(avgDamage);
						weaponDamageMul = 1.0f;
						//create explosion particles
						//dont overdo it, bigger weapons make their own explosions with more particles
						//less than registered sounds required means this is projectile also making the explosion created
						if(lAi.registeredProjExplSounds < 4){
						Instantiate(basePS, gameObject.transform.position, gameObject.transform.rotation);
						}
						lAi.setExplosion(gameObject.transform.position, 0.3f, Mathf.Sqrt(avgDamage), false);
						//impact direction
						targetDir.Normalize();
						//apply impact force
						bodyMovement bMov = targetGO.GetComponent("bodyMovement") as bodyMovement;
						if(bMov != null && bMov.parentStatus == 1){
							bMov.addFakeForce(Random.Range(0.2f, 0.4f), targetDir);
						}
						//impact
						setActive(false, gameObject);
						//need to check if limit of explosion sounds since there can be so many projectiles and explosions going on
						if(expSound != null
						&& !expSound.isPlaying 
						&& lAi.registeredProjExplSounds < 4 
						&& lAi.registeredProjExplSoundsTimer < 0.4f){
							float tmpVol;
							//magitude
							Vector3 camPos = cam.transform.position;
							// Squared XY distance over 200: at 10 units this is 0.5, inverted and
							// squared to 0.25, then randomized to 0.075..0.25; 14.1 units or more
							// is silent.
							tmpVol = Mathf.Pow(Mathf.Abs(camPos.x - gameObject.transform.position.x), 2.0f)
										+ Mathf.Pow(Mathf.Abs(cam.transform.position.y - gameObject.transform.position.y), 2.0f);
							tmpVol /= 200.0f;
							//invert it
							tmpVol = Mathf.Pow(Mathf.Clamp(1.0f-tmpVol, 0.0f, 1.0f), 2.0f);
							//0.3f - at least 30% of original volume is heard
							//pow because this makes it sound at similar volume across different distances 
							tmpVol = Random.Range(0.3f*tmpVol, tmpVol);
							// Quiet rolls play nothing and take no sound slot.
							if(tmpVol > 0.1f){
								expSound.volume = tmpVol;
								expSound.Play();
								// Claims one sound slot; levelAi releases one slot every 1.2 s.
								lAi.registeredProjExplSoundsTimer = 1.2f;
								lAi.registeredProjExplSounds += 1;
							}
						}
					}else{
						//progress 3rd degree bezier curve
						gameObject.transform.position = 
					  Mathf.Pow(1.0f - t, 3.0f)*bPoints[0]
							+ 3.0f*bPoints[1]*t*Mathf.Pow(1.0f - t, 2.0f)
							+ 3.0f*bPoints[2]*t*t*(1.0f - t)
							+ bPoints[3]*t*t*t;
						//velocity direction
						currVelDir = gameObject.transform.position - prevPos;
						gameObject.transform.LookAt(gameObject.transform.position + currVelDir);
					}
				}
			}
		}
	}
	
	public void levelUp(float power, float speed){
		//increase weapon damage/cooldown
		avgDamage = power*maxAvgDamage;
		// The random spread uses the previous projSpeed, not the new base value.
		projSpeed = speed*maxProjSpeed + Random.Range(-0.2f*projSpeed, 0.2f*projSpeed);
	}
	
}
