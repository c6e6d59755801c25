/*
 * Drives a single straight beam weapon. Shoot records the start point and the target's statInfo,
 * and the next Update adds one hit to damageDone and spawns the basePS effect at the target. It
 * then keeps the beam drawn from this object to the target for currLevelEngageTime seconds.
 * isFrozen starts true and blocks Shoot and Update until something clears it. Setup must run first
 * because it creates the two-point LineRenderer.
 */
using UnityEngine;

public class atmosphereDestroyer : MonoBehaviour 
{
	public bool isActive;
	public Object	basePS;

	public statInfo targetSI;

	public Vector3 mTarget;
	public Vector3 startingPos;

	public float	avgDamage;
	public float	maxAvgDamage;
	public float	rayWidth;
	public float	weaponDamageMul;
	public float	damageDone;

	float engageTime = -1;
	float currLevelEngageTime = 3.0f;

	LineRenderer lineRenderer;
	public Camera cam;
	GameObject[] enemies;

	public bool isFrozen = true;


	public void Setup(float pDamage, float mDamage)
	{
		cam = GameObject.Find("Main Camera").GetComponent<Camera>();
		
		basePS = Resources.Load("fxExplosionProjectile");
		
		rayWidth = 1.0f;
		lineRenderer = this.gameObject.AddComponent<LineRenderer>();
		lineRenderer.SetVertexCount(2);
		lineRenderer.SetWidth(rayWidth, 2.0f*rayWidth);
		lineRenderer.material = (Material)Resources.Load("red_trail", typeof(Material));
		lineRenderer.material.SetColor("_TintColor", Color.blue);
		lineRenderer.SetPosition(0, new Vector3(0, 0, 0));
		lineRenderer.SetPosition(1, new Vector3(0, 100, 0));
		lineRenderer.enabled = false;

		isActive = false;
		mTarget = Vector3.zero;
		avgDamage	= pDamage;
		maxAvgDamage = mDamage;
		weaponDamageMul = 1f;
		damageDone = 0;
	}

	void setActive(bool active, Vector3 targetPos)
	{
		isActive = active;

		if(active)
		{
			mTarget = targetPos;

			lineRenderer.SetPosition(0, startingPos);
			lineRenderer.SetPosition(1, targetPos);
			lineRenderer.enabled = true;
		}
	}

	public void levelUp(float power, float speed)
	{
		avgDamage = maxAvgDamage*power;
		rayWidth += 0.2f*Mathf.Sqrt(rayWidth);
		lineRenderer.SetWidth(rayWidth, 2f*rayWidth);
		// Each level adds 0.2 s to the beam duration until it reaches 5 s.
		if(currLevelEngageTime < 5.0f)
			currLevelEngageTime += 0.2f;
	}

	public void Clear()
	{
		setActive(false, Vector3.zero);
		damageDone = 0;
		if((lineRenderer != null) && gameObject.GetComponent<LineRenderer>())
		{
			Object.Destroy(gameObject.GetComponent<LineRenderer>());
			lineRenderer = null;
		}
	}

	public bool Shoot(GameObject go, Vector3 fromPos, float weaponRange)
	{
		// Only a pending hit blocks a new shot, so shooting while the beam is still shown restarts
		// its window on the next Update.
		if(!isFrozen && !isActive)
		{
			startingPos = fromPos;
			setActive(true, this.gameObject.transform.position);
			targetSI = go.GetComponent<statInfo>();
			return true;
		}

		return false;

	}

	public void Update()
	{
		if(!isFrozen)
		{
			if(engageTime > 0.0f)
			{
				engageTime -= Time.deltaTime;

				lineRenderer.SetPosition(0, this.gameObject.transform.position);
				// If the target's statInfo is gone, the far end stays where it was last drawn.
				if(targetSI)
					lineRenderer.SetPosition(1, targetSI.gameObject.transform.position);

				if(engageTime < 0.0f)
				{
					lineRenderer.enabled = false;
					setActive(false, Vector3.zero);
				}
			}

			if(isActive)
			{
				damageDone += (weaponDamageMul*avgDamage);
				// Set every time, so each hit restarts the full beam duration.
				engageTime = currLevelEngageTime;
				GameObject.Instantiate(basePS, targetSI.gameObject.transform.position, Quaternion.identity);
				setActive(false, Vector3.zero);
			}
		}
	}

}
