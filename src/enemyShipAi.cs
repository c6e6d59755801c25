using UnityEngine;

// enemy ship (added by levelAi.spawnShip): every few seconds, a ship that orbits a body the player does not own
// (but not an enemy base, where levelAi calls its ships to defend it), or has lost its target,
// is sent to the player's planet nearest to it; while it travels it is left alone
public class enemyShipAi : MonoBehaviour {
	private float checkTime=4f;
	private float checkTimer;
	private shipInfo sInfo;
	private bodyMovement bMovement;
	private levelAi lAi;
	
	// Use this for initialization
	void Start () {
		sInfo=this.gameObject.GetComponent<shipInfo>();
		bMovement=this.gameObject.GetComponent<bodyMovement>();
		GameObject ai=GameObject.Find("AI");
		if(ai){
			lAi=ai.GetComponent<levelAi>();
		}
		checkTimer=Random.Range(0.5f*checkTime,checkTime);
	}
	
	// Update is called once per frame
	void Update () {
		checkTimer-=Time.deltaTime;
		if(checkTimer>0f){
			return;
		}
		checkTimer=checkTime;
		if(!sInfo || !bMovement || !lAi || bMovement.freeSpace){
			return;
		}
		
		GameObject target=bMovement.parentBody;
		bool lostTarget=!target || target.tag=="destroyed_planet";
		if(!lostTarget){
			if(bMovement.parentStatus!=0){
				return; //travelling
			}
			bodyInfo bInfo=target.GetComponent<bodyInfo>();
			if(bInfo && bInfo.bodyOwner==1 || target.tag=="enemy"){
				return; //already at a player's body, or called home to defend an enemy base
			}
		}
		
		GameObject toPlanet=getClosestPlayerPlanet();
		if(toPlanet){
			sInfo.sendShipTo(toPlanet);
		}
	}
	
	private GameObject getClosestPlayerPlanet(){
		GameObject[] planets=lAi.getPlanets();
		GameObject closest=null;
		if(planets!=null){
			float dist=100000000f;
			Vector3 here=this.gameObject.transform.position;
			for(int i=0;i<planets.Length;i++){
				if(planets[i]){
					bodyInfo p=planets[i].GetComponent<bodyInfo>();
					if(p && p.bodyOwner==1){
						float curDist=(planets[i].transform.position-here).sqrMagnitude;
						if(curDist<dist){
							dist=curDist;
							closest=planets[i];
						}
					}
				}
			}
		}
		return closest;
	}
}
