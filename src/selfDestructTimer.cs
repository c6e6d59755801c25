/*
 * Destroys its GameObject once destroyAfter seconds of frame time pass.
 */
using UnityEngine;

public class selfDestructTimer : MonoBehaviour
{
	public float destroyAfter = 4f;

	void Update()
	{
		destroyAfter -= Time.deltaTime;
		if (destroyAfter < 0 && gameObject) {
			Destroy(gameObject);	
		}
	}
}
