/*
 * Drives a chaining beam weapon. Shoot aims a four-point line from this object at a target, and on
 * the next Update one hit is added to damageDone, the basePS effect is spawned at the target and a
 * 1.8-second engage window starts. During that window Update splits the time into maxJumps steps.
 * At each new step it moves the beam to the nearest other enemy in lAi.allEnemies near the current
 * target and applies a reduced hit through statInfo. Setup must run first, since later calls use
 * the LineRenderer, camera, levelAi and AudioSource it sets up.
 */
using UnityEngine;

public class antimatter : MonoBehaviour 
{
	public bool isActive;

	public Object	basePS;
	GameObject		targetGO;
	/// <summary>
	/// Instance id of the enemy the chain just left, so the next jump cannot bounce straight back
	/// to it; -1 means none.
	/// </summary>
	int				prevTargetGOId = -1;

	public Vector3 mTarget;
	GameObject startingGO;
	Vector3 middleTarget;

	public float	avgDamage;
	public float	maxAvgDamage;
	public float	rayWidth;
	public float	weaponDamageMul;
	public float	damageDone;

	/// <summary>
	/// Seconds left in the chain window; zero or below means idle, which Shoot requires.
	/// </summary>
	float engageTime = -1;
	float currLevelEngageTime = 1.8f;

	LineRenderer lineRenderer;
	public Camera cam;
	GameObject[] enemies;

	int maxJumps = 4;
	/// <summary>
	/// Starts equal to maxJumps, the idle value Shoot checks for; Update raises it from 0 back up
	/// to maxJumps as the window runs out.
	/// </summary>
	int currJump = 4;
	/// <summary>
	/// Update compares this with squared distances, so 16 admits enemies within 4 units.
	/// </summary>
	float jumpRange = 16.0f;

	public bool isFrozen = false; //kinda our caged/opengl flag
	levelAi lAi;

	AudioSource zapSoundAS;

	public void Setup(float pDamage, float mDamage)
	{
		cam = GameObject.Find("Main Camera").GetComponent<Camera>();

		basePS = Resources.Load("fxExplosionProjectile");

		rayWidth = 1.2f;
		lineRenderer = this.gameObject.AddComponent<LineRenderer>();
		lineRenderer.SetVertexCount(4);
		lineRenderer.SetWidth(0.2f*rayWidth, rayWidth);
		lineRenderer.material = (Material)Resources.Load("fx_antimatter", typeof(Material));
		lineRenderer.SetPosition(0, new Vector3(0, 0, 0));
		lineRenderer.SetPosition(1, new Vector3(0, 30, 0));
		lineRenderer.SetPosition(2, new Vector3(0, 60, 0));
		lineRenderer.SetPosition(3, new Vector3(0, 100, 0));
		lineRenderer.enabled = false;

		isActive = false;
		mTarget = Vector3.zero;
		middleTarget = Vector3.zero;
		avgDamage	= pDamage;
		maxAvgDamage = mDamage;
		weaponDamageMul = 1;
		damageDone = 0;

		lAi = GameObject.Find("AI").GetComponent<levelAi>();

		zapSoundAS = this.gameObject.GetComponent<AudioSource>();
	}

	public void setActive(bool active, Vector3 targetPos)
	{
		if(!isFrozen)
		{
			isActive = active;

			if(active)
			{
				Vector3 randDir = new Vector3(Random.Range(-0.01f, 0.01f), 0.8f, Random.Range(-0.01f, 0.01f));
				randDir.Normalize();

				mTarget = targetPos;
				
				// startingGO must already be set, which Shoot and the jump code in Update do
				// before calling this.
				lineRenderer.SetPosition(0, startingGO.transform.position);
				lineRenderer.SetPosition(1, startingGO.transform.position + 2.0f*randDir);
				lineRenderer.SetPosition(2, middleTarget);
				lineRenderer.SetPosition(3, targetPos);
				lineRenderer.enabled = true;
				
				if(!zapSoundAS.isPlaying)
				{
					float dist;
					Vector3 cameraPos = cam.transform.position;
					// Squared x-y distance from the camera to the beam's bend gives volume (1 -
					// d/200)^2: 10 units away gives 100/200 = 0.5 and volume 0.25, and beyond
					// about 11.7 units the volume is 0.1 or less, so the sound is not played.
					dist = Mathf.Pow(Mathf.Abs(cameraPos.x-middleTarget.x),2.0f) + 
						Mathf.Pow(Mathf.Abs(cameraPos.y - middleTarget.y),2.0f);
					dist /= 200.0f;
					dist = Mathf.Pow(Mathf.Clamp(1.0f-dist,0.0f,1.0f), 2.0f);
					if(dist > 0.1f)
					{
						zapSoundAS.volume = dist;
						zapSoundAS.Play();
					}
				}
			}
		}
	}

	public void levelUp(float power, float speed)
	{
		avgDamage = maxAvgDamage*power;
		rayWidth += 0.2f*Mathf.Sqrt(rayWidth);
		lineRenderer.SetWidth(rayWidth, rayWidth);
		// Grows by 1.5 per level and stops once it is 64 or more.
		if(jumpRange < 64.0f)
			jumpRange += 1.5f;
	}

	public void Clear()
	{
		setActive(false, Vector3.zero);
		damageDone = 0;
		engageTime = -1.0f;
		prevTargetGOId = -1;
		// After this the beam has no LineRenderer, so Setup must run again before the next Shoot.
		if((lineRenderer != null) && gameObject.GetComponent<LineRenderer>())
		{
			Object.Destroy(gameObject.GetComponent<LineRenderer>());
			lineRenderer = null;
		}
	}

