using UnityEngine;

/// <summary>
/// Beam weapon drawn with a LineRenderer; each Shoot deals damage once in the next Update and keeps
/// the beam visible for the engage time.
/// </summary>
public class laser : MonoBehaviour {
	
	public bool isActive;
	public Vector3 mTarget;
	public Vector3 startingPos;
	
	private Animation engageAnim;
	private float engageTime = -1.0f;
	private float postEngageTime = -1.0f;
	private float currAnimTime;
	
	public float avgDamage, maxAvgDamage;
	public float rayWidth;
	
	public float weaponDamageMul, damageDone;
	
	private LineRenderer lineRenderer;
	public Camera cam;
	
	private GameObject[] enemies;
	
	public bool isFrozen;
	private Material laserMat, glowMat;
	
	private float currLevelEngageTime = 0.4f;
	
	public Color rayColor = Color.red;
	
	public void Setup(float pDamage, float mDamage){
		cam = GameObject.Find("Main Camera").GetComponent<Camera>();
		isFrozen = false;
		rayWidth = 0.16f;
		//Create line renderer and add default texture
		lineRenderer = gameObject.AddComponent<LineRenderer>();
		lineRenderer.SetVertexCount(2);
		// The beam narrows to half width at its far end.
		lineRenderer.SetWidth(rayWidth, 0.5f*rayWidth);
		//red_trail
		lineRenderer.renderer.material = Instantiate(Resources.Load("red_trail", typeof(Material))) as Material;
		//set starting pos to length 0
		lineRenderer.SetPosition(0, new Vector3(0.0f, 0.0f, 0.0f));
		lineRenderer.SetPosition(1, new Vector3(0.0f, 100.0f, 0.0f));
		//renderer off
		lineRenderer.renderer.enabled = false;
		
		isActive = false;
		mTarget = Vector3.zero;
		avgDamage = pDamage;
		maxAvgDamage = mDamage;
		weaponDamageMul = 1.0f;
		damageDone = 0.0f;
		
		SkinnedMeshRenderer smesh = gameObject.GetComponentInChildren(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
		//index 1 is laserMat
		//index 2 is glowMat
		//all icons share same default material instance, modify only already instantiated instance
		if(smesh && smesh.materials.Length > 2){
			laserMat = smesh.materials[1];
			//set it to black so it wont be visible
			laserMat.SetColor("_TintColor", Color.black);
			glowMat = smesh.materials[2];
			glowMat.SetColor("_TintColor", Color.black);
		}
		//get animation component if there is one
		engageAnim = gameObject.GetComponent(typeof(Animation)) as Animation;
		if(engageAnim){
			//normal idle until shot
			Transform[] mtr = GetComponentsInChildren<Transform>();
			for(int i=0;i<mtr.Length;i+=1){
				if(string.Compare(mtr[i].name, "bone_barrel") == 0){
					// The shoot animation drives only bone_barrel and its children, so idle keeps
					// playing on the rest of the model.
					animation["shoot"].AddMixingTransform(mtr[i]);
					break;
				}
			}
			engageAnim.Play("idle");
		}
	}
	
	public void setActive(bool active, Vector3 targetPos){
		if(!isFrozen){
			isActive = active;
			if(active){
				if(engageAnim){
					// Idle time is saved so idle can resume from the same frame at 378.
					currAnimTime = animation["idle"].time;
					engageAnim.Play("shoot");
					if(laserMat){
						laserMat.SetColor("_TintColor", Color.red);
						glowMat.SetColor("_TintColor", Color.white);
					}
				}
				float spread = 0.3f;
				// mTarget gets up to 0.3 of jitter per axis, while the drawn beam ends at the
				// unjittered targetPos.
				mTarget = targetPos + new Vector3(Random.Range(-spread, spread), Random.Range(-spread, spread), Random.Range(-spread, spread));
				lineRenderer.SetPosition(0, startingPos);
				//ending position
				lineRenderer.SetPosition(1, targetPos);
				//renderer must be set on if it has to be seen
				lineRenderer.renderer.enabled = cam.enabled;
				
			}
		}
	}
	
	public void levelUp(float power, float speed){
		//increase weapon damage, ray width and engage time
		avgDamage = maxAvgDamage * power;
		// Growth slows as width rises, e.g. 0.16 becomes 0.16 + 0.2*0.4 = 0.24; width stays within
		// 0.15..1.0.
		rayWidth += (0.2f)*Mathf.Sqrt(rayWidth);
		rayWidth = Mathf.Clamp(rayWidth, 0.15f, 1.0f);
		lineRenderer.SetWidth(rayWidth, 0.5f*rayWidth);
		// Engage time starts at 0.4 and grows 0.2 per level until it reaches about 3.0.
		if(currLevelEngageTime < 3.0f){
			currLevelEngageTime += 0.2f;
		}
	}

	public void Clear(){
		//do this for reset
		setActive(false, Vector3.zero);
		//reset weapon damage output
		damageDone = 0.0f;
		engageTime = -1.0f;
		//remove line renderer
		if(lineRenderer != null){
			// engageTime was set below zero above, so Update's engage block no longer uses the
			// removed renderer.
			Destroy(gameObject.GetComponent("LineRenderer"));
			lineRenderer = null;
		}
	}
	
	// Update is called once per frame
	public void Update(){
		//if engaging
		if(engageTime > 0.0f){
			lineRenderer.renderer.enabled = cam.enabled;
			engageTime -= Time.deltaTime;
			lineRenderer.SetPosition(0, gameObject.transform.position);
			//end engage
			if(engageTime < 0.0f){
				lineRenderer.renderer.enabled = false;
				setActive(false, Vector3.zero);
				if(laserMat){
					laserMat.SetColor("_TintColor", Color.black);
				}
			}
		}
		//postengageTime
		if(engageAnim && glowMat && postEngageTime > 0.0f){
			postEngageTime -= Time.deltaTime;
			//less glowing
			Color iColor = (postEngageTime/(currLevelEngageTime + 2.0f))*Color.white;
			glowMat.SetColor("_TintColor", iColor);
			
			if(postEngageTime < 0.0f){
				glowMat.SetColor("_TintColor", Color.black);
				engageAnim.Play("idle");
				//set back to last fram of animation, since engage anim time is dependent on activity
				animation["idle"].time = currAnimTime;
			}
		}
		if(isActive){
			//chance do deal more damage
			if(Random.Range(0.0f, 1.0f) < (0.2f)*Time.deltaTime){
				weaponDamageMul = 10.0f;
			}
			damageDone += weaponDamageMul*avgDamage;
			weaponDamageMul = 1.0f;
			//start engage timer
			engageTime = currLevelEngageTime;
			if(engageAnim){
				postEngageTime = currLevelEngageTime + 2.0f;
			}
			
			//this was just to get the laser always targeting/raycasting for another time frame
			setActive(false, Vector3.zero);
		}
		
	}
	
	public bool Shoot(GameObject go, Vector3 fromPos, float weaponRange){
		if(!isFrozen
		&& !isActive){
			//act
			Vector3 shootDirection = go.transform.position - gameObject.transform.position;
			shootDirection.Normalize();
			startingPos = fromPos;
			// The beam end is sqrt(weaponRange) units from this object toward the target, e.g.
			// range 16 gives 4 units; the drawn start is fromPos.
			shootDirection *= Mathf.Sqrt(weaponRange);
			shootDirection += gameObject.transform.position;
			setActive(true, shootDirection);
			return true;
		}
		return false;
	}
}
