using UnityEngine;

// one explosion in levelAi's pool: where, how long it still lasts, how strong
public class explosionMarker {
	public bool isOn;
	public float engageTime;
	public Vector3 pos;
	public float mag;
	
	public void setExp(Vector3 here,float lasts,float magnitude){
		pos=here;
		engageTime=lasts;
		mag=magnitude;
		isOn=true;
	}
}
