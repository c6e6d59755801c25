/*
 * Runs one level of the game. Awake reads settings from PlayerPrefs, scales levelDifficulty,
 * builds the backgrounds, arms each "enemy"-tagged spawn point and gives it one spawn queue.
 * Update plays music, refreshes the cached enemy and friendly arrays every 4 s and ages explosion
 * markers. While levelStatus is 0 it also drives the spawn queues and, every 8 s, lets non-player
 * planets build and decides loss (-1) or win (1). allPlanetsGO and allBodyInfo are parallel arrays
 * filled by updatePlanetsGO. setCurrScore turns player-owned planets and ships into resources and
 * score, and finishLevel writes the result back to PlayerPrefs.
 */
using UnityEngine;
 
public class levelAi : MonoBehaviour {
	/// <summary>
	/// Caps that spawnShip applies per owner; only tagged objects in the cached arrays that carry a
	/// shipInfo are counted against them.
	/// </summary>
	public int maxNumEnemies = 2;
	public int maxNumPlayerShips = 50;
	public int maxNumDebris = 50;
	
	public spawnQueue[] spawnQ;
	private float currentLevelPlayTime = 0;
	public float expectedLevelPlayTime = 600; //10 min
	/// <summary>
	/// 0 while playing, -1 after a loss, 1 after a win; finishLevel stores it per level and as the
	/// value of each discovered building and ship key.
	/// </summary>
	public int levelStatus = 0;
	/// <summary>
	/// Accumulates frame time; once above 8 s, Update runs the ownership, build and win/loss
	/// evaluation and resets it.
	/// </summary>
	private float levelStatusTickTime = 0;
	
	public GameObject[] enemySpawnPoint;
	
	private levelLog lLog;
	public bodyControl bc;

	/// <summary>
	/// Non-player planets try to build only once this drops below zero. Update overwrites the
	/// 180-based value set by buildBuilding with 140 - clamp(levelDifficulty, 0, 120), so at
	/// difficulty 10 the next attempt waits 130 s.
	/// </summary>
	private float enemyBuildingCooldown = 60;
	
	/// <summary>
	/// 200x40 pixel box placed 210 px from the right edge and 110 px from the top, computed once in
	/// Awake and returned by getProgressRect.
	/// </summary>
	private Rect progressRect;
	private float scrnWidth;
	private float scrnHeight;
	
	private Camera cam;
	
	/// <summary>
	/// -1 means unset and only logs in Awake; the id rotates the second starfield by 12 degrees per
	/// level, marks level 1 as the tutorial and forms PlayerPrefs keys.
	/// </summary>
	public int levelId = -1;
	/// <summary>
	/// Rescaled in Awake by the "gameDifficulty" pref: easy (-1) gives (int)(0.75 * d), so 5
	/// becomes 3; hard (1) doubles it, so 5 becomes 10.
	/// </summary>
	public int levelDifficulty = 1;
	public building[] discoverBuildings;
	public ship[] discoverShips;
	public bool[] alreadyDiscoveredBuildings;
	public bool[] alreadyDiscoveredShips;
	public GameObject backgroundGO;
	public GameObject backgroundGO2;
	public Texture backgroundTex;
	
	//score transfer
	public int gameDifficulty = 1;
	/// <summary>
	/// Resources stored by the previous finished level; setPrevScore loads them and a win counts as
	/// full only if every current resource is at least twice these.
	/// </summary>
	public float prev_res_0 = 1;
	public float prev_res_1 = 1;
	public float prev_res_2 = 1;
	public float prev_res_3 = 1;
	private float finalScoreBuildings = 0;
	private float finalScoreShips = 0;
	private float finalScoreRes = 0;
	public float finalScore = 0;
	public bool fullWin;
	public float res_0;
	public float res_1;
	public float res_2;
	public float res_3;
	/// <summary>
	/// -1 while idle. At level end it is set to waitingForFinalScoreTime and Update restarts it
	/// until the count reaches 0, so with 5 and 1.5 s it runs for six periods, about 9 s.
	/// </summary>
	public float waitingForFinalScore = -1;
	public int waitingForFinalScoreCount = 5;
	public float waitingForFinalScoreTime = 1.5f;
	/// <summary>
	/// One entry per finished level (x..w = resources 0..3), filled by checkGameResourceProgress.
	/// </summary>
	public Vector4[] gameSavedResources;
	
	public float bBuildTimeMul = 1.0f;
	public float bBuildCostMul = 1.0f;
	/// <summary>
	/// Per spawn point; set once its queue has nothing left to dispatch and the base itself starts
	/// moving toward the player.
	/// </summary>
	public bool[] movingToLastStand;
	
	public bool gfxQuality = true;
	
	private GameObject basePS;
	public Object redExplPS;
	
	private AudioClip enemyShipWarning;
	private AudioClip enemyBaseWarning;
	private AudioClip levelLostSound;
	private AudioClip levelWinSound;
	/// <summary>
	/// Update lowers this count each time the timer runs out and re-arms the timer for 1.2 s while
	/// the count stays positive.
	/// </summary>
	public int registeredProjExplSounds;
	public float registeredProjExplSoundsTimer;
	
	private bool soundsOn;
	private bool musicOn;
	private AudioSource ambientAS;
	private AudioClip[] ambientClips;
	/// <summary>
	/// Counts up between tracks; it is set to minus the clip length when a track starts, so the
	/// next gap is measured from the clip's end.
	/// </summary>
	private float noAmbientMusicTimer;
	private bool stopAmbient;
	private bool firstTimeMusic = true;
	/// <summary>
	/// Gap before the first track; after each track a new gap of 8 to 35 s is drawn.
	/// </summary>
	private float playAmbientMusicAfter = 10;
	private int lastAmbientMusicPlayed = -1;
	/// <summary>
	/// After stopAmbient is set, the ambient volume falls linearly from 1 to 0 over this many
	/// seconds.
	/// </summary>
	private float fadeOutAmbientMusicIn = 1;
	
	/// <summary>
	/// Set by finishLevel once the result has been written.
	/// </summary>
	public bool levelScoreLock;
	public int starNum;
	
	/// <summary>
	/// Scales the ambient light color by the clamped factor, so 0 gives black and 1 gives the full
	/// ambient color.
	/// </summary>
	public void setBackgroundColor (float fadeBackground) {
		backgroundGO.renderer.material.SetColor("_Color", Mathf.Clamp(fadeBackground, 0, 1) * RenderSettings.ambientLight);
	}

	/// <summary>
	/// Pool of timed blasts, 16 with gfxQuality and 8 without; Update switches each off when its
	/// engageTime runs out.
	/// </summary>
	public explosionMarker[] explosionMarkers;
	
