/*
 * Moves a body either along a circular orbit around a parent object or toward a destination,
 * chosen by parentStatus: 0 orbits, 1 travels. Start picks the mode and Update advances it each
 * frame. On arrival Update builds the orbit plane and hands ships to the parent's docking before
 * switching to orbit. setDestination puts a body back into travel mode, and pushes from
 * addFakeForce add to travel steps and fade each frame.
 */
using UnityEngine;

public class bodyMovement : MonoBehaviour {
	public int parentStatus;
	public GameObject parentBody;
	public float avgVelocity=0.005f;
	private float parentDistance;
	private Vector3 destinationPoint;
	private Vector3 destinationVec;
	public float prevAvgVelocity;
	private float prevAvgVelTime;
	private Vector3 prevAvgVelPosition;
	private float prevAvgVelCheck=0.5f;
	private Vector3 currVelDir;
	private Vector3 N;
	private Vector3 V;
	private Vector3 Z;
	
	private Vector3 fakeForceDir;
	private float fakeForce;
	public float fakeMass=1;
	
	private Vector3 orbitVec;
	private float alfa;
	public bool isStatic;
	public bool enableLookAt;
	private Camera cam;
	public int startingOrbit;
	public bool freeSpace;
	private levelAi lAi;
	public bool dockable=true;
	// Use this for initialization
	void Start () {	
		if(startingOrbit==0){
			startingOrbit=Random.Range(0,359);
		}
		fakeForceDir=new Vector3(0f,0f,0f);
		fakeForce=0;
		orbitVec=new Vector3(0f,0f,0f);
		destinationPoint=new Vector3(0f,0f,0f);
		destinationVec=new Vector3(0f,0f,0f);
		if(!parentBody){
			parentBody=GameObject.FindGameObjectWithTag("main_star");
		}
		
		if(!parentBody){
			Debug.Log(this.gameObject.name.ToString()+" has no parent!");
		}
		// Measured before any dock offset is chosen, so a static body keeps its editor distance
		// from the parent as its orbit radius.
		parentDistance=(transform.position-getDestinationPos()).magnitude;
		
		 if(isStatic){
			alfa=startingOrbit*Mathf.PI/180;
		} else {
			alfa=0;
		}
		N=Vector3.zero;
		V=Vector3.zero;
		Z=Vector3.zero;
		if(isStatic){
			// Static bodies orbit in the XY plane; a startingOrbit of 90 degrees places the body
			// along +y from the parent.
			orbitVec.x=parentDistance*Mathf.Cos(alfa);
			orbitVec.y=parentDistance*Mathf.Sin(alfa);
			this.gameObject.transform.position=getDestinationPos()+orbitVec;
		}
		currVelDir=new Vector3(0f,0f,0f);
		cam=GameObject.Find("Main Camera").GetComponent<Camera>();
		prevAvgVelPosition=this.gameObject.transform.position;
		if(!isStatic && parentDistance>0.05f){
			parentStatus=1;
		} else {
			parentStatus=0;
		}
		if(parentStatus==1){
			forceDestinationDockPosition();
		}
		lAi=GameObject.Find("AI").GetComponent<levelAi>();
	}
	
	public Vector3 getDestinationPos(){
		if(parentBody){
			return parentBody.transform.position;
		} else {
			return destinationPoint;
		}
	}
	
	public float getAlfa(){
		return alfa;
	}
	public void setAlfa(float setA){
		alfa=setA;
	}
	
	private void forceDestinationDockPosition(){
		destinationPoint=Vector3.zero;
		// All components are positive, so the offset always points into the positive x, y, z
		// octant around the parent.
		float x=Random.Range(0.001f,1f);
		float y=Random.Range(0.001f,1f);
		float z=Random.Range(0.001f,1f);
		Vector3 rand=new Vector3(x,y,z);
		rand.Normalize();
		if(parentBody){
			// The offset length is 1.5 times the parent's x scale plus 0.55, so a parent of scale
			// 2 gives 3.55; without a parent the unit offset is kept.
			rand*=1.5f*parentBody.transform.localScale.x+0.55f;
		}
		destinationPoint+=rand;
	}
	
