using UnityEngine;

// full screen colour overlay, faded over time; used before its Start, so fields are set here
public class cameraFade : MonoBehaviour {
	public bool finishedFade=true;
	private Color currentColor=new Color(0f,0f,0f,0f);
	private Color fromColor=new Color(0f,0f,0f,0f);
	private Color targetColor=new Color(0f,0f,0f,0f);
	private float fadeDuration=0f;
	private float fadeTime=0f;
	private Texture2D overlayTex;
	private bool texDirty=true;
	private Camera cam;
	
	public void SetScreenOverlayColor(Color c){
		currentColor=c;
		texDirty=true;
		if(!finishedFade){
			//keep fading to the target from the new colour in the time left
			fromColor=c;
			fadeDuration-=fadeTime;
			fadeTime=0f;
		}
	}
	
	public void StartFade(Color target,float seconds){
		fromColor=currentColor;
		targetColor=target;
		fadeDuration=seconds;
		fadeTime=0f;
		finishedFade=false;
	}
	
	// Update is called once per frame
	void Update () {
		if(!finishedFade){
			fadeTime+=Time.deltaTime;
			float t=1f;
			if(fadeDuration>0f){
				t=Mathf.Clamp(fadeTime/fadeDuration,0f,1f);
			}
			currentColor=new Color(Mathf.Lerp(fromColor.r,targetColor.r,t),
				Mathf.Lerp(fromColor.g,targetColor.g,t),
				Mathf.Lerp(fromColor.b,targetColor.b,t),
				Mathf.Lerp(fromColor.a,targetColor.a,t));
			texDirty=true;
			if(t>=1f){
				finishedFade=true;
			}
		}
	}
	
	void OnGUI () {
		if(currentColor.a<=0f){
			return;
		}
		if(!overlayTex){
			overlayTex=new Texture2D(1,1);
			texDirty=true;
		}
		if(texDirty){
			overlayTex.SetPixel(0,0,currentColor);
			overlayTex.Apply();
			texDirty=false;
		}
		if(!cam){
			cam=this.gameObject.GetComponent<Camera>();
			if(!cam){
				cam=Camera.mainCamera;
			}
		}
		float w=4096f;
		float h=4096f;
		if(cam){
			w=cam.GetScreenWidth();
			h=cam.GetScreenHeight();
		}
		GUI.DrawTexture(new Rect(0f,0f,w,h),overlayTex);
	}
}