	private bodyInfo randomBi;
	/// <summary>
	/// Uses only the first idle marker and then breaks, so a call with every marker busy and force
	/// false does nothing; with force true the first marker is reused. Range and damage are
	/// compared against squared distances. Example with magnitude 4: range is 2, an enemy at
	/// squared distance 1.5 takes 4 * clamp(2 * 0.5, 0, 1) = 4, one at 1.8 takes 1.6, and a
	/// friendly at 1.5 takes 0.1 * 4 * (4 - 1.5) = 1. Debris within squared distance 4 is pushed
	/// away by up to 20.
	/// </summary>
	public void setExplosion (Vector3 here, float lasts, float magnitude, bool force) {
		for (int q = 0; q < explosionMarkers.Length; q++) {
			if (!explosionMarkers[q].isOn || force) {
				explosionMarkers[q].setExp (here, lasts, magnitude);
				float range = Mathf.Clamp (0.5f * magnitude, 0.5f, 6);
				float force1 = magnitude;
				
				if (allEnemies != null) {
					for (int i = 0; i < allEnemies.Length; i++) {
						if (allEnemies[i] != null) {
							float dist = (allEnemies[i].transform.position-here).sqrMagnitude;
							if (dist < range) {
								statInfo stInfo = allEnemies[i].GetComponent<statInfo>();
								if (stInfo) {
									stInfo.addDamage (force1 * Mathf.Clamp (2*(range-dist), 0, 1), here);
								}
							}	
						}
					}
				}
				
				if (allFriendly != null) {
					for (int i = 0; i < allFriendly.Length; i++) {
						if (allFriendly[i] != null) {
							float dist = (allFriendly[i].transform.position-here).sqrMagnitude;
							if (dist < range) {
								statInfo stInfo = allFriendly[i].GetComponent<statInfo>();
								if (stInfo) {
									stInfo.addDamage (0.1f * force1 * (2*range-dist), here);
								}
							}	
						}
					}
				}
				
				if (bc.gDebris != null) {
					for (int i = 0; i < bc.gDebris.Length; i++) {
						if (bc.gDebris[i] != null) {
							float dist = (bc.gDebris[i].transform.position-here).sqrMagnitude;
							if (dist < (magnitude)) {
								debrisMovement dM = bc.gDebris[i].GetComponent<debrisMovement>();
								if (dM) {
									float force2 = Mathf.Clamp (Random.Range (1f,5f) * (magnitude - dist), 0.01f, 20);
									dM.addFakeForce (force2, dM.gameObject.transform.position - here);
								}
							}
						}
					}
				}
				
				break;
			}
		}
	}
	
	/// <summary>
	/// Sums a push vector from every active marker whose squared distance is under 4 * mag,
	/// dividing each offset by mag. A marker with mag 2 one unit away contributes half a unit; with
	/// no marker in reach the result is zero.
	/// </summary>
	public Vector3 getExplosionForce (Vector3 toGO) {
		Vector3 here = Vector3.zero;
		for (int q = 0; q < explosionMarkers.Length; q++) {
			if (explosionMarkers[q].isOn) {
				float dist = (toGO-explosionMarkers[q].pos).sqrMagnitude;
				if (dist < 4 * explosionMarkers[q].mag) {
					here += (toGO-explosionMarkers[q].pos) / explosionMarkers[q].mag;
				}
			}
		}
		return here;
	}
	
