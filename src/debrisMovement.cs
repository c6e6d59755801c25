using UnityEngine;

// drift of a debris piece: pushed by explosions (fake force, fading as in bodyMovement), gently pulled by the planets
public class debrisMovement : MonoBehaviour {
	public GameObject[] gravityBodies;
	
	private Vector3 fakeForceDir=new Vector3(0f,0f,0f);
	private float fakeForce=0f;
	private float fakeMass=1f;
	private float gravityPull=0.5f;
	
	// Use this for initialization
	void Start () {
		if(gravityBodies==null || gravityBodies.Length==0){
			gravityBodies=GameObject.FindGameObjectsWithTag("planet");
		}
	}
	
	public void addFakeForce(float force,Vector3 dir){
		//pushes add by their strength: one that has faded out no longer steers the next
		dir.Normalize();
		fakeForceDir=fakeForce*fakeForceDir+force*dir;
		fakeForceDir.Normalize();
		fakeForce+=force;
	}
	
	// Update is called once per frame
	void Update () {
		if(fakeForce>0.01f){
			fakeForce*=0.8f;
			if(fakeForce<0.01f){
				fakeForce=0;
			}
		}
		Vector3 move=fakeForce/fakeMass*fakeForceDir*Time.deltaTime;
		
		if(gravityBodies!=null){
			Vector3 here=this.gameObject.transform.position;
			for(int i=0;i<gravityBodies.Length;i++){
				if(gravityBodies[i]){
					Vector3 toBody=gravityBodies[i].transform.position-here;
					float size=gravityBodies[i].transform.localScale.x;
					float dist=toBody.magnitude;
					//stays out of the planet and its orbits
					if(dist>2f*size+0.5f){
						toBody.Normalize();
						move+=gravityPull*size/Mathf.Clamp(dist*dist,1f,10000f)*Time.deltaTime*toBody;
					}
				}
			}
		}
		
		if(move.sqrMagnitude>0f){
			this.gameObject.transform.position=this.gameObject.transform.position+move;
		}
	}
}
