/*
 * Arms a body with a single weapon built from a template, finds targets on timers, fires, and
 * feeds the weapon's pending damage into targets over time. Setup must run first: it looks up the
 * AI and camera, builds pooled projectiles or adds a beam component to baseGO, and fills four
 * upgrade stats, after which mType selects the branch used in Update, levelUp and
 * DestroyAllProjectiles. Each frame Update refreshes target lists from levelAi, scans for targets
 * when the cooldown has run out, calls Shoot, fades the shot animation and glow, and moves each
 * weapon's damageDone into statInfo targets in slices. upgradeStat turns the digits of a scope
 * integer into per-level percentage gains.
 */
using UnityEngine;

public class bodyWeapon : MonoBehaviour {
	public string weaponName;
	/// <summary>
	/// Compared directly against squared distances throughout, so a range of 100 reaches targets
	/// within 10 units.
	/// </summary>
	public float weaponRange;
	public float weaponCooldown = 4.5f;
	/// <summary>
	/// Counts down in Update; starting at -1 lets the first scan fire as soon as the detection
	/// timer passes one second.
	/// </summary>
	private float weaponCooldownTime = -1;
	
	/// <summary>
	/// Both maxima come from the template; levelUp scales them by the range and projectile-count
	/// percentages.
	/// </summary>
	private float maxWeaponRange;
	private int maxNumProjectiles;
	
	/// <summary>
	/// The weapon enum stored as an int; -1 until Setup, so every per-type branch is skipped before
	/// then.
	/// </summary>
	public int mType = -1;
	public int level = 1;
	public int maxLevel = 10;
	
	/// <summary>
	/// Setup fills only the field or array matching the template type; the others stay null, which
	/// is how Shoot picks its branch.
	/// </summary>
	public projectile[] weaponProj;
	public laser weaponLaser;
	public bomb[] weaponBomb;
	public antimatter weaponAnti;
	public atmosphereDestroyer weaponAD;
	public ion_pulsar[] weaponIP;
	
	/// <summary>
	/// Refreshed from levelAi every three seconds in Update; null until the first refresh.
	/// </summary>
	private GameObject[] allEnemies;
	private GameObject[] allFriendly;
	public bodyBuilding[] allBuildings;
	public GameObject[] allPlanets;
	
	/// <summary>
	/// -1 and 1 select which levelAi list counts as enemies; -5 matches neither, so target lists
	/// stay null until Setup passes a real owner.
	/// </summary>
	public int bOwner = -5;
	
	private float enemyListUpdateTickTime = 0f;
	private float enemyDetectUpdateTickTime = 0f;
	
	public upgradeStat[] mUpgradeStat;
	
	private ParticleSystem propFX;
	
	private levelAi lAi;
	
	private Animation engageAnim;
	/// <summary>
	/// Remaining time of the shot animation; negative means none is running. The level value is the
	/// shoot clip length plus one second, and currAnimTime saves the idle clip position to resume
	/// from.
	/// </summary>
	private float currShootAnimTime = -1.0f;
	private float currLevelShootAnimTime = 1.0f;
	private float currAnimTime;
	
	private Material glowMat;
	
	private AudioSource weaponAudioSource;

	private Camera cam;
	
	/// <summary>
	/// When set, bombs skip the minimum-distance check in Shoot and may fire at close targets.
	/// </summary>
	public bool hackDestroyerSelfDamage = false;
	
	/// <summary>
	/// Clears only the beam-type component matching mType; pooled rockets, bombs and pulses are
	/// left as they are.
	/// </summary>
	public void DestroyAllProjectiles() {
		if(mType==(int)weapon.laser && weaponLaser) {
			weaponLaser.Clear();
		}
		if(mType==(int)weapon.atmosphere_destroyer && weaponAD) {
			weaponAD.Clear();
		}
		if(mType==(int)weapon.positron_gun && weaponAnti) {
			weaponAnti.Clear();
		}
	}
	