	private void Awake () {
		if (levelId == -1) {
			Debug.Log ("set level ID first!");
		}
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// PlayerPrefs.GetInt returns 0 for a missing key, so 0 means on and sounds, music and high
		// graphics quality default to on.
		if	(PlayerPrefs.GetInt("soundsOn") == 0) {
			soundsOn = true;
		} else {
			soundsOn = false;
		}
		
		if	(PlayerPrefs.GetInt("musicOn") == 0) {
			musicOn = true;
		} else {
			musicOn = false;
		}
		starNum = PlayerPrefs.GetInt("starNum");
		// Snapshot that setCurrScore compares against to start the new-star blink.
		prev_starNum = starNum;
		
		if (musicOn) {	
			ambientAS = gameObject.AddComponent<AudioSource>();
			ambientAS.playOnAwake = false;
			// Six tracks at indices 0-5; Update picks them with a 1-based AmbientIndex.
			ambientClips = new AudioClip[6];
			ambientClips[0] = (AudioClip)Resources.Load("hitman", typeof(AudioClip));
			ambientClips[1] = (AudioClip)Resources.Load("prelude_and_action", typeof(AudioClip));
			ambientClips[2] = (AudioClip)Resources.Load("private_reflection", typeof(AudioClip));
			ambientClips[3] = (AudioClip)Resources.Load("interloper", typeof(AudioClip));
			ambientClips[4] = (AudioClip)Resources.Load("tidal_circuit", typeof(AudioClip));
			ambientClips[5] = (AudioClip)Resources.Load("PlanetsDefense1", typeof(AudioClip));
		}
		
		cam = Camera.mainCamera;
		scrnWidth = cam.GetScreenWidth();
		scrnHeight = cam.GetScreenHeight();
		progressRect = new Rect (cam.GetScreenWidth()-210, 110, 200, 40);
		
		
		if (PlayerPrefs.GetInt("gfxQuality") == 0) {
			gfxQuality = true;
		} else {
			gfxQuality = false;
		}
		
		int curGameDiff = PlayerPrefs.GetInt("gameDifficulty");
		//easy
		if (curGameDiff == -1) {
			levelDifficulty = (int)(0.75f * levelDifficulty);
			
		//hard
		} else if (curGameDiff == 1) {
		    levelDifficulty = 2 * levelDifficulty;
		}
		
		// An existing scene object named "background" is reused; otherwise one is created at z 75.
		backgroundGO = GameObject.Find ("background");
		bc = GetComponent<bodyControl>();
	  if (backgroundGO == null) {
			backgroundGO = (GameObject)Instantiate(Resources.Load("background", typeof(GameObject))); //background bg
			backgroundGO.transform.position = new Vector3 (0, 0, 75);
		}
		
		// A second, additive starfield layer at z 160 is only made with gfxQuality off iPhone,
		// turned 12 degrees per levelId.
		if (gfxQuality && Application.platform != RuntimePlatform.IPhonePlayer) {
			backgroundGO2 = (GameObject)Instantiate(Resources.Load("background", typeof(GameObject))); //background bg
			backgroundGO2.transform.position = new Vector3 (0, 0, 160);
			float rotStarAngle = levelId * 12;
			backgroundGO2.transform.Rotate(new Vector3(0, 0 , rotStarAngle), Space.World);
		}
		
		if (soundsOn) {	
			enemyShipWarning = (AudioClip)Resources.Load("enemy_ships_detected", typeof(AudioClip));
			enemyBaseWarning = (AudioClip)Resources.Load("enemy_base_ready_to_attack", typeof(AudioClip));
			levelLostSound = (AudioClip)Resources.Load("level_lost", typeof(AudioClip));
			levelWinSound = (AudioClip)Resources.Load("level_win", typeof(AudioClip));
		}
		basePS = (GameObject)Resources.Load("fxRangeUp", typeof(GameObject));
		redExplPS = Resources.Load("fxBlastPlanet");
		
		// Base shield HP: difficulty 3 gives 30 * 4 * 0.5 * 2 = 120, difficulty 8 gives 30 * 9 *
		// 0.5 * 3 = 405.
		float maxShieldHP = 30*(levelDifficulty + 1);
		maxShieldHP *= 0.5f*Mathf.Sqrt((float)(levelDifficulty + 1));
		enemySpawnPoint = GameObject.FindGameObjectsWithTag ("enemy");
		for (int i = 0; i < enemySpawnPoint.Length; i++) {
			// Quadratic share by position in the found array: with 3 spawn points they get 1/9,
			// 4/9 and all of maxShieldHP.
			float hpScale = Mathf.Pow((i+1.0f)/(enemySpawnPoint.Length), 2);
			bodyInfo enemyInfo = enemySpawnPoint[i].GetComponent<bodyInfo>();
			if (enemyInfo) {
				// Ties the body to its index in spawnQ and movingToLastStand.
				enemyInfo.qIndex = i;
			}
			statInfo eStatInfo = enemySpawnPoint[i].GetComponent<statInfo>();
			eStatInfo.setType (3);
			eStatInfo.setDebrisSpawn (true, 5, 5);
			eStatInfo.SetupHp (maxShieldHP * hpScale, maxShieldHP * hpScale, 0.01f);
			// Shields only above difficulty 5, at level (int)(0.05 * difficulty), which stays 0
			// until difficulty 20; the shield size is 2.8 times the renderer bounds' max x.
			if (levelDifficulty > 5) {
				float maxS = 1;
				if (enemySpawnPoint[i].renderer) {
					maxS = 2.8f * enemySpawnPoint[i].renderer.bounds.max.x;
				} else {
					if (enemySpawnPoint[i].GetComponent<SkinnedMeshRenderer>()) {
						maxS = 2.8f * enemySpawnPoint[i].renderer.bounds.max.x;
					}
				}
				eStatInfo.SetupShieldLevel ((int)(0.05f * levelDifficulty), maxS);
			}
			//attach big plasma turret
			bodyWeapon bW = enemySpawnPoint[i].AddComponent<bodyWeapon>();
			GameObject emptyGOw = new GameObject();
			emptyGOw.transform.position = enemySpawnPoint[i].transform.position;
			emptyGOw.transform.parent = enemySpawnPoint[i].transform;
			weaponTemplate wT = new weaponTemplate (weaponPresets.atmosphere_destroyer, true);
			bW.Setup (wT, emptyGOw, -1);
			
			// Above difficulty 9 an ion pulsar is added and levelled (int)(0.15 * difficulty)
			// times, capped at 5: difficulty 20 gives 3 level-ups, 40 gives 5.
			if (levelDifficulty > 9) {
				//attach more weapons
				int addW = Mathf.Clamp ((int)(0.15f * levelDifficulty), 0, 5);
				GameObject emptyGOw2 = new GameObject();
				emptyGOw2.transform.position = enemySpawnPoint[i].transform.position;
				emptyGOw2.transform.parent = enemySpawnPoint[i].transform;
				bodyWeapon bW2 = emptyGOw2.AddComponent<bodyWeapon>();
				weaponTemplate wT2 = new weaponTemplate (weaponPresets.defender_ion_pulsar, true);
				bW2.Setup (wT2, emptyGOw2, -1);
				for (int k = 0; k < addW; k++) {
					bW2.levelUp();
				}
			}
			
		}
		// Size of the spawn-point label as a screen fraction; getEnemySpawnPointRect sets its
		// position on each call.
		enemySR = new Rect(0,0,0.07F * scrnWidth,0.025F * scrnHeight);
		backgroundGO.renderer.material = (Material)Resources.Load ("starfield01", typeof(Material));
		backgroundGO.renderer.material.SetColor("_Color", RenderSettings.ambientLight);
		if (backgroundGO2 != null) {
			backgroundGO2.renderer.material = (Material)Resources.Load ("starfield_additive", typeof(Material));
			backgroundGO2.renderer.material.mainTexture = backgroundTex;
			backgroundGO2.renderer.material.SetColor("_TintColor", 0.4f * RenderSettings.ambientLight);
		}
		if (backgroundTex != null) {
			backgroundGO.renderer.material.mainTexture = backgroundTex;
		}
		
		lLog = GetComponent<levelLog>();
		// Has to run before allBodyInfo is read for randomBi below and before Update uses the
		// planet arrays.
		updatePlanetsGO();
		// Discovery flags use keys "building<i>" and "ship<i>" for these fixed counts; any
		// positive stored value counts as discovered.
		int totalShips = 16;
		int totalBuildings = 11;
		
		alreadyDiscoveredBuildings = new bool[totalBuildings];
		for (int i = 0; i < alreadyDiscoveredBuildings.Length; i++) {
			alreadyDiscoveredBuildings[i] = false;
		}
		
		alreadyDiscoveredShips = new bool[totalShips];
		for (int i = 0; i < alreadyDiscoveredShips.Length; i++) {
			alreadyDiscoveredShips[i] = false;
		}
		
		string sPref = string.Empty;
		for (int i = 0; i < totalBuildings; i++) {
			sPref = "building" + i.ToString();
			if (PlayerPrefs.GetInt(sPref) > 0) {
				alreadyDiscoveredBuildings[i] = true;
			}
		}
		
		string sPref2 = string.Empty;
		for (int i = 0; i < totalShips; i++) {
			sPref2 = "ship" + i.ToString();
			if (PlayerPrefs.GetInt(sPref2) > 0) {
				alreadyDiscoveredShips[i] = true;
			}
		}
		spawnQ = new spawnQueue[enemySpawnPoint.Length];
		movingToLastStand = new bool[enemySpawnPoint.Length];
		for (int i = 0; i < spawnQ.Length; i++) {
			int iAs = 0; //picked asteroid
			// The first seven characters of the material name choose the asteroid variant, so that
			// name must have at least seven characters or Substring throws.
			string rName = enemySpawnPoint[i].renderer.material.name.Substring(0, 7);
			if (string.Compare(rName, "enemy_r") == 0) {
				iAs = 1;
			}
			
			if (levelId == 1) {
				//tutorial level
				spawnQ[i] = new spawnQueue(levelDifficulty, 220, iAs);
			} else {
				// Second argument by game difficulty: easy (-1) gives 60, normal (0) gives 40,
				// hard (1) gives 20; the tutorial uses 220.
				spawnQ[i] = new spawnQueue(levelDifficulty, Mathf.Clamp(40 - 20 * curGameDiff, 5, 120), iAs); //easy levels are easier for you
			}
			movingToLastStand[i] = false;
		}
		
		// Pool size for setExplosion; each slot is filled so isOn can be read at once.
		if (gfxQuality) {
			explosionMarkers = new explosionMarker[16];
		} else {
			explosionMarkers = new explosionMarker[8];
		}
		for (int q = 0; q < explosionMarkers.Length; q++) {
			explosionMarkers[q] = new explosionMarker();
		}
		randomBi = allBodyInfo[0];
		
		setPrevScore();
	}
	
