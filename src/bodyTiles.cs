/*
 * Manages one build tile on a body, which holds at most one bodyBuilding component on baseGO. It
 * tints the base and building materials for selection and validity, and lays out screen rectangles
 * for info overlays. Removing an owner-1 outpost rescans every planet's tiles and sets the level
 * AI's build cost and time multipliers from the highest outpost level left.
 */
using UnityEngine;

public class bodyTiles : MonoBehaviour {
		private Color selectedColor;		
		private Color unselectedColor;	
		private Color invalidColor;	
		public bool isSelected;
		public bool isFrozen=true;
		public Rect infoScrnRect;
		public Rect infoHpScrnRect;
		public Rect infoDevelopingScrnRect;
		private float scrnHeight;	
		public GameObject baseGO;		
		public bodyBuilding baseB;		
		private Material buildingMaterial;
		private	buildingTemplate bT;
		private levelAi lAi;
		
		void Start () {
			selectedColor=new Color(1.0f,1.0f, 0.85f, 1);
			unselectedColor=new Color(0.6f,0.6f,0.6f, 1);
			invalidColor=new Color(1.0f,0.38f,0.38f, 1);
			baseGO.renderer.material.SetColor("_Color", unselectedColor);
			buildingMaterial=null;
			baseB=null;
			
			lAi=GameObject.Find("AI").GetComponent<levelAi>();
		}
		
		public bool addBuilding(int currentBuildingTemplateSelected,int bodyOwner){
			if(baseGO!=null){
				// The first call adds the component with the given template; later calls rebuild
				// the existing building with its own template and don't use the template argument.
				if(baseB==null){
					baseB=baseGO.AddComponent<bodyBuilding>();
					baseB.setup(currentBuildingTemplateSelected);
					baseB.build(bodyOwner,baseGO,this);
					return true;
				} else {
					baseB.build(bodyOwner,baseGO,this);
					return true;
				}
			}
			return false;
		}
		
		public bool delBuilding(){
			int bodyOwner=0;
			bool dispView=false;
			bodyInfo bInf=this.gameObject.transform.parent.gameObject.GetComponent<bodyInfo>();
			bool isPlayerOutpost=false;
			if(bInf){
				bodyOwner=bInf.bodyOwner;
				dispView=bInf.viewCam.enabled;
				if(baseB!=null){
					if(baseB.bTemplate.buildId==(int)building.outpost && baseB.bOwner==1){
						isPlayerOutpost=true;
					}
					// The tile is reset before the scan, so the removed outpost is no longer
					// counted.
					resetTile(dispView,bodyOwner);
					int lvl=0;
					if(isPlayerOutpost){
						GameObject[] pl=lAi.getPlanets();
						foreach(GameObject p in pl){
							bodyInfo pinfo=p.GetComponent<bodyInfo>();
							if(pinfo){
								for(int i=0;i<pinfo.bTiles.Length;i++){
									if(pinfo.bTiles[i]){
										if(pinfo.bTiles[i].baseB){
											if(pinfo.bTiles[i].baseB.bTemplate.buildId==(int)building.outpost && 
												lvl<pinfo.bTiles[i].baseB.level){
												lvl=pinfo.bTiles[i].baseB.level;
										}
									}
								}
							}
						}
					}
						// With no outposts left, lvl stays 0 and both multipliers are 1; a highest
						// level of 2 gives 1/3.
						bInf.lAi.bBuildCostMul=(1f/(lvl+1));
						bInf.lAi.bBuildTimeMul=(1f/(lvl+1));
				}
					// Returns true only when the parent has bodyInfo and the tile held a building.
					return true;
				}
			}
			return false;
		}
		
		public void deselectTile(){
		if(isSelected){
				baseGO.renderer.material.SetColor("_Color", unselectedColor);	
				if(buildingMaterial){
					buildingMaterial.SetColor("_Color",unselectedColor);	
				}
				isSelected=false;
			}
		}
		