	public bool Shoot(GameObject go, Vector3 fromPos, float weaponRange)
	{
		// Together these mean the weapon is unfrozen, no hit is pending and the previous chain has
		// fully ended.
		if(!isFrozen && !isActive && currJump == maxJumps && engageTime <= 0.0f)
		{
			targetGO = go;
			startingGO = this.gameObject;

			calculateShootPoints();

			setActive(true, targetGO.transform.position);

			return true;
		}

		return false;
	}

	void calculateShootPoints()
	{
		Vector3 distToTarget = targetGO.transform.position - startingGO.transform.position;
		Vector3 distToTargetNorm = targetGO.transform.position - startingGO.transform.position;
		distToTargetNorm.Normalize();
		// Crossing with the z axis gives a direction perpendicular to the beam in the x-y plane,
		// and the signed random factor lets the bend fall on either side.
		Vector3 rotDir = Random.Range(-1.0f, 1.0f) * (Vector3.Cross(distToTargetNorm, new Vector3(0.0f, 0.0f, 1.0f)));
		middleTarget = startingGO.transform.position +
				Random.Range(0.3f,0.5f)*distToTarget -
				Random.Range(0.8f, 1.6f)*(rotDir);
		// Width follows squared distance: 3 units apart gives 9/6 = 1.5, and anything under about
		// 2.45 or over about 3.9 units hits the 1 or 2.5 limit.
		rayWidth = Mathf.Clamp((targetGO.transform.position - startingGO.transform.position).sqrMagnitude / 6.0f,
						1f, 2.5f);
		if(!cam.enabled)
		{
			lineRenderer.SetWidth(0.07f*rayWidth, 0.3f*rayWidth);
		}
		else
		{
			lineRenderer.SetWidth(0.6f*rayWidth, rayWidth);
		}
	}
	
	public void Update()
	{
		if(engageTime > 0.0f)
		{
			engageTime -= Time.deltaTime;
			int prevJump = currJump;
			// progress is the fraction of the window still left, so currJump counts elapsed steps:
			// with 0.9 of 1.8 s left, progress is 0.5 and currJump is (int)(4*0.5) = 2.
			float progress = Mathf.Clamp(engageTime/currLevelEngageTime, 0.0f, 1.0f);
			currJump = (int)(maxJumps*(1.0f-progress));
			if(currJump >= maxJumps)	//done!
			{
				engageTime = -1.0f;
			}
			else if(targetGO && startingGO)
			{

				// Only the first three vertices move; the fourth keeps the target position from
				// the last setActive call.
				lineRenderer.SetPosition(0, startingGO.transform.position);
				lineRenderer.SetPosition(1, middleTarget);
				lineRenderer.SetPosition(2, targetGO.transform.position);
				
				Color c = Color.gray;
				c.r = Mathf.Clamp(1.0f - (progress - (float)prevJump/(float)maxJumps), 0.0f, 1.0f);
				c.g = c.r;
				c.b = c.r;
				lineRenderer.material.SetColor("_TintColor",c);

				if(prevJump != currJump)
				{
					//search for another target close by that hasnt been hit yet!
					float dist = 10000;
					int closestEnemyId = -1;
					if(lAi.allEnemies != null)
					{
						for(int i = 0; i < lAi.allEnemies.Length; i++)
						{
							if(lAi.allEnemies[i] != null)
							{
								float currDist = (targetGO.transform.position - lAi.allEnemies[i].transform.position).sqrMagnitude;
								// Skipping both the current and the previous target means an enemy
								// hit two jumps earlier can be chosen again.
								if(dist > currDist && currDist < jumpRange && targetGO.GetInstanceID() != lAi.allEnemies[i].GetInstanceID() && prevTargetGOId != lAi.allEnemies[i].GetInstanceID())
								{
									dist = currDist;
									closestEnemyId = i;
								}
							}
						}
					}
					if(closestEnemyId > -1)
					{
						prevTargetGOId = targetGO.GetInstanceID();
						startingGO = targetGO;
						targetGO = lAi.allEnemies[closestEnemyId];
						calculateShootPoints();
						
						// Rare tenfold hit, with chance 0.2 times the frame time per jump; the
						// multiplier goes back to 1 right after the damage call.
						if(Random.Range(0.0f, 1.0f) < 0.2f*Time.deltaTime)
							weaponDamageMul = 10f;
						statInfo st = targetGO.GetComponent<statInfo>();
						if(st)
						{
							st.addDamage(0.3f*avgDamage*weaponDamageMul, startingGO.transform.position);
						}
						weaponDamageMul = 1.0f;
						
						// Setting isActive here lets the block at the end of this Update add the
						// jump to damageDone and spawn the effect at the new target.
						setActive(true, targetGO.transform.position);

					}
				}
			}
			else	//target expired
			{
				engageTime = -1.0f;
			}
			// Resetting currJump and prevTargetGOId here is what lets Shoot start a new chain.
			if(engageTime < 0.0f)
			{
				setActive(false, Vector3.zero);
				lineRenderer.enabled = false;
				prevTargetGOId = -1;
				currJump = maxJumps;
			}
		}

		if(isActive)
		{
			// Runs on the frame after Shoot and after each jump; engageTime is started only when
			// idle, so jumps do not extend the window.
			damageDone += (weaponDamageMul*avgDamage);
			if(engageTime <= 0.0f)
				engageTime = currLevelEngageTime;

			//fx
			GameObject.Instantiate(basePS, mTarget, Quaternion.identity);
			setActive(false, Vector3.zero);
		}
	}

}