	public void Setup(weaponTemplate wTemplate, GameObject baseGO, int owner) {
		// Both lookups go by object name and dereference the result directly, so a missing object
		// throws here.
		lAi = GameObject.Find("AI").GetComponent<levelAi>();
		cam = GameObject.Find("Main Camera").GetComponent<Camera>();
		weaponName = wTemplate.weaponName;
		weaponRange = wTemplate.weaponRange;
		maxWeaponRange = wTemplate.weaponMaxRange;
		weaponCooldown = wTemplate.weaponCooldown;
		maxNumProjectiles = wTemplate.maxNumProjectiles;
		
		bOwner = owner;

		Transform boneBarr = null;
		
		// Creates maxNumProjectiles pooled rockets, leaving only the first numProjectiles
		// unfrozen. With max 6 and num 2, slots 0 and 1 fire and slots 2 to 5 wait for levelUp to
		// unfreeze them.
		if(wTemplate.weaponType == weapon.rocket_projectiles) {
			weaponAudioSource = GetComponent<AudioSource>();
			weaponProj = new projectile[wTemplate.maxNumProjectiles];
			bool freezeMe = true;
			bool isSkinned = false;

			SkinnedMeshRenderer skinRend = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
			// A rig with more than two bones uses bone index 2 as the launch point; otherwise the
			// loop falls back to this object's transform.
			if(skinRend && skinRend.bones.Length>2) {
				boneBarr = skinRend.bones[2];
				isSkinned = true;
			}
			
			setupShootingAnim();
			
			for(int i=0; i<wTemplate.maxNumProjectiles; i++) {
				GameObject go = Instantiate(Resources.Load("proj_rocket_pref")) as GameObject;
				
				if(i<wTemplate.numProjectiles) {
					freezeMe = false;
				} else {
					freezeMe = true;
				}
				
				go.transform.position = this.gameObject.transform.position;
				weaponProj[i] = go.GetComponent<projectile>();
				
				if(boneBarr == null) {
					boneBarr = this.gameObject.transform;
				}
				
				weaponProj[i].Setup(wTemplate.weaponSpeed, wTemplate.weaponMaxSpeed, wTemplate.weaponDamage, wTemplate.weaponMaxDamage, freezeMe, boneBarr, isSkinned);
			}
		} else if(wTemplate.weaponType == weapon.laser) {
			weaponAudioSource = GetComponent<AudioSource>();
			// Beam weapons live as components on baseGO rather than on this object, which is why
			// OnDestroy destroys them directly.
			weaponLaser = baseGO.AddComponent<laser>();
			weaponLaser.Setup(wTemplate.weaponDamage, wTemplate.weaponMaxDamage);
		} else if(wTemplate.weaponType == weapon.neutron_bomb) {
			weaponAudioSource = GetComponent<AudioSource>();
			setupShootingAnim();
			setupShootingMat();
			
			weaponBomb = new bomb[wTemplate.maxNumProjectiles];
			bool freezeMe = true;
			for(int i=0; i<wTemplate.maxNumProjectiles; i++) {
				GameObject go = Instantiate(Resources.Load("proj_bomb_pref")) as GameObject;
				
				if(i<wTemplate.numProjectiles) {
					freezeMe = false;
				} else {
					freezeMe = true;
				}
				
				go.transform.position = this.gameObject.transform.position;
				weaponBomb[i] = go.GetComponent<bomb>();
				weaponBomb[i].Setup(wTemplate.weaponSpeed, wTemplate.weaponMaxSpeed, wTemplate.weaponDamage, wTemplate.weaponMaxDamage, freezeMe, lAi);
			}
			
			SkinnedMeshRenderer skinRend = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
			// The propulsion effect is parented to the barrel bone so it follows the rig, and the
			// first child ParticleSystem is kept stopped until a bomb fires.
			if(skinRend && skinRend.bones.Length>2) {
				boneBarr = skinRend.bones[2];
				
				//bomb propulsion
				GameObject goProp = Instantiate(Resources.Load("fxBombCloseUp", typeof(GameObject))) as GameObject;
				goProp.transform.position = boneBarr.position;
				goProp.transform.rotation = boneBarr.rotation;
				goProp.transform.parent = boneBarr;
				
				propFX = gameObject.GetComponentInChildren<ParticleSystem>();
				if(propFX) {
					propFX.Stop();
				} else {
					Debug.Log("propFX not found on "+gameObject.name);
				}
				
			}
		} else if(wTemplate.weaponType == weapon.positron_gun) {
			// No audio source is fetched for this type or for ion pulses, so pSound stays silent
			// for them.
			weaponAnti = baseGO.AddComponent<antimatter>();
			weaponAnti.Setup(wTemplate.weaponDamage, wTemplate.weaponMaxDamage);
			
			setupShootingAnim();
			setupShootingMat();
		} else if(wTemplate.weaponType == weapon.atmosphere_destroyer) {
			weaponAudioSource = GetComponent<AudioSource>();
			weaponAD = baseGO.AddComponent<atmosphereDestroyer>();
			weaponAD.Setup(wTemplate.weaponDamage, wTemplate.weaponMaxDamage);
		} else if(wTemplate.weaponType == weapon.ion_pulsar) {
			weaponIP = new ion_pulsar[wTemplate.maxNumProjectiles];
			bool freezeMe = true;
			for(int i=0; i<wTemplate.maxNumProjectiles; i++) {
				GameObject go = Instantiate(Resources.Load("ion_pulse_pref")) as GameObject;
				
				if(i<wTemplate.numProjectiles) {
					freezeMe = false;
				} else {
					freezeMe = true;
				}
				
				go.transform.position = this.gameObject.transform.position;
				weaponIP[i] = go.GetComponent<ion_pulsar>();
				weaponIP[i].Setup(wTemplate.weaponSpeed, wTemplate.weaponMaxSpeed, wTemplate.weaponDamage, wTemplate.weaponMaxDamage, freezeMe, lAi);
			}
		}
		
		//Upgrade values
		mType = (int)wTemplate.weaponType;
		// Index 0 is power, 1 range, 2 speed, 3 projectile count; starting progress is ten times
		// the template value, so firstLevelSetupRange 3 starts range at 30 percent.
		mUpgradeStat = new upgradeStat[4];
		mUpgradeStat[0] = new upgradeStat(10.0f*wTemplate.firstLevelSetupPower, wTemplate.levelScopePower);
		mUpgradeStat[1] = new upgradeStat(10.0f*wTemplate.firstLevelSetupRange, wTemplate.levelScopeRange);
		mUpgradeStat[2] = new upgradeStat(10.0f*wTemplate.firstLevelSetupSpeed, wTemplate.levelScopeSpeed);
		mUpgradeStat[3] = new upgradeStat(10.0f*wTemplate.firstLevelSetupProj, wTemplate.levelScopeProj);
	}
	
