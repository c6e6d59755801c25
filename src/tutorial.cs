using UnityEngine;

public class tutorial : MonoBehaviour {

	//step shown now (1..13), bodyControl reads it to know what the player may do
	public int currItemInd=1;
	//set once the last step is done, bodyControl then gives normal input
	public bool finished=false;
	//bodyControl sets it when the player has done what the current step asks
	public bool readyToProgress=false;
	//blinking pointer bodyControl draws over the control to press
	public Texture pointerTex;

	private int lastItemInd=13;
	private string[] itemText;
	private bool[] itemNeedsOk;		//explanation steps: only the "ok" button advances them

	private levelAi lAi;

	private Rect boxRect;
	private Rect okRect;

	void Awake () {
		pointerTex=Resources.Load("tutorial_pointer", typeof(Texture)) as Texture;

		itemText=new string[lastItemInd+1];
		itemNeedsOk=new bool[lastItemInd+1];
		for(int i=0;i<itemNeedsOk.Length;i++)
		{
		        itemText[i]="";
		        itemNeedsOk[i]=false;
		}

		itemText[1]="Tap the planet Earth to select it.";
		itemText[2]="Tap \"view\" to open the planet view of Earth.";
		itemText[3]="Tap a free tile of Earth to select it.";
		itemText[4]="Build a steel factory on the tile and wait until it is completed.";
		itemText[5]="The steel factory produces steel and silicon. Buildings and ships are paid with resources.";
		itemNeedsOk[5]=true;
		itemText[6]="Select a free tile, build a ship dock and wait until it is completed.";
		itemText[7]="Select the ship dock and build two light rocket ships.";
		itemText[8]="Touch and hold the light rocket ship icon to see its details.";
		itemText[9]="Close the details with ok, then tap \"exit\" to leave the planet view.";
		itemText[10]="Select Earth, then tap the ship icon beside it to select its ships.";
		itemText[11]="Tap the enemy base to send your ships to attack it.";
		itemText[12]="Enemy bases send waves of ships at your planets. Destroy every enemy base to win the level.";
		itemNeedsOk[12]=true;
		itemText[13]="Build more ships and defenses as your resources allow. Good luck!";
		itemNeedsOk[13]=true;
	}

	void Start () {
		lAi=GetComponent<levelAi>();

		Camera cam=Camera.mainCamera;
		float scrnWidth=cam.GetScreenWidth();
		float scrnHeight=cam.GetScreenHeight();

		//centred, under the level log line and the planet view's resources bar
		boxRect=new Rect(0f,0.215f*scrnHeight,0.43f*scrnWidth,0.13f*scrnHeight);
		boxRect.x=0.5f*scrnWidth-0.5f*boxRect.width;

		okRect=new Rect(0f,0f,0.1f*scrnWidth,0.05f*scrnHeight);
		okRect.x=boxRect.x+boxRect.width-1.1f*okRect.width;
		okRect.y=boxRect.y+boxRect.height-1.2f*okRect.height;
	}

	void Update () {
		if(finished)
		{
		        readyToProgress=false;
		        return;
		}

		if(readyToProgress)
		{
		        readyToProgress=false;
		        if(!itemNeedsOk[currItemInd])
		        {
		                nextItem();
		        }
		}
	}

	private void nextItem()
	{
		currItemInd++;
		if(currItemInd>lastItemInd)
		{
		        finished=true;
		}
	}

	void OnGUI()
	{
		if(finished)
		{
		        return;
		}
		if(lAi && lAi.levelStatus!=0)	//level done screens
		{
		        return;
		}

		GUI.Box(boxRect,itemText[currItemInd]);

		if(itemNeedsOk[currItemInd])
		{
		        if(GUI.Button(okRect,"ok"))
		        {
		                readyToProgress=false;
		                nextItem();
		        }
		}
	}
}
