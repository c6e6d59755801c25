/*
 * Maps a resource index to display names and an icon texture loaded from Resources, and stores the
 * amount held alongside them.
 */
using UnityEngine;

public class bodyResource {
	
	public float resValue;
	public int resIndex;
	public string resName;
	public string resShortName;
	public Texture iconTex;
	
	public bodyResource( int ind , float val){
		setup(ind,val);
	}
	
	public void setup(int ind , float val){
		resValue=val;
		resIndex=ind;		
		// Indices 0 to 3 are steel, hydrogen, silicon and uranium, and the short names end in ": "
		// so a value can follow. Any other index logs a warning and gets debug names with the
		// steel icon.
		switch (resIndex) {
		case 0:
			resName="steel";
			resShortName="st: ";
			iconTex=(Texture)Resources.Load("icon_res_steel", typeof(Texture));
			break;
		case 1:
			resName="hydrogen";
			resShortName="h: ";
			iconTex=(Texture)Resources.Load("icon_res_hydrogen", typeof(Texture));
			break;
		case 2:
			resName="silicon";
			resShortName="si: ";
			iconTex=(Texture)Resources.Load("icon_res_silicon", typeof(Texture));
			break;
		case 3:
			resName="uranium";
			resShortName="ur: ";
			iconTex=(Texture)Resources.Load("icon_res_uranium", typeof(Texture));
			break;
		default:
			Debug.Log ("Warning wrong resource at: "+resIndex);
			resName="debug";
			resShortName="debug";
			iconTex=(Texture)Resources.Load("icon_res_steel", typeof(Texture));
			break;
		}
	}
}
