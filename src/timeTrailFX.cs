using UnityEngine;

// trail of points laid down while emit is on; each point expires after pointLife seconds; drawn by a LineRenderer
public class timeTrailFX : MonoBehaviour {
	public bool emit=true;
	public Material material;
	
	private float pointLife=1f;
	private float minPointDist=0.1f;
	private const int maxPoints=60;
	private float startWidth=0.08f;
	private float endWidth=0f;
	private Vector3[] points=new Vector3[maxPoints]; //oldest first
	private float[] pointTimes=new float[maxPoints];
	private int numPoints=0;
	private LineRenderer lineRenderer;
	private bool ownLine=false;
	
	void Awake () {
		//own point buffers for every copy (Instantiate copies fields)
		points=new Vector3[maxPoints];
		pointTimes=new float[maxPoints];
		numPoints=0;
	}
	
	public void setMat(Material m){
		material=m;
		getLine().material=m;
	}
	
	private LineRenderer getLine(){
		if(!lineRenderer){
			lineRenderer=this.gameObject.GetComponent<LineRenderer>();
			if(!lineRenderer){
				lineRenderer=this.gameObject.AddComponent<LineRenderer>();
				ownLine=true;
			}
			lineRenderer.SetWidth(startWidth,endWidth);
			lineRenderer.SetVertexCount(0);
			lineRenderer.enabled=false;
			if(material){
				lineRenderer.material=material;
			}
		}
		return lineRenderer;
	}
	
	private void removeOldest(){
		for(int i=1;i<numPoints;i++){
			points[i-1]=points[i];
			pointTimes[i-1]=pointTimes[i];
		}
		numPoints--;
	}
	
	// Update is called once per frame
	void Update () {
		float now=Time.time;
		while(numPoints>0 && now-pointTimes[0]>pointLife){
			removeOldest();
		}
		Vector3 here=this.gameObject.transform.position;
		if(emit){
			if(numPoints==0 || (here-points[numPoints-1]).sqrMagnitude>minPointDist*minPointDist){
				if(numPoints==maxPoints){
					removeOldest();
				}
				points[numPoints]=here;
				pointTimes[numPoints]=now;
				numPoints++;
			}
		}
		
		//newest first: the line is widest at the object
		bool withHead=emit && numPoints>0 && (here-points[numPoints-1]).sqrMagnitude>0f;
		int vCount=numPoints;
		if(withHead){
			vCount++;
		}
		LineRenderer line=getLine();
		line.SetVertexCount(vCount);
		int v=0;
		if(withHead){
			line.SetPosition(v,here);
			v++;
		}
		for(int i=numPoints-1;i>=0;i--){
			line.SetPosition(v,points[i]);
			v++;
		}
		line.enabled=vCount>1;
	}
	
	void OnDisable () {
		numPoints=0;
		if(lineRenderer){
			lineRenderer.enabled=false;
		}
	}
	
	void OnDestroy () {
		if(ownLine && lineRenderer){
			Destroy(lineRenderer);
		}
	}
}