	/// <summary>
	/// Needs a skinned mesh and a child Animation. Adding bone_barrel as the only mixing transform
	/// confines the shoot clip to the barrel, and the shot lasts the clip length plus one second.
	/// </summary>
	private void setupShootingAnim() {
		SkinnedMeshRenderer skinRend = this.gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
		if(skinRend) {
			engageAnim = gameObject.GetComponentInChildren<Animation>();
			if(engageAnim) {
				Transform[] skBones = this.GetComponentsInChildren<Transform>();
				
				for (int boneId = 0; boneId < skBones.Length; boneId++) {
					if(string.Compare(skBones[boneId].name,"bone_barrel")==0) {
						engageAnim.animation["shoot"].AddMixingTransform(skBones[boneId]);
						break;
					}
				}
				engageAnim.Play("idle");
				
				currLevelShootAnimTime = engageAnim.animation["shoot"].length + 1.0f;
			}
		}
	}
	
	/// <summary>
	/// The second material serves as the glow; black tint means off until a shot lights it.
	/// </summary>
	private void setupShootingMat() {
		SkinnedMeshRenderer skinRend = this.gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
		if(skinRend && skinRend.materials.Length>1) {
			glowMat = skinRend.materials[1];
			glowMat.SetColor("_TintColor", Color.black);
		}
	}
	
	/// <summary>
	/// Volume falls off with squared camera distance in the XY plane divided by 200, inverted and
	/// squared. A gap of 10 units gives 100/200 = 0.5 and (1-0.5)^2 = 0.25; squared gaps beyond
	/// about 137 drop below 0.1 and play nothing.
	/// </summary>
	private void pSound() {
		if(weaponAudioSource && lAi.bc.guiSounds) {
			float dist = 0f;
			
			Vector3 camPos = cam.transform.position;
			dist = Mathf.Pow(Mathf.Abs(camPos.x-this.gameObject.transform.position.x),2.0f) + 
				Mathf.Pow(Mathf.Abs(cam.transform.position.y-this.gameObject.transform.position.y),2.0f);
			dist = dist/200.0f;
			dist = Mathf.Pow(Mathf.Clamp(1.0f-dist,0.0f,1.0f),2.0f);
			
			if(dist>0.1f) {
				weaponAudioSource.volume = dist;
				weaponAudioSource.Play();
			}
		}
	}
	