	/// <summary>
	/// Spawns one ship of the current wave. With chance 0.4 + 0.05 * difficulty it targets the
	/// first player-owned planet, otherwise a random planet; at difficulty 4 that gives 40% random.
	/// From difficulty 12 the random branch is never taken. With no player planet it falls back to
	/// allPlanetsGO[0].
	/// </summary>
	private void progressDelayedSpawn (int spInd) {
		if (allPlanetsGO != null) {
			if (allPlanetsGO.Length > 0) {
				GameObject toPlanet = allPlanetsGO[0];
				float upDifficultyChanceToDestroyRandomSector = 0.4f + 0.05f*levelDifficulty;
				if (Random.Range(0.0f, 1) > upDifficultyChanceToDestroyRandomSector) {
					toPlanet = allPlanetsGO[Random.Range(0, allPlanetsGO.Length)];
				} else {
					for (int i = 0; i < allBodyInfo.Length; i++) {
						if (allBodyInfo[i].bodyOwner == 1) {
							// allBodyInfo and allPlanetsGO share indices, so the body's index
							// selects its planet object.
							toPlanet = allPlanetsGO[i];
							break;
						}
					}
				}
				int shipQInd = spawnQ[spInd].getQueueType();
				if (shipQInd > -1) {
					shipTemplate st = new shipTemplate (shipQInd, true); //ignore double ships
					// Ship level: 1 by default, 2 above difficulty 30, 3 above 55.
					int shipL = 1;
					if (levelDifficulty > 55) {
						shipL = 3;
					} else if (levelDifficulty > 30) {
						shipL = 2;
					}
					
					// A refusal from spawnShip leaves the pending count unchanged, so a later
					// delayed-spawn tick retries the same ship.
					if (!spawnShip(-1, st, toPlanet, enemySpawnPoint[spInd].transform.position, shipL)) {
						Debug.Log ("Ship limit reached!");
					} else {	
						
						spawnQ[spInd].spawnInProgressCount--;
						if (spawnQ[spInd].spawnInProgressCount == 0) {
							// -1 marks the queue idle again, and Update starts the next wave only
							// when it sees a value below zero.
							spawnQ[spInd].spawnInProgressCount = -1;
							spawnQ[spInd].finalizeDispatch ();
						}	
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Reads back the per-level slots "&lt;n&gt;_res0".."&lt;n&gt;_res3" that finishLevel writes;
	/// with no finished levels gameSavedResources is left as it was.
	/// </summary>
	public void checkGameResourceProgress () {
		int finishedLevels = PlayerPrefs.GetInt("levels_finished");
		if (finishedLevels > 0) {
			gameSavedResources = new Vector4[finishedLevels];
			for (int q = 0; q < finishedLevels; q++) {
				gameSavedResources[q] = new Vector4 (0,0,0,0);
			}
			
			for (int i = 0; i < finishedLevels; i++) {
				gameSavedResources[i].x = PlayerPrefs.GetFloat (i.ToString() + "_res0");
				gameSavedResources[i].y = PlayerPrefs.GetFloat (i.ToString() + "_res1");
				gameSavedResources[i].z = PlayerPrefs.GetFloat (i.ToString() + "_res2");
				gameSavedResources[i].w = PlayerPrefs.GetFloat (i.ToString() + "_res3");
			}
		}
	}
	
	public float blinkNewBonusTimer;
	void Update () {
		if (blinkNewBonusTimer > 0) {
			blinkNewBonusTimer-=Time.deltaTime;
		}
		
		if (musicOn) {
			if (stopAmbient && fadeOutAmbientMusicIn > 0) {
				fadeOutAmbientMusicIn -= Time.deltaTime;
				ambientAS.volume = Mathf.Clamp (fadeOutAmbientMusicIn, 0, 1);
			}
			noAmbientMusicTimer += Time.deltaTime;
			if (noAmbientMusicTimer > playAmbientMusicAfter) {
				playAmbientMusicAfter = Random.Range (8f, 35f);
				// Random.Range with ints excludes the upper bound, so the first draw is 1-5 and
				// rerolls are 1-6. On the first track, ambientClips[4] is rejected; later tracks
				// reroll until they differ from the previous one.
				int AmbientIndex = Random.Range (1, 6);
				if (firstTimeMusic) {
					while (AmbientIndex-1 == 4) {
						AmbientIndex = Random.Range (1, 7);
					}
						
					firstTimeMusic = false;
				} else {
					while (AmbientIndex == lastAmbientMusicPlayed) {
						AmbientIndex = Random.Range (1, 7);
					}
				}
				if (AmbientIndex > -1 && AmbientIndex < 7) {
					ambientAS.PlayOneShot (ambientClips[AmbientIndex-1]);
					// A negative timer makes the next gap start when this clip ends.
					noAmbientMusicTimer = -ambientClips[AmbientIndex-1].length;
				} else {
					Debug.Log ("ambient sound error");
				}
				lastAmbientMusicPlayed = AmbientIndex;
			}
		}
		// Every 4 s the tag lists are rebuilt. Between refreshes they can hold destroyed objects,
		// hence the null checks elsewhere. Ships spawned since the last refresh are not yet in
		// them.
		enemyListUpdateTickTime += Time.deltaTime;
		if (enemyListUpdateTickTime > 4) {
			enemyListUpdateTickTime = 0;
			allEnemies = GameObject.FindGameObjectsWithTag ("enemy");
			allFriendly = GameObject.FindGameObjectsWithTag ("Player");
		}
		if (registeredProjExplSoundsTimer > 0) {
			registeredProjExplSoundsTimer -= Time.deltaTime;
			if (registeredProjExplSoundsTimer < 0) {
				registeredProjExplSounds--;
				if (registeredProjExplSounds > 0) {
					registeredProjExplSoundsTimer = 1.2f;
				}
			}
		}
		
		if (waitingForFinalScore > 0) {
			waitingForFinalScore -= Time.deltaTime;
			if (waitingForFinalScore <= 0 && waitingForFinalScoreCount > 0) {
				waitingForFinalScoreCount--;
				waitingForFinalScore = waitingForFinalScoreTime;
			}
		}
		for (int q = 0; q < explosionMarkers.Length; q++) {
			if (explosionMarkers[q].isOn) {
				explosionMarkers[q].engageTime -= Time.deltaTime;
				if (explosionMarkers[q].engageTime <= 0) {
					explosionMarkers[q].isOn = false;
				}
			}
		}
		
		// Waves, building and win/loss checks run only while the level is being played; after a
		// result is set they stop.
		if (levelStatus == 0) {
			currentLevelPlayTime += Time.deltaTime;
			for (int i = 0; i < spawnQ.Length; i++) {
				if (spawnQ[i].updateSpawnTimers(Time.deltaTime)) {	
					// A negative spawnInProgressCount means no wave is in progress for this queue.
					if (spawnQ[i].spawnInProgressCount < 0) {
						
						//start one wave - sp spawn or asteroid image
						if (!spawnQ[i].dispatchQueue () && !movingToLastStand[i] && enemySpawnPoint != null && enemySpawnPoint[i] != null) {
							movingToLastStand[i] = true;
							enemySpawnPoint[i].GetComponentInChildren<bodyInfo>().showOrbitLine(false);
							enemySpawnPoint[i].GetComponentInChildren<atmosphereDestroyer>().isFrozen = false;
							//Defense field
							GameObject defenseField = (GameObject)Instantiate(Resources.Load("defensePlane", typeof(GameObject)));
							defenseField.transform.position = enemySpawnPoint[i].transform.position;
							defenseField.transform.localScale *= 58;
							defenseField.transform.parent = enemySpawnPoint[i].transform;
							defenseField.renderer.material.SetColor("_TintColor", Color.blue);
							// Writes startSize on the loaded prefab before cloning it. With a
							// plane scale of 58 and fov 70 it is 1.8 * sqrt(58), about 13.7.
							basePS.GetComponent<ParticleSystem>().startSize = 1.8f * Mathf.Sqrt (defenseField.transform.localScale.x) * cam.fov/70;
							GameObject fxPS2 = (GameObject)Instantiate(basePS, enemySpawnPoint[i].transform.position, enemySpawnPoint[i].transform.rotation);
							fxPS2.GetComponent<ParticleSystem>().renderer.material.SetColor("_TintColor", Color.blue);
							enemySpawnPoint[i].GetComponent<bodyInfo>().isStatic = false;
							enemySpawnPoint[i].GetComponent<bodyMovement>().isStatic = false;
							enemySpawnPoint[i].GetComponent<bodyMovement>().avgVelocity *= 10;
							//send escort ships to player
							sendAllEnemyShipsToPlayer ();
							lLog.addToLog ("Enemy base movement!", spawnQ[i].enemyTex);
							if (bc.guiSounds) {
								bc.pSound(enemyBaseWarning);
							}
							//send sp to player
							sendEnemySPToPlayer (0, i);
						} else if (!movingToLastStand[i]) {
							// A new wave: the pending count is taken from the queue, and the
							// warning names the ship type or, for -1, the enemy base.
							spawnQ[i].spawnInProgressCount = spawnQ[i].getQueueNum ();
							int qType = spawnQ[i].getQueueType();
							if (qType > -1) {
								if (bc.guiSounds) {
									bc.pSound(enemyShipWarning);
								}
								lLog.addToLog ("Enemy movement detected!", bc.generalShipTemplate[qType].iconTex);
							} else {
								if (bc.guiSounds) {
									bc.pSound(enemyBaseWarning);
								}
								lLog.addToLog ("Enemy base movement!", spawnQ[i].enemyTex);
							}
						} else {
							// A point already in its last stand is re-aimed at the player's planet
							// on each queue trigger.
							sendEnemySPToPlayer (0, i);
							spawnQ[i].finalizeDispatch();
						}
					} else {
						// While a wave is pending, one ship is spawned every 3 to 4 s until the
						// count reaches zero.
						spawnQ[i].timeToDelayedSpawn -= Time.deltaTime;
						if (spawnQ[i].timeToDelayedSpawn <= 0 && enemySpawnPoint[i] != null) {
							spawnQ[i].timeToDelayedSpawn = Random.Range(3f,4f);
							progressDelayedSpawn (i);
						}
					}
				}
				
			}
			
			if (enemyBuildingCooldown > 0) {
				enemyBuildingCooldown -= Time.deltaTime;
			}
			
			
			if (levelStatus == 0) {
				levelStatusTickTime += Time.deltaTime;
			}
			if (levelStatusTickTime > 8) {
				int oldLevelStatus = levelStatus; //for bonus win funcs
				int totalEnemySP = getESPCount();
				levelStatusTickTime = 0;
				
				//send underAttack sp to center
				for (int i = 0; i < enemySpawnPoint.Length; i++) {
					if (enemySpawnPoint != null && enemySpawnPoint[i] != null) {
						statInfo eSi = enemySpawnPoint[i].GetComponent<statInfo>();
						if (eSi && eSi.underAttack) {
							callForAllToSpawnPoint (i);
							break;
						}
					}
				}
				
				// Any planet whose owner is not 1 can build, not only those owned by -1.
				int playerPlanetsNum = 0;
				int enemyPlanetsNum = 0;
				for (int i = 0; i < allPlanetsGO.Length; i++) {
					if (allBodyInfo[i].bodyOwner == 1) {
						playerPlanetsNum++;
					} else {
						if (allBodyInfo[i].bodyOwner == -1) {
							enemyPlanetsNum++;
						}
						
						//make them build
						if (enemyBuildingCooldown < 0) {
							// After a successful build, each ship dock on the planet is asked for
							// a ship. Up to difficulty 20 that is always type 0; above it, type 3
							// or type 1 each have a 25% chance.
							if (buildBuilding (allBodyInfo[i])) {
								if (allBodyInfo[i].bTiles != null) {
									for (int g = 0; g < allBodyInfo[i].bTiles.Length; g++) {
										if (allBodyInfo[i].bTiles[g] != null) {
											if (allBodyInfo[i].bTiles[g].baseB) {
												if (allBodyInfo[i].bTiles[g].baseB.bTemplate != null) {
													if (allBodyInfo[i].bTiles[g].baseB.bTemplate.buildId == (int)building.ship_dock) {
														//robot factory
														int shipType = 0;
														if (levelDifficulty > 20) {
															float rSh = Random.Range(0, 1.0f);
															if (rSh < 0.25f) {
																shipType = 3; //x fighter lvl3
															} else if (rSh < 0.5f) {
																shipType = 1; //stealth frigate lvl3
															}
														}
														if (allBodyInfo[i].bTiles[g].baseB.produceShip(shipType)) {
															lLog.addToLog ("Enemy building ships!", bc.generalShipTemplate[shipType].iconTex);	
														}
													}
												}
											}
										}
									}
								}
								enemyBuildingCooldown = 140 - Mathf.Clamp(levelDifficulty, 0, 120);
							}
						}
						
					}
				} 
				// Loss needs no player planets while a spawn point remains. Win needs every spawn
				// point destroyed, so with both at zero the win branch runs.
				if (playerPlanetsNum == 0 && totalEnemySP > 0) {
					//player lose
					bc.exitPlanetView(true);
					waitingForFinalScore = waitingForFinalScoreTime;
					levelStatus = -1;
					if (musicOn) {
						stopAmbient = true;
					}
					if (levelLostSound) {
						bc.pSound (levelLostSound);
					}
					//set anim "level_failed"
					levelCompletedTex = (Texture)Resources.Load ("level_failed", typeof(Texture));
					if (allFriendly != null) {
						for (int q = 0; q < allFriendly.Length; q++) {
							if (allFriendly[q] != null) {
								shipInfo playerShip = allFriendly[q].GetComponent<shipInfo>();
								if (playerShip) {
									// Damage of current HP plus 100 destroys each player ship.
									playerShip.stInfo.addDamage (playerShip.stInfo.getHp() + 100, transform.position);
								}
							}
						}
					}
					// forceZero leaves all four resources at 0 after a loss.
					setCurrScore(true); //set zero res
				} else if (totalEnemySP == 0) {
					//planets win
					bc.exitPlanetView(true);
					waitingForFinalScore = waitingForFinalScoreTime;
					levelStatus = 1;
					if (musicOn) {
						stopAmbient = true;
					}
					killAllEnemyStructures();
					if (levelWinSound) {
						bc.pSound (levelWinSound);
					}
					// Computes res_0..res_3, which the full-win check below needs, so it has to
					// run first.
					setCurrScore(false); //generates final res
				}
				// The log is cleared on every 8 s tick, and only the end-of-level line is added
				// back.
				lLog.clearAllLog();
				if (levelStatus == -1 && spawnQ[0] != null) {
					lLog.addToLog("You've been defeated!", spawnQ[0].enemyTex);
				}
				if (levelStatus == 1) {
					// Runs once, in the tick that sets the win. With default previous values of
					// 100, 10, 100, 10 a full win needs 200, 20, 200, 20. The star is written to
					// PlayerPrefs after setCurrScore ran, so the blink only starts on a later
					// setCurrScore call, such as getFinalScore(true).
					if (res_0 >= 2*prev_res_0 && res_1 >= 2*prev_res_1 && res_2 >= 2*prev_res_2 && res_3 >= 2*prev_res_3) {
						fullWin = true;
						//add new star
						starNum = PlayerPrefs.GetInt("starNum");
						starNum++;
						PlayerPrefs.SetInt("starNum", starNum);
					}
					if (fullWin) {
						lLog.addToLog("Level complete - double resources gathered!", bc.iconBonusActive);
					} else {
						lLog.addToLog("Level complete!");
					}
					
				}
				// Fires only on the tick that changes the status.
				if (oldLevelStatus != levelStatus) {
					bc.cleanFinishLevel(); //show buttons, camera progress anims
				}
			}
		}
	}
	
	public void cleanShipsData () {
		//disable old ships
		if (allEnemies != null) {
			for (int i = 0; i < allEnemies.Length; i++) {
				if (allEnemies[i]) {
					shipInfo sI = allEnemies[i].GetComponent<shipInfo>();
					if (sI) {
						sI.cleanShipData();
					}
				}
			}
		}
		if (allFriendly != null) {
			for (int i = 0; i < allFriendly.Length; i++) {
				if (allFriendly[i]) {
					shipInfo sI = allFriendly[i].GetComponent<shipInfo>();
					if (sI) {
						sI.cleanShipData();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Counts spawn points that still exist; destroyed Unity objects test false.
	/// </summary>
	private int getESPCount () {
		int total = 0;
		if (enemySpawnPoint != null) {
			for (int i = 0; i < enemySpawnPoint.Length; i++) {
				if (enemySpawnPoint[i]) {
					total++;
				}
			}
		}
		return total;
	}

	public GameObject[] getPlanets () {
		return allPlanetsGO;
	}
	
	/// <summary>
	/// Compares squared distances against a start of 1,000,000, so planets more than 1000 units
	/// away are never chosen; returns null if none is in reach.
	/// </summary>
	public GameObject getClosestPlanet (Vector3 toPos) {
		int closestPlanet = -1;
		float dist = 1000000;
		if (allPlanetsGO != null) {
			for (int i = 0; i < allPlanetsGO.Length; i++) {
				if (allPlanetsGO[i] != null) {
					float curDist = (toPos - allPlanetsGO[i].transform.position).sqrMagnitude;
					if (curDist < dist) {
						dist = curDist;
						closestPlanet = i;
					}
				}
			}
		}
		if (closestPlanet > -1) {
			return allPlanetsGO[closestPlanet];
		} else {
			return null;
		}
	}
	
	/// <summary>
	/// Same search over bc.gDebris; returns null when the array is null, empty or out of reach.
	/// </summary>
	public GameObject getClosestDebris (Vector3 toPos) {
		int closestPlanet = -1;
		float dist = 1000000;
		if (bc.gDebris != null) {
			for (int i = 0; i < bc.gDebris.Length; i++) {
				if (bc.gDebris[i] != null) {
					float curDist = (toPos - bc.gDebris[i].transform.position).sqrMagnitude;
					if (curDist < dist) {
						dist = curDist;
						closestPlanet = i;
					}
				}
			}
		}
		if (closestPlanet > -1) {
			return bc.gDebris[closestPlanet];
		} else {
			return null;
		}
	}
	
	/// <summary>
	/// i must be a valid index into allPlanetsGO; a destroyed planet gives null.
	/// </summary>
	public bodyBuilding[] getBuildingsAtPlanet (int i) {
		if (allPlanetsGO != null) {
			if (allPlanetsGO[i] != null) {
				return allPlanetsGO[i].GetComponents<bodyBuilding>();
			} else {
				return null;
			}
		} else {
			return null;
		}
	}
	
	private GameObject[] allPlanetsGO;
	private bodyInfo[] allBodyInfo;
	/// <summary>
	/// Rebuilds both parallel arrays from the "planet" tag; if no planet is found, allBodyInfo
	/// keeps its old contents.
	/// </summary>
	public void updatePlanetsGO () {
		allPlanetsGO = GameObject.FindGameObjectsWithTag ("planet");
		if (allPlanetsGO != null) {
			if (allPlanetsGO.Length > 0) {
				allBodyInfo = new bodyInfo[allPlanetsGO.Length];
				for (int i = 0; i < allPlanetsGO.Length; i++) {
					allBodyInfo[i] = allPlanetsGO[i].GetComponent<bodyInfo>();
				}
			}
		}
	}
	public Texture levelCompletedTex;
	private float enemyListUpdateTickTime = 0;
	public GameObject[] allEnemies; //update this once every like 5 seconds, not every frame!
	public GameObject[] allFriendly; //update this once every like 5 seconds, not every frame!
	/// <summary>
	/// Shows or hides halos and defense lines on planets, debris and spawn points. When showing,
	/// lines with x scale under 0.1 stay hidden. Planets without a defenseLineGO are skipped
	/// entirely, and spawn points are toggled without the scale check.
	/// </summary>
	public void setAllPlanetsVisible (bool setVisible) {
		if (allPlanetsGO != null) {
			for (int i = 0; i < allPlanetsGO.Length; i++) {
				if (allPlanetsGO[i] != null && allBodyInfo[i] != null && allBodyInfo[i].defenseLineGO) {
					if (allBodyInfo[i].haloGO != null) {
						allBodyInfo[i].haloGO.renderer.enabled = setVisible;
					}
					if (setVisible) {
						if (allBodyInfo[i].defenseLineGO.transform.localScale.x < 0.1f) {
							continue;
						}
					}
					allBodyInfo[i].defenseLineGO.renderer.enabled = setVisible;
				}
			}
		}
		
		if (bc.gDebris != null) {
			for (int i = 0; i < bc.gDebris.Length; i++) {
				if (bc.gDebris[i] != null) {
					bodyInfo bI = bc.gDebris[i].GetComponent<bodyInfo>();
					if (bI) {
						if (bI.haloGO != null) {
							bI.haloGO.renderer.enabled = setVisible;
						}
						if (setVisible) {
							if (bI.defenseLineGO) {
								if (bI.defenseLineGO.transform.localScale.x < 0.1f) {
									continue;
								}
							}
						}
						if (bI.defenseLineGO) {
							bI.defenseLineGO.renderer.enabled = setVisible;
						}
					}
				}
			}
		}
		
		if (enemySpawnPoint != null) {
			for (int i = 0; i < enemySpawnPoint.Length; i++) {
				if (enemySpawnPoint[i] != null) {
					bodyInfo bI = enemySpawnPoint[i].GetComponent<bodyInfo>();
					if (bI) {
						if (bI.defenseLineGO != null) {
							bI.defenseLineGO.renderer.enabled = setVisible;
						}
						if (bI.haloGO != null) {
							bI.haloGO.renderer.enabled = setVisible;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Takes the first tile that is not frozen and has no building; bi.bTiles must be non-null. The
	/// roll picks type 6 for 0-0.3, 0 up to 0.5, 7 up to 0.8 and 3 above, so 30/20/30/20 percent.
	/// It returns false with no free tile or when spawnBuilding fails.
	/// </summary>
	private bool buildBuilding(bodyInfo bi) {
		bool spawned = false;
		int freeSlot = -1;
		for (int i = 0; i < bi.bTiles.Length; i++) {
			if (!bi.bTiles[i].isFrozen) {
				if (bi.bTiles[i].baseB == null) {
					freeSlot = i;
					break;
				}
			}
		}
		
		if (freeSlot > -1) {
			float buildRoll = Random.Range (0, 1.0f);
			int toBuild = 6; //generalsector sens tower
			if (buildRoll > 0.3f) {
				if (buildRoll > 0.5f) {
					if (buildRoll > 0.8f) {
						toBuild = 3; //robofactory
					} else {
						toBuild = 7; //gengin
					}
				} else {
					toBuild = 0; //mining
				}
			}
			if (bi.spawnBuilding (toBuild, freeSlot, -1)) {
				enemyBuildingCooldown = 180 - Mathf.Clamp(levelDifficulty, 0, 120);
				spawned = true;
			}
		}
		
		return spawned;
	}
	
	/// <summary>
	/// Values under 1, including missing keys that read as 0, are replaced by the defaults 100, 10,
	/// 100, 10.
	/// </summary>
	private void setPrevScore () {
		prev_res_0 = PlayerPrefs.GetFloat ("res_0");
		prev_res_1 = PlayerPrefs.GetFloat ("res_1");
		prev_res_2 = PlayerPrefs.GetFloat ("res_2");
		prev_res_3 = PlayerPrefs.GetFloat ("res_3");
		
		if (prev_res_0 < 1) {
			prev_res_0 = 100;
		}
		if (prev_res_1 < 1) {
			prev_res_1 = 10;
		}
		if (prev_res_2 < 1) {
			prev_res_2 = 100;
		}
		if (prev_res_3 < 1) {
			prev_res_3 = 10;
		}
	}
	
	public int prev_starNum;
	float maxResourceLimit = 500000000000.0f; //500 539 921 304 ok, 549 754 409 672 not ok
	/// <summary>
	/// Zeroes the four resource totals and, unless forceZero, sums them over player-owned planets
	/// that have buildings, capping each at maxResourceLimit. Building, resource and ship scores go
	/// into finalScore.
	/// </summary>
	private void setCurrScore (bool forceZero) {
		starNum  = PlayerPrefs.GetInt("starNum");
		if (starNum > prev_starNum) {
			blinkNewBonusTimer = 10;
		}
		float finalScBu = 0;
		res_0 = 0;
		res_1 = 0;
		res_2 = 0;
		res_3 = 0;
		if (!forceZero) {
			//buildings eval
			if (allPlanetsGO != null) {
				for (int i = 0; i < allPlanetsGO.Length; i++) {
					if (allBodyInfo[i] != null) {
						if (allBodyInfo[i].bodyOwner == 1 && !allBodyInfo[i].hasNoBuildings()) {
							if (allBodyInfo[i].bTiles != null) {
								for (int j = 0; j < allBodyInfo[i].bTiles.Length; j++) {
									if (allBodyInfo[i].bTiles[j].baseB != null) {
										finalScBu += allBodyInfo[i].bTiles[j].baseB.getScoreValue();
									}
								}
							}
							finalScoreRes += allBodyInfo[i].getResourcesScoreValue ();
							if (allBodyInfo[i].bResources[0].resValue + res_0 < maxResourceLimit) {
								res_0 += allBodyInfo[i].bResources[0].resValue;
							} else {
								res_0 = maxResourceLimit;
							}
							if (allBodyInfo[i].bResources[1].resValue + res_1 < maxResourceLimit) {
								res_1 += allBodyInfo[i].bResources[1].resValue;
							} else {
								res_1 = maxResourceLimit;
							}
							if (allBodyInfo[i].bResources[2].resValue + res_2 < maxResourceLimit) {
								res_2 += allBodyInfo[i].bResources[2].resValue;
							} else {
								res_2 = maxResourceLimit;
							}
							if (allBodyInfo[i].bResources[3].resValue + res_3 < maxResourceLimit) {
								res_3 += allBodyInfo[i].bResources[3].resValue;
							} else {
								res_3 = maxResourceLimit;
							}
							res_0 = Mathf.Clamp (res_0, 0, maxResourceLimit);
							res_1 = Mathf.Clamp (res_1, 0, maxResourceLimit);
							res_2 = Mathf.Clamp (res_2, 0, maxResourceLimit);
							res_3 = Mathf.Clamp (res_3, 0, maxResourceLimit);
						}
					}
				}
			}
			finalScoreBuildings = finalScBu;
				
			//ships eval
			if (allFriendly != null) {
				for (int i = 0; i < allFriendly.Length; i++) {
					if (allFriendly[i] != null) {
						shipInfo iS = allFriendly[i].GetComponent<shipInfo>();
						if (iS) {
							finalScoreShips += iS.getShipScoreValue();
						}
					}
				}
			}
			
			// With gameDifficulty 1 the factor is 0.1 * 3 = 0.3, so a combined 1000 points gives a
			// final score of 300.
			finalScore = 0.1f * (gameDifficulty+2) * (finalScoreBuildings + finalScoreRes + finalScoreShips);
		}
	}

	/// <summary>
	/// A delay above 0.01 only sets the queue's spawn timer. Otherwise the spawn point is sent to
	/// the first player-owned planet, and nothing happens when there is none.
	/// </summary>
	public void sendEnemySPToPlayer (float delayTime, int ind) {
		if (delayTime > 0.01f) {
			spawnQ[ind].qSpawnTimer = delayTime;
		} else {
			if (allBodyInfo != null && allPlanetsGO != null) {
				for (int i = 0; i < allPlanetsGO.Length; i++) {
					if (allBodyInfo[i] != null && allPlanetsGO[i] != null) {
						//send enemy to player
						if (allBodyInfo[i].bodyOwner == 1) {
							if (enemySpawnPoint[ind]) {
								enemySpawnPoint[ind].GetComponent<bodyMovement>().setDestination (allPlanetsGO[i]);
							}
							break;
						}
					}
				}
			}
		}
	}
	
	
	
	/// <summary>
	/// Targets the first player planet with atmosphereReady equal to 1 and at least one building;
	/// with none, no orders are given.
	/// </summary>
	public void sendAllEnemyShipsToPlayer () {
		int toPlanetInd = -1;
		if (allBodyInfo != null) {
			for (int i = 0; i < allBodyInfo.Length; i++) {
				if (allBodyInfo[i] != null) {
					//send enemy to player
					if (allBodyInfo[i].bodyOwner == 1 && allBodyInfo[i].atmosphereReady == 1 && !allBodyInfo[i].hasNoBuildings()) {
						toPlanetInd = i;
						break;
					}
				}
			}
			if (toPlanetInd > -1) {
				if (allEnemies != null) {
					for (int i = 0; i < allEnemies.Length; i++) {
						if (allEnemies[i] != null) {
							shipInfo iS = allEnemies[i].GetComponent<shipInfo>();
							if (iS) {
								iS.sendShipTo (allPlanetsGO[toPlanetInd]);
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Deletes the building on every tile of planets owned by -1.
	/// </summary>
	private void killAllEnemyStructures () {
		if (allBodyInfo != null) {
			for (int i = 0; i < allBodyInfo.Length; i++) {
				if (allBodyInfo[i] != null) {
					if (allBodyInfo[i].bodyOwner == -1) {
						for (int j = 0; j < allBodyInfo[i].bTiles.Length; j++) {
							allBodyInfo[i].bTiles[j].delBuilding();
						}
					}
				}
			}
		}
	}
	
	private Rect enemySR;
	
	public bool isEspStillAlive () {
		for (int i = 0; i < enemySpawnPoint.Length; i++) {
			if (enemySpawnPoint[i] != null) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Always records the exit level and its status. After a win it also marks every building and
	/// ship in discoverBuildings and discoverShips as discovered and adds finalScore to the saved
	/// total. It stores the resources that setPrevScore reads next time, writes them into slot
	/// levels_finished and then increments that counter for checkGameResourceProgress.
	/// </summary>
	public void finishLevel () {
		PlayerPrefs.SetInt("exitedFromLevel", levelId);
		PlayerPrefs.SetInt("galaxy_map" + levelId.ToString(), levelStatus);
		if (levelStatus > 0) {
			
			string s2 = string.Empty;
			for (int i = 0; i < discoverBuildings.Length; i++) {
				s2 = "building" + ((int)discoverBuildings[i]).ToString();
				PlayerPrefs.SetInt (s2, levelStatus);
			}
			
			string s3 = string.Empty;
			for (int i = 0; i < discoverShips.Length; i++) {
				s3 = "ship" + ((int)discoverShips[i]).ToString();
				PlayerPrefs.SetInt (s3, levelStatus);
			}
			
			float oldScore = PlayerPrefs.GetFloat("score");
			
			PlayerPrefs.SetFloat("score", oldScore + finalScore);
			PlayerPrefs.SetFloat("res_0", res_0);
			PlayerPrefs.SetFloat("res_1", res_1);
			PlayerPrefs.SetFloat("res_2", res_2);
			PlayerPrefs.SetFloat("res_3", res_3);
			
			int sCounter = PlayerPrefs.GetInt("levels_finished");
			PlayerPrefs.SetFloat(sCounter.ToString() + "_res0", res_0);
			PlayerPrefs.SetFloat(sCounter.ToString() + "_res1", res_1);
			PlayerPrefs.SetFloat(sCounter.ToString() + "_res2", res_2);
			PlayerPrefs.SetFloat(sCounter.ToString() + "_res3", res_3);
			sCounter++;
			PlayerPrefs.SetInt("levels_finished", sCounter);
		}
		if (fullWin) {
			PlayerPrefs.SetInt("achiv_0", 1);
		}
		finalScore = 0;
		levelScoreLock = true;
		PlayerPrefs.Save();
	}
	
	private void callForAllToSpawnPoint (int q) {
		if (allEnemies != null) {
			for (int i = 0; i < allEnemies.Length; i++) {
				if (allEnemies[i] != null) {
					shipInfo iS = allEnemies[i].GetComponent<shipInfo>();
					if (iS) {
						iS.sendShipTo (enemySpawnPoint[q]);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The count is the float clamp(0.25 * difficulty + 1, 1, 5) used as a loop bound: difficulty 4
	/// gives 2 ships, difficulty 6 gives 2.5 and so 3 ships. Each spawns within 2 units of the
	/// first player planet at level 0 and is subject to the player ship cap.
	/// </summary>
	public void setupPlayerStartingShips () {
		int toPlanetInd = -1;
		for (int i = 0; i < allBodyInfo.Length; i++) {
			if (allBodyInfo[i].bodyOwner == 1) {
				toPlanetInd = i;
				break;
			}
		}
		if (toPlanetInd > -1) {
			for (int i = 0; i < Mathf.Clamp(0.25f * levelDifficulty+1, 1, 5); i++) {
				shipTemplate sT = new shipTemplate ((int)ship.light_rocket_ship, false);
				Vector3 sPos = allPlanetsGO [toPlanetInd].transform.position;
				sPos += new Vector3 (Random.Range (-2f, 2f), Random.Range (-2f, 2f), Random.Range (-2f, 2f));
				spawnShip(1, sT, allPlanetsGO[toPlanetInd], sPos, 0);
			}
		}
	}
	
	/// <summary>
	/// Flips y from screen to GUI space and centers the box horizontally. It is raised by 70/fov
	/// box heights, so one height at fov 70.
	/// </summary>
	public Rect getEnemySpawnPointRect (Vector3 worldPos) {
		Vector3 here = cam.WorldToScreenPoint(worldPos);
		here.y = scrnHeight - here.y;
		enemySR.x = here.x - 0.5f * enemySR.width;
		enemySR.y = here.y - 70/(cam.fieldOfView) * enemySR.height;
		return enemySR;
	}
	
	public float getQueueProgress (int ind) {
		return spawnQ[ind].getQueueProgress();
	}
	
	public Rect getProgressRect () {
		return progressRect;
	}
	
	public float getLevelProgress (int ind) {
		// The lower bound 0.001 keeps the result above zero.
		return Mathf.Clamp (spawnQ[ind].getQueueTotalProgress(), 0.001f, 1);
	}
	
	public string getFinalScore (bool calculate) {
		if (calculate) {
			setCurrScore(false);
		}
		return getParsedValue (finalScore);
	}
	
	/// <summary>
	/// 1500 gives "1.5k" and 2500000 gives "2.5M". Only values above a bound take its suffix, so
	/// exactly 1000000 gives "1000.0k".
	/// </summary>
	private string getParsedValue (float val) {
		if (val > 1000000000) {
			return (val/1000000000).ToString("#.0")+"G";
		} else if (val > 1000000) {
			return (val/1000000).ToString("#.0")+"M";
		} else if (val > 999.99f) {
			return (val/1000.0f).ToString("#.0")+"k";
		} else {
			return val.ToString("#0");
		}
	}
	
	/// <summary>
	/// Any index other than 0-2 shows res_3. The icon comes from the first available bodyInfo's
	/// matching resource slot.
	/// </summary>
	public GUIContent getFinalResourcesTransferCount (int resIndex) {
		GUIContent gC = new GUIContent();
		if (resIndex == 0) {
			gC.text = getParsedValue (res_0);
		} else if (resIndex == 1) {
			gC.text = getParsedValue (res_1);
		} else if (resIndex == 2) {
			gC.text = getParsedValue (res_2);
		} else {
			gC.text = getParsedValue (res_3);
		}
		if (randomBi == null) {
			if (allBodyInfo != null) {
				for (int i = 0; i < allBodyInfo.Length; i++) {
					if (allBodyInfo[i] != null) {
						randomBi = allBodyInfo[i];
						break;
					}
				}
			}
		}
		if (randomBi == null) {
			Debug.Log ("no bi present!");
		} else {
			gC.image = randomBi.bResources[resIndex].iconTex;
		}
		return gC;
	}
	
	/// <summary>
	/// Only owners -1 and 1 have a limit; any other owner leaves it at 0, so nothing spawns. The
	/// cap check counts the cached arrays. Enemy ships get the "star" material, an enemyShipAi and
	/// the given parent body. A player nuclear bomb orbits the "main_star" object in free space
	/// instead. The ship type is set before levelling up, and true is returned only when a ship was
	/// created.
	/// </summary>
	public bool spawnShip (int shipOwner, shipTemplate shipT, GameObject parentBody, Vector3 position, int level) {
				
		int maxLimit = 0;
		string aTag = string.Empty;
		if (shipOwner == -1) {
			aTag = "enemy";
			maxLimit = maxNumEnemies;
		}
		if (shipOwner == 1) {
			aTag = "Player";
			maxLimit = maxNumPlayerShips;
		}
		
		GameObject[] allObjects = null;
		if (aTag == "Player") {
			allObjects = allFriendly;
		} else if (aTag == "enemy") {
			allObjects = allEnemies;
		}
		
		int numShips = 0;
		if (allObjects != null) {
			for (int i = 0; i < allObjects.Length; i++) {
				if (allObjects[i] != null) {
					if (allObjects[i].GetComponent<shipInfo>() != null) {
						numShips++;
					}
				}
			}
		}
		
		if (numShips < maxLimit) {
			GameObject newShip = (GameObject) Instantiate(Resources.Load(shipT.meshName, typeof(GameObject)));
			bodyMovement shipMove = newShip.AddComponent<bodyMovement>();
			shipMove.enableLookAt = true;
			shipMove.avgVelocity = shipT.shipSpeed;
			newShip.transform.position = position; //where ship will spawn
			shipInfo nShipInfo = newShip.AddComponent<shipInfo>();
			nShipInfo.outline_name = shipT.meshName + "_outline";
			nShipInfo.shipOwner = shipOwner;
			if (shipOwner == -1) {
				newShip.tag = "enemy";
				newShip.renderer.material = (Material)Resources.Load ("star");
				newShip.GetComponent<bodyMovement>().parentBody = parentBody;
				newShip.AddComponent<enemyShipAi>();
			}
			if (shipOwner == 1) {
				newShip.tag = "Player";
				if (shipT.sType != ship.nuclear_bomb) {
					newShip.GetComponent<bodyMovement>().parentBody = parentBody;
				} else {
					newShip.GetComponent<bodyMovement>().parentBody = GameObject.FindGameObjectWithTag ("main_star");
					newShip.GetComponent<bodyMovement>().freeSpace = true;
				}
			}
			nShipInfo.setupShipType(shipT);
			nShipInfo.levelUp (level);
			return true;
		}
		return false;
	}
}