	public void addFakeForce(float ff,Vector3 ffDir){
		fakeForce+=ff;
		// The new direction is added to the previous unit direction and renormalised, so a longer
		// ffDir outweighs the earlier push.
		fakeForceDir+=ffDir;
		fakeForceDir.Normalize();
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 prevPos=this.gameObject.transform.position;
		// Decays by 0.8 per frame and snaps to zero under 0.01, so the fade depends on frame count
		// rather than time.
		if(fakeForce>0.01f){
			fakeForce*=0.8f;
			if(fakeForce<0.01f){
				fakeForce=0;
			}
		}
		if(parentStatus==0){
			alfa+=avgVelocity*Time.deltaTime;
			if(alfa>=Mathf.PI*2){
				alfa=0;
			}
			if(isStatic){
				orbitVec.x=parentDistance*Mathf.Cos(alfa);
				orbitVec.y=parentDistance*Mathf.Sin(alfa);
				this.gameObject.transform.position=getDestinationPos()+orbitVec;
			} else if (parentBody){
				// Orbits in the plane spanned by Z and V, which are set on arrival; while they are
				// still zero the body sits on the parent's position.
				orbitVec=parentDistance*Mathf.Cos(alfa)*Z+parentDistance*Mathf.Sin(alfa)*V;
				orbitVec+=parentBody.transform.position;
				this.gameObject.transform.position=orbitVec;
			} else {
				// With no parent, ships pick a new target in order: a nuclear bomb goes to the
				// main star, others to the home dock, the closest planet or the closest debris,
				// and are destroyed when none exists; other bodies switch to travel mode.
				shipInfo shInfo=this.GetComponent<shipInfo>();
				if(shInfo){
					if(shInfo.shipType==ship.nuclear_bomb){
						shInfo.sendShipTo(GameObject.FindGameObjectWithTag("main_star"));
					} else if(shInfo.homeDockGO){
						shInfo.sendShipTo(shInfo.homeDockGO);
					} else {
						GameObject alt=lAi.getClosestPlanet(this.gameObject.transform.position);
						if(alt==null){
							alt=lAi.getClosestDebris(this.gameObject.transform.position);
						}
						if(alt!=null){
							shInfo.homeDockGO=alt;
						}
						if(shInfo.homeDockGO){
							shInfo.sendShipTo(shInfo.homeDockGO);
						} else {
							GameObject.Destroy(this.gameObject);
						}
					}
				} else {
					if(parentStatus==0){
						parentStatus=1;
					}
				}
			}
		} else if (parentStatus==1){
			prevAvgVelTime+=Time.deltaTime;
			
			// Every 0.5 seconds, the distance moved since the last sample is divided by 0.5 to
			// give prevAvgVelocity.
			if(prevAvgVelTime>prevAvgVelCheck){
				prevAvgVelTime=0;
				prevAvgVelocity=(this.gameObject.transform.position-prevAvgVelPosition).magnitude/prevAvgVelCheck;
				prevAvgVelPosition=this.gameObject.transform.position;
			}
			if(parentBody){
				destinationVec=parentBody.transform.position+destinationPoint-this.gameObject.transform.position;
				// Counts as arrived within 0.1 of the dock point, because the squared length is
				// compared with 0.01.
				if(destinationVec.sqrMagnitude<0.01f){
					parentDistance=(this.gameObject.transform.position-parentBody.transform.position).magnitude;
					// N is normal to the plane holding the direction to the parent and the path
					// from the last velocity sample to the dock point; V and Z span that plane.
					N=Vector3.Cross(parentBody.transform.position-this.gameObject.transform.position,
						destinationPoint+parentBody.transform.position-prevAvgVelPosition);
	            	N.Normalize();
	            	V=(destinationVec);
	            	V.Normalize();
	 				Z=Vector3.Cross(N,V);
					float dist=10000;
					// Tests 120 angles 3 degrees apart and keeps the one whose orbit point is
					// closest to the current position, so switching to orbit doesn't make the body
					// jump.
					for(int i=0;i<360;i+=3){
						float a=i*Mathf.PI/180;
						
							float newDist=(parentDistance*Mathf.Cos(a)*Z+parentDistance*Mathf.Sin(a)*V+parentBody.transform.position-this.gameObject.transform.position).sqrMagnitude;
						if(dist>newDist){
							dist=newDist;
							alfa=a;
						}
	            	}
					parentStatus=0;
					bodyInfo bInfo=parentBody.GetComponent<bodyInfo>();
					if(bInfo && dockable){
						shipInfo shInfo=this.gameObject.GetComponent<shipInfo>();
						if(shInfo){
							// When docking is refused, the ship goes to a planet of its own owner
							// with free dock space, then to any planet with space, then to the
							// first enemy-tagged object with bodyInfo; the current parent is
							// skipped.
							if(!(bInfo.dockShip(shInfo))){
								bool sent=false;
								GameObject[] planets=lAi.getPlanets();
								for(int i=0;i<planets.Length;i++){
									bodyInfo p=planets[i].GetComponent<bodyInfo>();
									if(p){
										if(shInfo.shipOwner==p.bodyOwner && planets[i].GetInstanceID()!=parentBody.GetInstanceID() && p.getDockAvSpace()>0){
											shInfo.sendShipTo(planets[i]);
											sent=true;
											break;
										}
									}
								}
								if(!sent){
									for(int i=0;i<planets.Length;i++){
										bodyInfo p=planets[i].GetComponent<bodyInfo>();
										if(p && planets[i].GetInstanceID()!=parentBody.GetInstanceID()  && p.getDockAvSpace()>0){
											shInfo.sendShipTo(planets[i]);
											sent=true;
											break;
										}
									}
								}
								if(!sent){
									GameObject[] enemies=GameObject.FindGameObjectsWithTag("enemy");
									for(int i=0;i<enemies.Length;i++){
										bodyInfo en=enemies[i].GetComponent<bodyInfo>();
										if(en){
											shInfo.sendShipTo(enemies[i]);
											break;
										}
									}
								}
							}
						}
					}
				} else {
					destinationVec.Normalize();
					this.gameObject.transform.Translate(2.0f*destinationVec*avgVelocity*Time.deltaTime+fakeForce/fakeMass*fakeForceDir*Time.deltaTime,Space.World);
				}
			} else {
				//used for debris, ship with destination in space
				shipInfo shInfo=this.gameObject.GetComponent<shipInfo>();
				if(shInfo){
					if(freeSpace){	
						destinationVec=destinationPoint-this.gameObject.transform.position;
						if(destinationVec.sqrMagnitude<0.01f){
							// Damage 100 above the current hp is applied once the ship reaches its
							// point.
							shInfo.stInfo.addDamage(shInfo.stInfo.getHp()+100,this.gameObject.transform.position);
						} else {
							destinationVec.Normalize();
							this.gameObject.transform.Translate(16*destinationVec*avgVelocity*Time.deltaTime+fakeForce/fakeMass*fakeForceDir*Time.deltaTime,Space.World);
						}
					} else {
						shInfo.sendShipTo(shInfo.homeDockGO);
					}
				} else {
					parentStatus=0;
				}
			}
		}
		currVelDir=this.gameObject.transform.position-prevPos;
		// Turns toward the last frame's movement only after the push has faded, using the camera's
		// local position as the up vector and easing with Slerp.
		if(enableLookAt && currVelDir.sqrMagnitude>0 && fakeForce<0.01f){
			Vector3 lookAtPos=currVelDir+this.gameObject.transform.position;
			Quaternion from=transform.rotation;
			this.gameObject.transform.LookAt(lookAtPos, cam.transform.localPosition);
			transform.rotation=Quaternion.Slerp(from, transform.rotation, Time.deltaTime*2);
		}
	}
	
	public void setDestination(GameObject go){
		if(go){
			// The ship is undocked from its previous parent before the new target and a random
			// dock offset are set; a null target changes nothing.
			if(parentBody){
				bodyInfo bInfo=parentBody.GetComponent<bodyInfo>();
				if(bInfo){
					bInfo.undockShip(this.gameObject.GetComponent<shipInfo>());
				}
			}
			parentStatus=1;
			parentBody=go;
			forceDestinationDockPosition();
		}
	}
	
	public void setDestination(Vector3 to){
		parentBody=null;
		parentStatus=1;
		destinationPoint=to;
	}
}