	/// <summary>
	/// Uses only the first non-null weapon kind, in order rockets, laser, bombs, positron,
	/// atmosphere destroyer, ion pulses. Returns true and restarts the cooldown when any part
	/// fired.
	/// </summary>
	public bool Shoot(Vector3 fromPos, GameObject go) {
		bool shootProj = false, shootLaser = false, shootBomb = false, shootAnti = false, shootAD = false, shootIP = false;
		bool retVal = false;
		if(weaponCooldownTime<=0.0f) {
			if(weaponProj!=null) {
				// Rockets also need allEnemies, so they cannot fire before Update's first list
				// refresh.
				if(this.allEnemies!=null) {
					for(int i=0; i<weaponProj.Length; i++) {
						// Every rocket slot is tried. After one fires, go is switched to the first
						// other enemy in range, not the nearest, so later slots spread over
						// several targets.
						if(go!=null && weaponProj[i].Shoot(weaponProj.Length, i, go, fromPos)){		
							//search new target and retarget
							for(int j=0; j<this.allEnemies.Length; j++) {
								if(allEnemies[j]!=null && allEnemies[j].GetInstanceID()!=go.GetInstanceID()) {
									Vector3 distVect = allEnemies[j].transform.position-fromPos;
									float currDist = distVect.sqrMagnitude;
									if(currDist<this.weaponRange) {
										go = allEnemies[j];
										break;
									}
								}
							}
							
							shootProj = true;
						}
					}
				}

				if(shootProj && engageAnim && !cam.enabled) {
					currShootAnimTime = currLevelShootAnimTime;
					currAnimTime = engageAnim.animation["idle"].time;
					engageAnim.Play("shoot");
				}
			} else if(weaponLaser != null) {
				if(weaponLaser.Shoot(go, fromPos, this.weaponRange)) {
					shootLaser = true;
				}
			} else if(weaponBomb!=null) {
				for(int i=0; i<weaponBomb.Length; i++) {
					// A bomb fires only when the squared distance is at least 3.2 squared
					// explosion ranges. With range 2 that means at least 12.8, about 3.6 units
					// away.
					if(hackDestroyerSelfDamage || (go.transform.position-fromPos).sqrMagnitude>=3.2f*weaponBomb[i].bombExplosionRange*weaponBomb[i].bombExplosionRange) {
						if(weaponBomb[i].Shoot(weaponBomb.Length, i, go, fromPos)){
							shootBomb = true;
						}
					}
				}
				if(shootBomb) {
					if(engageAnim) {
						currShootAnimTime = currLevelShootAnimTime;
						currAnimTime = engageAnim.animation["idle"].time;
						engageAnim.Play("shoot");
						if(glowMat) {
							glowMat.SetColor("_TintColor", Color.white);
						}
					}
					if(propFX) {
						propFX.Play();
					}
				}
			} else if(weaponAnti != null) {
				if(weaponAnti.Shoot(go, fromPos, this.weaponRange)) {
					shootAnti = true;

					if(engageAnim) {
						currShootAnimTime = currLevelShootAnimTime;
						currAnimTime = engageAnim.animation["idle"].time;
						engageAnim.Play("shoot");
					}
				}
			} else if(weaponAD != null) {
				if(weaponAD.Shoot(go, fromPos, this.weaponRange)) {
					shootAD = true;
				}
			} else if(weaponIP!=null) {
				for(int i=0; i<weaponIP.Length; i++) {
					if(weaponIP[i].Shoot(weaponIP.Length, i, go, fromPos)){
						shootIP = true;
					}
				}
			}
		}
		// Rocket sound plays only while the camera is disabled, matching their animation check;
		// other kinds go straight to pSound.
		if(shootAD || shootBomb || shootAnti || shootLaser || shootProj || shootIP) {
			if(shootProj) {
				if(!cam.enabled) {
					pSound();
				}
			} else {
				pSound();
			}
			weaponCooldownTime = weaponCooldown;
			retVal = true;
		}
		return retVal;
	}
	
	/// <summary>
	/// Advances all four stats while below maxLevel, then derives range from the range percentage
	/// and passes power and speed as 0 to 1 fractions. With maxNumProjectiles 6 and projectile
	/// progress 50, the limit is 3.0, so slots 0 to 2 are unfrozen; slots are never frozen again
	/// here.
	/// </summary>
	public void levelUp() {
		if(level<this.maxLevel) {
			for(int i=0; i<4; i++) {
				mUpgradeStat[i].addProgress();
			}
			weaponRange = (mUpgradeStat[1].currProgess/100.0f)*this.maxWeaponRange;
			float currPower = mUpgradeStat[0].currProgess/100.0f;
			float currSpeed = mUpgradeStat[2].currProgess/100.0f;
			float currNumMaxProjectiles = maxNumProjectiles*(mUpgradeStat[3].currProgess/100.0f);
			
			level++;
			if(mType==(int)weapon.rocket_projectiles) {
				for(int i=0; i<maxNumProjectiles; i++) {
					if(i<currNumMaxProjectiles) {
						weaponProj[i].isFrozen = false;
					}
					weaponProj[i].levelUp(currPower, currSpeed);
				}
			} else if(mType==(int)weapon.laser) {
				// Cooldown runs from 3.5 s at speed 0 down to 0.25 s at speed 1; speed 0.6 gives
				// 0.25 + 3.25*0.4 = 1.55 s.
				weaponCooldown = 0.25f+3.25f*(1.0f-currSpeed);
				weaponLaser.levelUp(currPower, currSpeed);
			}
			if(mType==(int)weapon.neutron_bomb) {
				for(int i=0; i<maxNumProjectiles; i++) {
					if(i<currNumMaxProjectiles) {
						weaponBomb[i].isFrozen = false;
					}
					weaponBomb[i].levelUp(currPower, currSpeed);
				}
			} else if(mType==(int)weapon.positron_gun) {
				weaponCooldown = 0.25f+3.25f*(1.0f-currSpeed);
				weaponAnti.levelUp(currPower, currSpeed);
			} else if(mType==(int)weapon.atmosphere_destroyer) {
				weaponCooldown = 0.25f+3.25f*(1.0f-currSpeed);
				weaponAD.levelUp(currPower, currSpeed);
			} else if(mType==(int)weapon.ion_pulsar) {
				for(int i=0; i<maxNumProjectiles; i++) {
					if(i<currNumMaxProjectiles) {
						weaponIP[i].isFrozen = false;
					}
					weaponIP[i].levelUp(currPower, currSpeed);
				}
				weaponCooldown = 0.25f+3.25f*(1.0f-currSpeed);
			}
		}
	}