		public void selectTile(){

			if(!isSelected){
				baseGO.renderer.material.SetColor("_Color", selectedColor);
				if(buildingMaterial){
					buildingMaterial.SetColor("_Color", selectedColor);	
				}
				isSelected=true;
			}

		}
		public void setMaterial(Material mat){
			buildingMaterial=mat;
			if(isSelected){
				// Tints a newly assigned building material to match the current selection.
				buildingMaterial.SetColor("_Color",selectedColor);	
			} else {
				buildingMaterial.SetColor("_Color",unselectedColor);	
			}
		}
		public void setInvalidColor(){
			// Leaves isSelected unchanged, so setValidColor can later restore the selected or
			// unselected tint.
			baseGO.renderer.material.SetColor("_Color",  invalidColor);
			if(buildingMaterial){
				buildingMaterial.SetColor("_Color", invalidColor);
			}
		}
		
		public void setValidColor(){
			if(isSelected){
				baseGO.renderer.material.SetColor("_Color",  selectedColor);
				if(buildingMaterial){
					buildingMaterial.SetColor("_Color", selectedColor);
				}
			} else {
				baseGO.renderer.material.SetColor("_Color",  unselectedColor);	
				if(buildingMaterial){
					buildingMaterial.SetColor("_Color", unselectedColor);
				}
			}
		}
		
		public int getCurrentBuildingTemplate(){
			if(baseB!=null && baseB.bTemplate!=null){
				return baseB.bTemplate.buildId;
			}
			return -1;
		}
		
		private void resetTile(bool display,int bodyOwner){
			deselectTile();
			if(!isFrozen){
				// Frozen tiles keep their renderer state; other tiles are shown only while the
				// body's view camera is enabled.
				baseGO.renderer.enabled=display;
			}
			buildingMaterial=null;
			if(baseB!=null){
				// The building is torn down before its component is destroyed, and an owner of -1
				// then marks the tile invalid.
				baseB.destroyBuilding();
				Destroy(baseB);
				baseB=null;
			}
			if(bodyOwner==-1){
				setInvalidColor();
			} else {
				setValidColor();
			}
		}
		public void setupInfoRect(Camera c, float width, float height){
			scrnHeight=c.GetScreenHeight();
			Vector3 scrnPos=c.WorldToScreenPoint(baseGO.transform.position);
			// Flips y because screen points count from the bottom while GUI rects count from the
			// top.
			scrnPos.y=scrnHeight-scrnPos.y;
			infoScrnRect=new Rect(scrnPos.x-0.5f*width,scrnPos.y-0.5f*height,width,height);
			infoHpScrnRect=new Rect(infoScrnRect);
			// The HP bar is 40% of the info width and centred on it, so for width 100 it starts 30
			// in; it is 2.5% of screen height tall and sits 1.5 bar heights above the info rect.
			infoHpScrnRect.x+=0.5f*infoScrnRect.width-0.2f*infoScrnRect.width;
			infoHpScrnRect.width=0.4f*infoScrnRect.width;
			infoHpScrnRect.height=0.025f*scrnHeight;
			infoHpScrnRect.y-=1.5f*infoHpScrnRect.height;
			infoDevelopingScrnRect=infoHpScrnRect;
			// The developing bar copies the HP bar, moved down by half the info height.
			infoDevelopingScrnRect.y+=0.5f*infoScrnRect.height;
		}
		
		public float getBuildProgress(){
			if(baseB!=null){
				return baseB.getBuildProgress();
			}
			// -1 means the tile is empty.
			return -1;
		}
		
		public float getBuildShield(){
			if(baseB!=null){
				return baseB.getBuildShield();
			}
			return -1;
		}
		
		public string getBuildProgressDescription(){
			// Needs a building on the tile. Statuses 0 and 1 show the status text before the name,
			// status 2 adds an upgrade header and the level, and any other status shows the
			// building as working.
			if(baseB.status==2){
				return "Upgrade:\n"+baseB.strStatus+baseB.bTemplate.buildingName+"\nLevel: "+baseB.level;
			} else if (baseB.status==1){
				return baseB.strStatus+baseB.bTemplate.buildingName;
			} else if (baseB.status==0){
				return baseB.strStatus+baseB.bTemplate.buildingName;
			}
			return baseB.bTemplate.buildingName+"\nworking...";
		}
}
