/*
 * Flies a projectile along a random cubic Bezier arc from a firing point to a target, then records
 * an explosion where it lands. Setup must run first, since it finds the camera, loads the effect
 * and creates the path array. Shoot calls setActive to lay out the path, and Update advances t
 * each frame until explode. explode sets targetPos, engageTime and damageDone, spawns the effect
 * and plays a sound scaled by distance. A frozen bomb ignores Shoot, setActive and the flight in
 * Update.
 */
using UnityEngine;

//neutron bomb: flies to the target and explodes there; bodyWeapon applies the explosion to the units in reach
public class bomb : MonoBehaviour {
	public bool isActive, isFrozen;
	public Object basePS;

	public GameObject targetGO;
	public Vector3 startingPos;
	public Vector3 targetPos; //explosion centre
	public float avgDamage; //explosion damage per second
	private float maxAvgDamage;
	public float damageDone; //>0 while the explosion lasts
	public float engageTime; //remaining explosion time
	private float explosionTime = 2.0f;
	public float bombExplosionRange = 1.5f;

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

	public void Setup(float pSpeed, float mSpeed, float pDamage, float mDamage, bool isF, levelAi ai){
		cam = GameObject.Find("Main Camera").GetComponent<Camera>();
		currVelDir = new Vector3(0.0f, 0.0f, 0.0f);

		basePS = Resources.Load("fxExplosionProjectile");

		oversizeScale = new Vector3(4.0f, 4.0f, 4.0f);
		normalsizeScale = new Vector3(1.0f, 1.0f, 1.0f);

		isActive = false;
		isFrozen = isF;

		lAi = ai;
		if(lAi && lAi.bc && lAi.bc.guiSounds){
			expSound = GetComponent<AudioSource>();
		}

		//set renderer off until shot
		if(gameObject.renderer){
			gameObject.renderer.enabled = false;
		}

		bPoints = new Vector3[4];
		bPoints[0] = Vector3.zero;
		bPoints[1] = Vector3.zero;
		bPoints[2] = Vector3.zero;
		bPoints[3] = Vector3.zero;

		avgDamage = pDamage;
		damageDone = 0.0f;
		engageTime = 0.0f;
		projSpeed = pSpeed;
		maxAvgDamage = mDamage;
		maxProjSpeed = mSpeed;
	}

	public void setActive(bool active, GameObject target){
		if(!isFrozen){
			t = 0.0f;
			if(!active || target == null){
				isActive = false;
				projLife = maxProjLife;
				//hide bomb
				if(gameObject.renderer){
					gameObject.renderer.enabled = false;
				}
			}else{
				isActive = true;
				gameObject.transform.position = startingPos;
				if(gameObject.renderer){
					gameObject.renderer.enabled = true;
				}
				targetGO = target;
				//reset lifetime counter
				projLife = 0.0f;
				Vector3 straightVec = target.transform.position - startingPos;
				Vector3 tmpVec = target.transform.position - startingPos;
				tmpVec.Normalize();
				// A unit vector at right angles to the flight line in the XY plane, scaled by a
				// random factor in -1..1 whose sign picks the side the arc bulges to.
				Vector3 updownVec = Random.Range(-1.0f, 1.0f)*Vector3.Cross(tmpVec, new Vector3(0.0f, 0.0f, 1.0f));
				//bomb path
				bPoints[0] = startingPos;
				// Both control points share the same sideways vector, so the arc bulges to one
				// side; the first sits 10–30% along the straight line, the second 40–70%.
				bPoints[1] = startingPos + Random.Range(0.1f, 0.3f)*straightVec + Random.Range(0.3f, 1.0f)*updownVec;
				bPoints[2] = startingPos + Random.Range(0.4f, 0.7f)*straightVec + Random.Range(0.3f, 1.0f)*updownVec;
				bPoints[3] = target.transform.position;
			}
		}
	}

	public bool Shoot(int numProjectiles, int currProjInd, GameObject go, Vector3 fromPos){
		if(!isFrozen && !isActive && go != null){
			startingPos = fromPos;
			setActive(true, go);
			return true;
		}
		return false;
	}

	public void Update(){
		//the explosion lasts
		if(engageTime > 0.0f){
			engageTime -= Time.deltaTime;
		}

		if(!isFrozen && isActive){
			if(cam.enabled){
				gameObject.transform.localScale = oversizeScale;
			}else{
				gameObject.transform.localScale = normalsizeScale;
			}
			projLife += Time.deltaTime;
			// t rises by projSpeed per second, so a speed below 0.2 cannot reach t=1 within the
			// 5-second life; the bomb is then hidden without exploding.
			if(projLife >= maxProjLife){
				setActive(false, gameObject);
			}else{
				//follow the target while it lives, else fly to where it was last
				if(targetGO != null){
					// Moving the end point each frame bends the rest of the curve toward a moving
					// target.
					bPoints[3] = targetGO.transform.position;
				}
				Vector3 prevPos = gameObject.transform.position;
				t += projSpeed*Time.deltaTime;
				if(t >= 1.0f){
					gameObject.transform.position = bPoints[3];
					explode();
				}else{
					//progress 3rd degree bezier curve
					gameObject.transform.position =
						Mathf.Pow(1.0f - t, 3.0f)*bPoints[0]
						+ 3.0f*bPoints[1]*t*Mathf.Pow(1.0f - t, 2.0f)
						+ 3.0f*bPoints[2]*t*t*(1.0f - t)
						+ bPoints[3]*t*t*t;
					currVelDir = gameObject.transform.position - prevPos;
					// Skips LookAt when the bomb did not move, since there is no direction to
					// face.
					if(currVelDir.sqrMagnitude > 0.0f){
						gameObject.transform.LookAt(gameObject.transform.position + currVelDir);
					}
				}
			}
		}
	}

	private void explode(){
		targetPos = gameObject.transform.position;
		engageTime = explosionTime;
		// Total damage over the explosion: avgDamage 20 for 2 seconds gives 40.
		damageDone = avgDamage*explosionTime;
		if(basePS){
			Instantiate(basePS, targetPos, gameObject.transform.rotation);
		}
		setActive(false, gameObject);
		targetGO = null;

		if(expSound && !expSound.isPlaying){
			float tmpVol;
			Vector3 camPos = cam.transform.position;
			// Volume falls with the squared XY distance to the camera. At 10 units this gives
			// 100/200 = 0.5, then (1-0.5)^2 = 0.25. From about 11.7 units the volume is under 0.1
			// and the sound is skipped.
			tmpVol = Mathf.Pow(Mathf.Abs(camPos.x - targetPos.x), 2.0f)
						+ Mathf.Pow(Mathf.Abs(camPos.y - targetPos.y), 2.0f);
			tmpVol /= 200.0f;
			tmpVol = Mathf.Pow(Mathf.Clamp(1.0f-tmpVol, 0.0f, 1.0f), 2.0f);
			if(tmpVol > 0.1f){
				expSound.volume = tmpVol;
				expSound.Play();
			}
		}
	}

	public void levelUp(float power, float speed){
		//increase bomb damage/speed
		avgDamage = power*maxAvgDamage;
		projSpeed = speed*maxProjSpeed;
	}
}