	// Update is called once per frame
	void Update () {
		enemyListUpdateTickTime += Time.deltaTime;
		enemyDetectUpdateTickTime += Time.deltaTime;
		if(enemyListUpdateTickTime>3.0f) {	//get enemy targets only asession, gain and asession, to spare performance
			enemyListUpdateTickTime = 0.0f;
			if(bOwner == -1) {	//friendly
				// The lists swap roles by owner; any other owner value leaves them as they were.
				allEnemies = lAi.allFriendly;
				allFriendly = lAi.allEnemies;
			} else if(bOwner == 1) { //enemy
				allEnemies = lAi.allEnemies;
				allFriendly = lAi.allFriendly;
			}
		}
		
		// Scans at most once per second and only after the cooldown has gone below zero. The first
		// enemy in range that Shoot accepts ends the scan, and the atmosphere destroyer never aims
		// at ships.
		if(weaponCooldownTime<0.0f && enemyDetectUpdateTickTime>1.0f) {
			enemyDetectUpdateTickTime = 0.0f;
			bool isShooting = false;
			if(allEnemies!=null && mType!=(int)weapon.atmosphere_destroyer) {
				for(int i=0; i<allEnemies.Length; i++) {
					if(allEnemies[i]) {
						Vector3 distVect = allEnemies[i].transform.position-this.gameObject.transform.position;
						float currDist = distVect.sqrMagnitude;
						if(currDist<this.weaponRange) {
							if(Shoot(this.gameObject.transform.position, allEnemies[i])) {
								isShooting = true;
								break;
							}
						}
					}
				}
			}
			
			// Falls back to planets not owned by this side. The atmosphere destroyer aims at the
			// halo of planets owned by 1; other kinds try living buildings on planet index i until
			// one shot lands.
			if(!isShooting) {
				allPlanets = lAi.getPlanets();
				if(allPlanets!=null) {
					for(int i=0; i<allPlanets.Length; i++) {
						bodyInfo bInfoTemp = allPlanets[i].GetComponent<bodyInfo>();
						if(bInfoTemp.bodyOwner!=bOwner) {
							Vector3 distVect = allPlanets[i].transform.position-this.gameObject.transform.position;
							float currDist = distVect.sqrMagnitude;
							if(currDist<this.weaponRange) {
								if(mType==(int)weapon.atmosphere_destroyer && bInfoTemp.bodyOwner == 1) {
									Shoot(this.gameObject.transform.position, bInfoTemp.haloGO);
								} else {
									allBuildings = lAi.getBuildingsAtPlanet(i);
									if(allBuildings!=null) {
										for(int j=0; j<allBuildings.Length; j++) {
											if(allBuildings[j].stInfo!=null && !allBuildings[j].stInfo.isDead && Shoot(this.gameObject.transform.position, allBuildings[j].bTile.baseGO)) {
												isShooting = true;
												break;
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		// Glow fades linearly as remaining/(total+2) of white. With a 1 s clip the total is 2, so
		// the glow starts at half white; when time runs out, idle resumes at its saved position
		// and the glow turns black.
		if(engageAnim && currShootAnimTime>=0.0f) {
			Color intensity = currShootAnimTime/(currLevelShootAnimTime+2.0f)*Color.white;
			if(glowMat) {
				glowMat.SetColor("_TintColor", intensity);
			}
			currShootAnimTime -= Time.deltaTime;
			if(currShootAnimTime < 0.0f) {
				engageAnim.Play("idle");
				engageAnim.animation["idle"].time = currAnimTime;
				if(glowMat) {
					glowMat.SetColor("_TintColor", Color.black);
				}
			}
		}


		// Stops just below zero, which is what the scan's strictly-negative check needs.
		if(weaponCooldownTime>=0.0f) {
			weaponCooldownTime -= Time.deltaTime;
		}
		
		// Each active rocket drains 5*damageDone*deltaTime per frame, kept between 0.1 and half
		// the remainder. With 10 pending and a 0.02 s frame, 1.0 moves to the target.
		if(mType==(int)weapon.rocket_projectiles) {
			for(int i=0; i<weaponProj.Length; i++) {
				if(weaponProj[i].damageDone>0.0f) {
					float reduceDamage = Mathf.Clamp(5.0f*weaponProj[i].damageDone*Time.deltaTime, 0.1f, 0.5f*weaponProj[i].damageDone);
					weaponProj[i].damageDone -= reduceDamage;
					if(weaponProj[i].targetGO) {
						statInfo sInfo = weaponProj[i].targetGO.GetComponent<statInfo>();
						if(sInfo) {
							sInfo.addDamage(reduceDamage, weaponProj[i].gameObject.transform.position);
						}
					}
					if(weaponProj[i].damageDone<=0.0f) {
						weaponProj[i].damageDone = 0.0f;
						weaponProj[i].targetGO = null;
					}
				}
			}
		} else if(mType==(int)weapon.laser) {
			// The laser drains 1.5*damageDone*deltaTime per frame. The same slice hits every enemy
			// in range within 15 degrees of the aim point mTarget, so a crowded line takes more
			// total damage.
			if(weaponLaser.damageDone>0.0f) {
				float reduceDamage = Mathf.Clamp(1.5f*weaponLaser.damageDone*Time.deltaTime, 0.01f, weaponLaser.damageDone);
				weaponLaser.damageDone -= reduceDamage;
				
				if(allEnemies!=null) {
					for(int j=0; j<allEnemies.Length; j++) {
						if(allEnemies[j]!=null) {
							float distAngle = Vector3.Angle(weaponLaser.mTarget-this.gameObject.transform.position, allEnemies[j].transform.position-this.gameObject.transform.position);
							Vector3 distVect = allEnemies[j].transform.position-this.gameObject.transform.position;
							float currDist = distVect.sqrMagnitude;
							if(currDist<this.weaponRange && Mathf.Abs(distAngle)<15.0f) {
								statInfo sInfo = allEnemies[j].GetComponent<statInfo>();
								if(sInfo) {
									sInfo.addDamage(reduceDamage, this.gameObject.transform.position);
								}
							}
						}
					}
				}
				if(weaponLaser.damageDone<0.0f) {
					weaponLaser.damageDone = 0.0f;
				}
			}
		} else if(mType==(int)weapon.neutron_bomb) {
			// While a bomb holds damage, every enemy near its target point is hit each frame
			// through checkBombReach; the blast ends once engageTime reaches zero.
			for(int i=0; i<weaponBomb.Length; i++) {
				if(weaponBomb[i].damageDone>0.0f) {

					if(allEnemies!=null) {
						for(int j=0; j<allEnemies.Length; j++) {
							if(allEnemies[j]!=null) {
								checkBombReach(allEnemies[j], i);
							}
						}
					}

					if(weaponBomb[i].engageTime<=0.0f) {
						weaponBomb[i].damageDone = 0.0f;
					}
				}
			}
		} else if(mType==(int)weapon.positron_gun) {
			if(weaponAnti.damageDone>0.0f) {
				float reduceDamage = Mathf.Clamp(1.5f*weaponAnti.damageDone*Time.deltaTime, 0.01f, weaponAnti.damageDone);
				weaponAnti.damageDone -= reduceDamage;
				
				if(allEnemies!=null) {
					for(int j=0; j<allEnemies.Length; j++) {
						if(allEnemies[j]!=null) {
							float distAngle = Vector3.Angle(weaponAnti.mTarget-this.gameObject.transform.position, allEnemies[j].transform.position-this.gameObject.transform.position);
							Vector3 distVect = allEnemies[j].transform.position-this.gameObject.transform.position;
							float currDist = distVect.sqrMagnitude;
							if(currDist<this.weaponRange && Mathf.Abs(distAngle)<15.0f) {
								statInfo sInfo = allEnemies[j].GetComponent<statInfo>();
								if(sInfo) {
									sInfo.addDamage(reduceDamage, this.gameObject.transform.position);
								}
							}
						}
					}
				}
				if(weaponAnti.damageDone<0.0f) {
					weaponAnti.damageDone = 0.0f;
				}
			}
		} else if(mType==(int)weapon.atmosphere_destroyer) {
			if(weaponAD.damageDone>0.0f) {
				// Drains more slowly at 0.5 per second. Ships in a 12-degree cone take only 1
				// percent of the slice, and the rest goes to targetSI.
				float reduceDamage = Mathf.Clamp(0.5f*weaponAD.damageDone*Time.deltaTime, 0.01f, weaponAD.damageDone);
				weaponAD.damageDone -= reduceDamage;
				
				if(allEnemies!=null) {
					for(int j=0; j<allEnemies.Length; j++) {
						if(allEnemies[j]!=null) {
							float distAngle = Vector3.Angle(weaponAD.mTarget-this.gameObject.transform.position, allEnemies[j].transform.position-this.gameObject.transform.position);
							Vector3 distVect = allEnemies[j].transform.position-this.gameObject.transform.position;
							float currDist = distVect.sqrMagnitude;
							if(currDist<this.weaponRange && Mathf.Abs(distAngle)<12.0f) {
								statInfo sInfo = allEnemies[j].GetComponent<statInfo>();
								if(sInfo) {
									sInfo.addDamage(0.01f*reduceDamage, this.gameObject.transform.position);
								}
							}
						}
					}
				}
				if(weaponAD.targetSI) {
					weaponAD.targetSI.addDamage(reduceDamage, this.gameObject.transform.position);
					// When the target reaches zero hp and its parent has bodyInfo, the planet is
					// marked destroyed only while levelStatus is 0 and isEspStillAlive holds.
					// Damage and target are cleared either way.
					if(weaponAD.targetSI.getHp()<=0.0f && weaponAD.targetSI.gameObject && weaponAD.targetSI.gameObject.transform.parent && weaponAD.targetSI.gameObject.transform.parent.gameObject.GetComponent<bodyInfo>()) {
						if(lAi.levelStatus == 0 && lAi.isEspStillAlive()) {
							weaponAD.targetSI.gameObject.transform.parent.gameObject.GetComponent<bodyInfo>().setFakeDestroyed();
							lAi.sendAllEnemyShipsToPlayer();
							bodyInfo ownBInfo = this.gameObject.GetComponent<bodyInfo>();
							if(ownBInfo) {
								lAi.sendEnemySPToPlayer(60.0f, ownBInfo.qIndex);
							}

							if(lAi.levelId!=1) {
								lAi.setExplosion(weaponAD.targetSI.gameObject.transform.position, 0.01f, 20.0f, true);
							}
							lAi.bc.p_expSound(1, 1.0f);
						}
						weaponAD.damageDone = 0.0f;
						weaponAD.targetSI = null;
					}
				}
				if(weaponAD.damageDone<0.0f) {
					weaponAD.damageDone = 0.0f;
				}
			}
		}
		
		// Ion pulses drain like rockets, but at 1.5 per second with a 0.01 floor.
		if(mType==(int)weapon.ion_pulsar) {
			for(int i=0; i<weaponIP.Length; i++) {
				if(weaponIP[i].damageDone>0.0f) {
					float reduceDamage = Mathf.Clamp(1.5f*weaponIP[i].damageDone*Time.deltaTime, 0.01f, weaponIP[i].damageDone);
					weaponIP[i].damageDone -= reduceDamage;
					if(weaponIP[i].targetGO) {
						statInfo sInfo = weaponIP[i].targetGO.GetComponent<statInfo>();
						if(sInfo) {
							sInfo.addDamage(reduceDamage, weaponIP[i].gameObject.transform.position);
						}
					}
					if(weaponIP[i].damageDone<0.0f) {
						weaponIP[i].damageDone = 0.0f;
						weaponIP[i].targetGO = null;
					}
				}
			}
		}
	}

	/// <summary>
	/// Squared distance from the bomb's target point decides reach. Strength is 2*(range -
	/// squaredDistance) clamped to 0..1, so with range 4 a squared distance of 3.8 gives 0.4 and 1
	/// gives 1. Targets are pushed away from the point and take avgDamage times that strength per
	/// second.
	/// </summary>
	private void checkBombReach(GameObject go, int i) {
		Vector3 distVect = go.transform.position-weaponBomb[i].targetPos;
		float currDist = distVect.sqrMagnitude;
		if(currDist<weaponBomb[i].bombExplosionRange) {
			float retDist = Mathf.Clamp(2.0f*(weaponBomb[i].bombExplosionRange-currDist), 0.0f, 1.0f);
			bodyMovement bm = go.GetComponent<bodyMovement>();
			if(bm) {
				distVect.Normalize();
				bm.addFakeForce(retDist, distVect);
			}
			statInfo statI = go.GetComponent<statInfo>();
			if(statI!=null) {
				statI.addDamage(Time.deltaTime*weaponBomb[i].avgDamage*retDist, weaponBomb[i].targetPos);
			}
		}
	}
	
	/// <summary>
	/// Acts on kind w rather than mType: it deactivates each pooled item and sets its frozen flag.
	/// The atmosphere destroyer has no case here and is left untouched.
	/// </summary>
	public void freeze(int w, bool freeze) {
		switch(w) {
			case (int)weapon.rocket_projectiles: if(weaponProj!=null) {
						for(int i=0; i<weaponProj.Length; i++) {
							if(weaponProj[i]) {
								weaponProj[i].setActive(false, this.gameObject);
								weaponProj[i].isFrozen = freeze;
							}
						}
					}
					break;
			case (int)weapon.ion_pulsar: if(weaponIP!=null) {
						for(int i=0; i<weaponIP.Length; i++) {
							if(weaponIP[i]) {
								weaponIP[i].setActive(false, this.gameObject);
								weaponIP[i].isFrozen = freeze;
							}
						}
					}
					break;
			case (int)weapon.laser: if(weaponLaser != null) {
						weaponLaser.setActive(false, Vector3.zero);
						weaponLaser.isFrozen = freeze;
					}
					break;
			case (int)weapon.neutron_bomb: if(weaponBomb!=null) {
						for(int i=0; i<weaponBomb.Length; i++) {
							if(weaponBomb[i]) {
								weaponBomb[i].setActive(false, this.gameObject);
								weaponBomb[i].isFrozen = freeze;
							}
						}
					}
					break;
			case (int)weapon.positron_gun: if(weaponAnti != null) {
						weaponAnti.setActive(false, Vector3.zero);
						weaponAnti.isFrozen = freeze;
					}
					break;
		}
	}

	// Clean everything
	void OnDestroy() {
		// Pooled items on their own GameObjects get a selfDestructTimer rather than being
		// destroyed at once; the instance-ID check skips any that live on this object.
		if(weaponProj!=null) {
			for(int i=0; i<weaponProj.Length; i++) {
				if(weaponProj[i]!=null && weaponProj[i].gameObject && weaponProj[i].gameObject.GetInstanceID()!=gameObject.GetInstanceID()) {
					weaponProj[i].gameObject.AddComponent<selfDestructTimer>();
				}
			}
			weaponProj = null;
		}
		if(weaponIP!=null) {
			for(int i=0; i<weaponIP.Length; i++) {
				if(weaponIP[i]!=null && weaponIP[i].gameObject && weaponIP[i].gameObject.GetInstanceID()!=gameObject.GetInstanceID()) {
					weaponIP[i].gameObject.AddComponent<selfDestructTimer>();
				}
			}
			weaponIP = null;
		}
		if(weaponLaser != null) {
			Destroy(weaponLaser);
		}
		if(weaponAnti != null) {
			Destroy(weaponAnti);
		}
		if(weaponAD != null) {
			Destroy(weaponAD);
		}
		if(weaponBomb!=null) {
			for(int i=0; i<weaponBomb.Length; i++) {
				if(weaponBomb[i]!=null && weaponBomb[i].gameObject && weaponBomb[i].gameObject.GetInstanceID()!=gameObject.GetInstanceID()) {
					weaponBomb[i].gameObject.AddComponent<selfDestructTimer>();
				}
			}
			weaponBomb = null;
		}
	}
}

/// <summary>
/// Tracks one stat's progress as a percentage up to 100, one upgrade level at a time.
/// </summary>
public class upgradeStat {
	public float currProgess;
	public float nextLevelProgressAdd;
	private int levelAddVal;
	public int level = 1;

	/// <summary>
	/// The scope integer is read from its lowest digit upward, each digit times ten being the next
	/// gain. With levelScope 523 and start 20, steps go to 50, 70, then 100, because the 50 gain is
	/// cut to 30.
	/// </summary>
	public upgradeStat(float currP, int levelScope) {
		levelAddVal = levelScope;
		nextLevelProgressAdd = 10.0f*(levelAddVal%10);
		currProgess = currP;
	}

	/// <summary>
	/// Returns false and leaves level unchanged once at 100. A zero digit still counts as a level
	/// but adds nothing.
	/// </summary>
	public bool addProgress() {
		if(currProgess<100.0f) {
			level++;
			currProgess += nextLevelProgressAdd;
			levelAddVal = levelAddVal/10;
			nextLevelProgressAdd = 10.0f*(levelAddVal%10);
			if(currProgess>100.0f)
				currProgess = 100.0f;
			if(currProgess+nextLevelProgressAdd>100.0f)
				nextLevelProgressAdd = 100.0f-currProgess;
			return true;
		}
		return false;
	}
}
