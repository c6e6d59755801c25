/*
 * Runs one level's player interaction: it reads touch or mouse input, pans and zooms the main
 * camera, picks planets, enemy bases, bomb ships or debris under a tap, and draws every
 * immediate-mode GUI panel, from planet and tile menus to confirmation dialogs and the
 * end-of-level screens. processInput stores a tap in lastInputScreenHit and sets isInputDetected.
 * OnGUI tests that point against each control it draws and sets overGUI when the point lands on
 * one. On the next Update, reactToInput acts on the tap only if overGUI is false, then clears both
 * flags. Start must run first, because it fills the rect table, templates and level references
 * that every other method reads.
 */
using UnityEngine;

public class bodyControl : MonoBehaviour {

	/// <summary>
	/// Docked ship picked from a planet's orbit list. While it is set and a body is selected, OnGUI
	/// calls sendShipToSelectedDestination, which sends ships of this type from prev_bInfo to that
	/// body and then clears it.
	/// </summary>
	private shipInfo currSelectedShip=null;
	/// <summary>
	/// Nuclear-bomb ship picked by checkBodyHit. The next tap that hits nothing sends it to that
	/// point through sendShipInSpace, which clears it again.
	/// </summary>
	private shipInfo currSelectedFreeSpaceShip=null;
	/// <summary>
	/// Refilled on each checkBodyHit call from all objects tagged "Player"; only nuclear-bomb ships
	/// among them are considered.
	/// </summary>
	private GameObject[] gFreeSpaceShips;
	public bodyInfo bInfo=null;
	/// <summary>
	/// Body that was selected before the current one. deselectBody and selectBody store it, and
	/// sendShipToSelectedDestination takes the ships it sends from this body's docked list.
	/// </summary>
	private bodyInfo prev_bInfo=null;
	/// <summary>
	/// Update moves the camera toward this object in x and y each frame. Single-finger panning
	/// clears it, so a manual drag stops the follow.
	/// </summary>
	public GameObject camTarget=null;

	
        /// <summary>
        /// Indices into guiR. The values run 0 to 16, so an array of maxRectsNum (17) holds one
        /// rect per entry. TILE_BIG and the UPGRADE_* entries are recomputed by setRects whenever a
        /// tile is picked; the others are fixed in Start.
        /// </summary>
        private enum gR:int
        {
                FULLSCREEN=0,
                SLOT_LEFT_UP=1,
                SLOT_LEFT_BOTTOM=2,
                SLOT_RIGHT_UP=3,
                SLOT_RIGHT_BOTTOM=4,
                VIEW_PLANET_SMALL=5,
		SLOT_LEFT_R1=6,
		SLOT_LEFT_MIDDLE=7,
		SLOT_RIGHT_MIDDLE=8,
		UPGRADE_SMALL=9,
		TILE_BIG=10,
		UPGRADE_LEVEL_STR=11,
		UPGRADE_ICONS_IMG=12,
		UPGRADE_BARS_ACT=13,
		UPGRADE_IN_PROGRESS=14,
		LEVEL_COMPLETED_TEX=15,
		EXITBUTTON=16,
        }

	private Rect[] actionRect;

	/// <summary>
	/// Base button size, 13% of screen width by 14.5% of screen height. Most buttons and panels are
	/// positioned and sized as multiples of it.
	/// </summary>
	private Rect slotRect;
	/// <summary>
	/// Same width as slotRect but 11.5% of screen height; the ok and cancel buttons of the
	/// confirmation dialog use it.
	/// </summary>
	private Rect flatSlotRect;
	private Rect fullScrnRect;

	/// <summary>
	/// Tap position in Unity screen coordinates, origin bottom-left, which is what
	/// WorldToScreenPoint comparisons need. It is reset to zero after each consumed tap.
	/// </summary>
	private Vector3 lastInputScreenHit;
	/// <summary>
	/// Same tap with y flipped to GUI coordinates (origin top-left), so Rect.Contains checks
	/// against the GUI rects in OnGUI line up with what was touched.
	/// </summary>
	private Vector3 lastInputScreenHitInverted;
	/// <summary>
	/// Set by processInput when a tap or click is accepted; reactToInput consumes it and clears it.
	/// </summary>
	private bool isInputDetected=false;
	private GameObject lastInputHit=null;
	/// <summary>
	/// Index into generalShipTemplate for the ship detail dialog (code 6); -1 means no detail is
	/// shown.
	/// </summary>
	private int currSelectedDetailedShipId=-1;
	private Camera cam;
	public cameraFade cFade;
	/// <summary>
	/// Counts while the main camera is disabled and no body is selected. After 3 seconds Update
	/// re-enables the main camera and clears the fade overlay.
	/// </summary>
	private float camFadeHackTimer=0f;
	private Camera viewCam=null;
	public Color transparentFade;

	private int lastSelectionId=-1;
	private int currentTileSelected=-1;
	private int currentNewBuildingTemplateSelected=-1;
	/// <summary>
	/// Besides the listed codes, 4 is the exit-level dialog, 5 the multi-ship transfer and 6 the
	/// ship detail view, all drawn by displayBuildConf.
	/// </summary>
	public int displayBuildConfirmation=-1; 	//-1-none,0-new bulding,1-spawn ship,2-transport resources,3-del building
	/// <summary>
	/// Index into the selected building's sTemplates for the spawn dialog (code 1).
	/// </summary>
	private int displayShipTemplate=-1;
	/// <summary>
	/// Offset added to a base field of view of 47.5 in Update. The sum is clamped to 25..70, so
	/// -22.5 gives the narrowest view and +22.5 the widest.
	/// </summary>
	private float currTouchZoom=-10f;
	/// <summary>
	/// Reference zoom for the animated states 2 and 3, which stop 7 units above or below it.
	/// </summary>
	private float lastTouchZoom=-10f;
	/// <summary>
	/// Counts down each frame. The back and menu keys and pinch zoom act only once it is negative
	/// or zero, which keeps a held key or a lifted finger from firing again at once.
	/// </summary>
	private float touchCooldownTime=2f;
	/// <summary>
	/// Grows while a finger or button is held and shrinks otherwise. Above 0.4 it triggers hold
	/// actions on ship slots. It also marks, when at or below zero, that a new hold position may be
	/// recorded.
	/// </summary>
	private float touchHoldTimer=2f;
	
	private float scrnWidth;
	private float scrnHeight;
	
	public Texture hpBckgTex=null;
	public Texture hpFillTex=null;
	private Texture progFillTex=null;
	private Texture neutralFillTex=null;
	public Texture enemyHpFillTex=null;
	public Texture shieldFillTex=null;
	private Texture hpBckgBigTex=null;
	public Texture generalPowerUpTex=null;
	public Texture iconBonusActive;
	private Texture tilesFillTex=null;
	private Texture plusTex=null;
	private Texture minusTex=null;
	
	public Texture iconBuildingsTex=null;
	public Texture iconShipsTex=null;
	public Texture iconResourcesTex=null;
	private Texture exitButton=null;

	/// <summary>
	/// Sizes of the template arrays built in Start; ship templates are indexed by ship type value,
	/// building templates by building id.
	/// </summary>
	private  int maxNumSTemplates=16;
	private  int maxNumBTemplates=11;

	private GUIContent globalContent=null;

	private Texture selectorTex=null;

	public Texture[] iconsPowerUp;

	public shipTemplate[] generalShipTemplate;
	private buildingTemplate[] generalBuildingTemplate;
	
	private Rect levelFinishedRect;
	private Texture levelDescTex;
	private float tempScoreRes_0;
	private float tempScoreRes_1;
	private float tempScoreRes_2;
	private float tempScoreRes_3;
	/// <summary>
	/// Besides the listed states, 4 marks manual pan or pinch from touch, and -1 means idle after
	/// an animation has reached its end.
	/// </summary>
	public int cameraStatus=0;//0-start level,1-zoom in,2-zoom out,3-zoom planet
	private Vector3 touchHoldPos;
	private bool touchHold=false;

	/// <summary>
	/// How many ships of the selected type sendShipToSelectedDestination will send; the multi-ship
	/// dialog adjusts it between 1 and possibleShipSelection.
	/// </summary>
	private int multiShipSelecion=0;
	/// <summary>
	/// Number of the player's ships of the selected type docked at the origin planet; upper bound
	/// for the plus button in dialog 5.
	/// </summary>
	private int possibleShipSelection=0;

	/// <summary>
	/// Sum of finger movement since the touch began. On release, a small total counts as a tap and
	/// a large one as a drag.
	/// </summary>
	private Vector3 f0GlobalDelta=Vector3.zero;
	/// <summary>
	/// Distance between the two fingers when a pinch began; zoom speed follows the difference from
	/// it.
	/// </summary>
	private float f2GlobalStartDelta=0f;
	/// <summary>
	/// Short lockout after a tap or button press, so the same touch is not handled twice by the
	/// world and the GUI.
	/// </summary>
	private float singleTouchCooldown=2f;
	/// <summary>
	/// Set during OnGUI when the pending tap lies on a drawn control, so reactToInput leaves the
	/// world alone for that tap; reset after each consumed tap.
	/// </summary>
	private bool overGUI=false;

	public GameObject[] gDebris;
	private float updateDebrisTimer=0f;

	private GameObject ringFX;
	private GameObject blastFX;

	/// <summary>
	/// Best squared distance found by the candidate scan in checkBodyHit; clearHitsCache puts it
	/// back to 100000.
	/// </summary>
	private float closestDistToHit=100000f;
	private float checkBodyHitCooldown=-1f;
	
	public GUISkin mySkin;

	private levelAi lAi;
	private levelLog lLog;
	
	/// <summary>
	/// Layout table indexed by gR; Start fills the fixed entries and setRects fills the
	/// tile-related ones.
	/// </summary>
	private Rect[] guiR;
	private int maxRectsNum=17;

	private tutorial tut;

	public AudioSource guiSounds;
	private AudioClip guiConfirmSound;
	private AudioClip guiCancelSound;
	private AudioClip guiErrorSound;
	private AudioClip guiSelectSound;
	private AudioClip guiZoomOutSound;
	public AudioClip energySource;
	public AudioClip guiClickSound;
	public AudioClip buildReady;
	
	public AudioSource expSounds;
	private AudioClip expSmall;
	private AudioClip expLarge;

	private float panSensitivity=1f;

	/// <summary>
	/// One line per resource type, drawn as the saved-resources graph after the win screen is
	/// confirmed.
	/// </summary>
	private LineRenderer[] lr;

	/// <summary>
	/// Squared pixel radius within which a tap selects a building tile; computed in Start from the
	/// screen size.
	/// </summary>
	private float buildingHitScreenRange;
	/// <summary>
	/// Squared pixel radius for picking bodies, ships and debris; checkBodyHit scales it further by
	/// the field of view.
	/// </summary>
	private float bodyHitScreenRange;

	/// <summary>
	/// Set for screens 480 pixels high or less; displayBuildConf then makes its panel 15% taller
	/// for the small font.
	/// </summary>
	private bool smallerFont=false;

	/// <summary>
	/// Up to four candidate objects and their squared screen distances per tap. checkBodyHit stops
	/// adding once all slots are full, and clearHitsCache empties them.
	/// </summary>
	GameObject[] bodyInputHits;
	float[] bodyInputDists;
	// Use this for initialization
	void Start () {
		// The tutorial component may be absent. Every later check tests tut before reading
		// finished or currItemInd.
		tut=GetComponent<tutorial>();
		cam=Camera.mainCamera;
		// Camera found by the name "viewCamera". checkBuildingHit projects tile positions through
		// it, and Update and exitPlanetView switch between it and the main camera.
		viewCam=GameObject.Find("viewCamera").GetComponent<Camera>();
		// The fade starts fully black and clears over 3 seconds. Update handles no input until
		// cFade.finishedFade is true.
		cFade=cam.gameObject.AddComponent<cameraFade>();
		cFade.SetScreenOverlayColor(Color.black);
		transparentFade=new Color(0f,0f,0f,0f);
		cFade.StartFade(transparentFade,3f);
		f0GlobalDelta=Vector3.zero;
		f2GlobalStartDelta=0f;

		scrnWidth=cam.GetScreenWidth();
		scrnHeight=cam.GetScreenHeight();
		fullScrnRect=new Rect(0f,0f,scrnWidth,scrnHeight);
		// Hit radii grow with screen size inside fixed bounds and are stored squared. At 1280x720,
		// 0.072*2000 = 144 px gives 20736, and 0.04*2000 = 80 px gives 6400.
		buildingHitScreenRange=Mathf.Pow(Mathf.Clamp(0.072f*(scrnHeight+scrnWidth),60f,400f),2f);
		bodyHitScreenRange=Mathf.Pow(Mathf.Clamp(0.04f*(scrnHeight+scrnWidth),50f,350f),2f);
		
		lastInputScreenHit=new Vector3(0f,0f,0f);
		lastInputScreenHitInverted=new Vector3(0f,0f,0f);
		
		bodyInputHits=new GameObject[4];
		bodyInputDists=new float[4];
		for(int i=0;i<bodyInputHits.Length;i++)
		{
		        bodyInputHits[i]=null;
		        bodyInputDists[i]=100000f;
		}
		closestDistToHit=100000f;

		// Stored sensitivity is clamped to 0.5..5 and written back. A missing key reads as 0, so
		// the first run stores 0.5.
		panSensitivity=PlayerPrefs.GetFloat("panSensitivity");
		if(panSensitivity<0.5f)
		{
		        panSensitivity=0.5f;
		        PlayerPrefs.SetFloat("panSensitivity",0.5f);
		}
		if(panSensitivity>5f)
		{
		        panSensitivity=5f;
		        PlayerPrefs.SetFloat("panSensitivity",5f);
		}
		
		
		// Clips and extra audio sources are created only when the "soundsOn" pref is 0. pSound and
		// p_expSound check their sources before playing, so other values leave the game silent
		// unless sources were assigned elsewhere.
		if(PlayerPrefs.GetInt("soundsOn")==0)
		{
		        guiSounds=gameObject.AddComponent<AudioSource>();
	        
		        guiConfirmSound=(AudioClip)Resources.Load("gui_button_click_set2_2",typeof(AudioClip));
		        guiCancelSound=(AudioClip)Resources.Load("gui_cancel_2",typeof(AudioClip));
		        guiErrorSound=(AudioClip)Resources.Load("gui_error",typeof(AudioClip));
		        guiSelectSound=(AudioClip)Resources.Load("gui_cancel",typeof(AudioClip));
		        guiZoomOutSound=(AudioClip)Resources.Load("gui_zoom_out_2",typeof(AudioClip));
		
		        guiClickSound=(AudioClip)Resources.Load("gui_click",typeof(AudioClip));
		        energySource=(AudioClip)Resources.Load("energy_source",typeof(AudioClip));
		        buildReady=(AudioClip)Resources.Load("building_ship_ready_1",typeof(AudioClip));
	        	
			expSounds=gameObject.AddComponent<AudioSource>();
			expSmall=(AudioClip)Resources.Load("ship_explosion_small_3",typeof(AudioClip));
			expLarge=(AudioClip)Resources.Load("ship_explosion_large_4",typeof(AudioClip));
		}
	        
	        
		// The order matches the upgrade stat index used in the upgrade-bar loops: the detail
		// dialog labels index 0 damage, 1 range, 2 speed and 3 projectiles.
		iconsPowerUp=new Texture[4];
		iconsPowerUp[0]=(Texture)Resources.Load("icon_powerup",typeof(Texture));
		iconsPowerUp[1]=(Texture)Resources.Load("icon_rangeup",typeof(Texture));
		iconsPowerUp[2]=(Texture)Resources.Load("icon_speedup",typeof(Texture));
		iconsPowerUp[3]=(Texture)Resources.Load("icon_projectilesup",typeof(Texture));
		exitButton=(Texture)Resources.Load("exitButton",typeof(Texture));
		
		globalContent=new GUIContent();

		// At 1280x720 a slot is 166.4 by 104.4 pixels, and every slot-based button scales with it.
		slotRect=new Rect(10f,10f,0.13f*fullScrnRect.width,0.145f*fullScrnRect.height);
		flatSlotRect=new Rect(10f,10f,0.13f*fullScrnRect.width,0.115f*fullScrnRect.height);
		
		// End-of-level panel: 70% of screen width and 90% of height, centered.
		levelFinishedRect=new Rect(fullScrnRect);
		levelFinishedRect.width*=0.7f;
		levelFinishedRect.height*=0.9f;
		levelFinishedRect.y=0.5f*scrnHeight-0.5f*levelFinishedRect.height;
		levelFinishedRect.x=0.5f*scrnWidth-0.5f*levelFinishedRect.width;
		
		levelDescTex=(Texture)Resources.Load("level_desc_label",typeof(Texture));

		Font tmpDesc;
		Font tmpBtn;
		// The font pair is chosen by screen height bands: above 1400, 950, 630 and 480 pixels,
		// else the smallest set, which also sets smallerFont.
		if(scrnHeight>1400f)
		{
			tmpDesc=(Font)Resources.Load("descXXXL",typeof(Font));
			tmpBtn=(Font)Resources.Load("buttonXXXL",typeof(Font));
		}
		else if(scrnHeight>950f)
		{
		        tmpDesc=(Font)Resources.Load("descXXL",typeof(Font));
		        tmpBtn=(Font)Resources.Load("buttonXXL",typeof(Font));
		}
		else if(scrnHeight>630f)
		{
		        tmpDesc=(Font)Resources.Load("descXL",typeof(Font));
		        tmpBtn=(Font)Resources.Load("buttonXL",typeof(Font));
		}
		else if(scrnHeight>480f)
		{
		        tmpDesc=(Font)Resources.Load("descL",typeof(Font));
		        tmpBtn=(Font)Resources.Load("buttonL",typeof(Font));
		}
		else
		{
		        tmpDesc=(Font)Resources.Load("descN",typeof(Font));
		        tmpBtn=(Font)Resources.Load("buttonN",typeof(Font));
		        smallerFont=true;
		}
		
		// Button-like styles get the button font and text styles the description font, so both
		// scale together with screen height.
		mySkin.font=tmpBtn;
	       
	        mySkin.GetStyle("box").font=tmpDesc;
	        mySkin.GetStyle("label").font=tmpDesc;
	        mySkin.GetStyle("textfield").font=tmpDesc;
	        mySkin.GetStyle("box_horiz").font=tmpDesc;
	        mySkin.GetStyle("plain_text").font=tmpDesc;
	        
		mySkin.GetStyle("plain_middle_up_text").font=tmpBtn;
		mySkin.GetStyle("box_horiz_res").font=tmpBtn;
		mySkin.GetStyle("button_clean").font=tmpBtn;
		mySkin.GetStyle("menu_horiz").font=tmpBtn;
		mySkin.GetStyle("no_pad").font=tmpBtn;
		mySkin.GetStyle("upgrade_box").font=tmpBtn;
		mySkin.GetStyle("plain_right_pad").font=tmpBtn;
		mySkin.GetStyle("side_button").font=tmpBtn;
		mySkin.GetStyle("planet_box").font=tmpBtn;
		
		mySkin.GetStyle("log_label").font=tmpDesc;
		mySkin.GetStyle("score_label").font=tmpDesc;
		mySkin.GetStyle("box_horiz_1k").font=tmpDesc;
		mySkin.GetStyle("box_horiz_1m").font=tmpDesc;
		mySkin.GetStyle("box_horiz_1g").font=tmpDesc;
		mySkin.GetStyle("box_horiz_txt").font=tmpDesc;
		mySkin.GetStyle("textarea_large").font=tmpDesc;
		
		mySkin.GetStyle("score_hall").font=tmpBtn;
		mySkin.GetStyle("plain_bold").font=tmpBtn;
		
	        
	        // Padding scales with screen width. At 1280 pixels wide the right padding is 89 px
	        // against 8 px on the other sides, leaving room to the right of the text.
	        mySkin.GetStyle("box_horiz").padding.right=(int)(0.07f*fullScrnRect.width);
	        mySkin.GetStyle("box_horiz").padding.top=(int)(0.007f*fullScrnRect.width);
	        mySkin.GetStyle("box_horiz").padding.bottom=(int)(0.007f*fullScrnRect.width);
	        mySkin.GetStyle("box_horiz").padding.left=(int)(0.007f*fullScrnRect.width);

	        mySkin.GetStyle("box_horiz_1k").padding.right=(int)(0.07f*fullScrnRect.width);
	        mySkin.GetStyle("box_horiz_1k").padding.top=(int)(0.007f*fullScrnRect.width);
	        mySkin.GetStyle("box_horiz_1k").padding.bottom=(int)(0.007f*fullScrnRect.width);
	        mySkin.GetStyle("box_horiz_1k").padding.left=(int)(0.007f*fullScrnRect.width);

	        mySkin.GetStyle("box_horiz_1m").padding.right=(int)(0.07f*fullScrnRect.width);
	        mySkin.GetStyle("box_horiz_1m").padding.top=(int)(0.007f*fullScrnRect.width);
	        mySkin.GetStyle("box_horiz_1m").padding.bottom=(int)(0.007f*fullScrnRect.width);
	        mySkin.GetStyle("box_horiz_1m").padding.left=(int)(0.007f*fullScrnRect.width);

	        mySkin.GetStyle("box_horiz_1g").padding.right=(int)(0.07f*fullScrnRect.width);
	        mySkin.GetStyle("box_horiz_1g").padding.top=(int)(0.007f*fullScrnRect.width);
	        mySkin.GetStyle("box_horiz_1g").padding.bottom=(int)(0.007f*fullScrnRect.width);
	        mySkin.GetStyle("box_horiz_1g").padding.left=(int)(0.007f*fullScrnRect.width);
	        
	        mySkin.GetStyle("box_horiz_txt").padding.right=(int)(0.07f*fullScrnRect.width);
	        mySkin.GetStyle("box_horiz_txt").padding.top=(int)(0.007f*fullScrnRect.width);
	        mySkin.GetStyle("box_horiz_txt").padding.bottom=(int)(0.007f*fullScrnRect.width);
	        mySkin.GetStyle("box_horiz_txt").padding.left=(int)(0.007f*fullScrnRect.width);
	        
	        mySkin.GetStyle("plain_text").padding.right=(int)(0.007f*fullScrnRect.width);
	        mySkin.GetStyle("plain_text").padding.top=(int)(0.007f*fullScrnRect.width);
	        mySkin.GetStyle("plain_text").padding.bottom=(int)(0.007f*fullScrnRect.width);
	        mySkin.GetStyle("plain_text").padding.left=(int)(0.007f*fullScrnRect.width);
		
		ringFX=(GameObject)Resources.Load("fxRangeUp",typeof(GameObject));
		blastFX=(GameObject)Resources.Load("fxBlastPlanet",typeof(GameObject));

		// Filled once here and refreshed every 2 seconds in Update, because checkBodyHit reads
		// gDebris directly.
		updateDebrisList();

		hpBckgTex=(Texture)Resources.Load("gui_hpbar",typeof(Texture));
		hpFillTex=(Texture)Resources.Load("gui_hpbar_fill",typeof(Texture));
		progFillTex=(Texture)Resources.Load("gui_progbar_fill",typeof(Texture));
		neutralFillTex=(Texture)Resources.Load("gui_neutralbar_fill",typeof(Texture));
		enemyHpFillTex=(Texture)Resources.Load("gui_hpbar_enemy_fill",typeof(Texture));
		shieldFillTex=(Texture)Resources.Load("gui_shieldbar_fill",typeof(Texture));
		
		tilesFillTex=(Texture)Resources.Load("atm_tiles",typeof(Texture));
		generalPowerUpTex=(Texture)Resources.Load("icon_researchup",typeof(Texture));
		hpBckgBigTex=(Texture)Resources.Load("gui_hpbar_big",typeof(Texture));
		iconBonusActive=(Texture)Resources.Load("icon_bonus",typeof(Texture));
		plusTex=(Texture)Resources.Load("plus",typeof(Texture));
		minusTex=(Texture)Resources.Load("minus",typeof(Texture));
		
		selectorTex=(Texture)Resources.Load("ship_selector",typeof(Texture));
		iconBuildingsTex=(Texture)Resources.Load("icon_buildings",typeof(Texture));
		iconShipsTex=(Texture)Resources.Load("icon_ships",typeof(Texture));
		iconResourcesTex=(Texture)Resources.Load("icon_resources",typeof(Texture));


		// The level AI and the log live on the same object named "AI".
		lAi=GameObject.Find("AI").GetComponent<levelAi>();
		lLog=GameObject.Find("AI").GetComponent<levelLog>();
		lLog.isVisible=true;

		// The camera starts following the first planet owned by the player (bodyOwner 1); with
		// none found, camTarget keeps whatever it was set to.
		GameObject[] p=lAi.getPlanets();
		for(int i=0;i<p.Length;i++)
		{
			bodyInfo tmpBinfo=p[i].GetComponent<bodyInfo>();
			if(tmpBinfo && tmpBinfo.bodyOwner==1)
			{
				camTarget=p[i];
				break;
			}
		}


		// One template per ship type value; displayOrbitingShipList treats the array index as the
		// ship type.
		generalShipTemplate=new shipTemplate[maxNumSTemplates];
		for(int i=0;i<generalShipTemplate.Length;i++)
		{
		        generalShipTemplate[i]=new shipTemplate(i,false);
		}

		float mulSteelProd=1f;
		float mulHydroProd=1f;
		float mulSiliconProd=1f;
		float mulUranProd=1f;
		// Shop flags "shop_0" and "shop_4" each double steel and silicon production; hydro and
		// uranium stay at 1. "shop_3" passes the all-resource boost flag to every building
		// template.
		if( PlayerPrefs.GetInt("shop_0")==1 )
		{
		        mulSteelProd=2f;
		        mulSiliconProd=2f;
		}
		if( PlayerPrefs.GetInt("shop_4")==1 )
		{
		        mulSteelProd=2f;
		        mulSiliconProd=2f;
		}
		bool boostAllRes=false;
		if( PlayerPrefs.GetInt("shop_3")==1 )
		{
		        boostAllRes=true;
		}
		
		generalBuildingTemplate=new buildingTemplate[maxNumBTemplates];
		for(int i=0;i<generalBuildingTemplate.Length;i++)
		{
		        generalBuildingTemplate[i]=new buildingTemplate(i,mulSteelProd,mulHydroProd,mulSiliconProd,mulUranProd,boostAllRes);
		}

		// All rects start empty; the fixed ones are set below, and TILE_BIG, UPGRADE_* and
		// VIEW_PLANET_SMALL's size come from setRects.
		guiR=new Rect[maxRectsNum];
		for(int i=0;i<guiR.Length;i++)
		{
		        guiR[i]=new Rect(0f,0f,0f,0f);
		}
		//fullscreen
		guiR[(int)gR.FULLSCREEN]=new Rect(0f,0f,scrnWidth,scrnHeight);
		//left up
		guiR[(int)gR.SLOT_LEFT_UP]=new Rect(10f,10f,0.13f*fullScrnRect.width,0.145f*fullScrnRect.height);
		//right up
		guiR[(int)gR.SLOT_RIGHT_UP]=new Rect(fullScrnRect.width-10f-0.13f*fullScrnRect.width,10f,0.13f*fullScrnRect.width,0.145f*fullScrnRect.height);
		//middle right
		guiR[(int)gR.SLOT_RIGHT_MIDDLE]=guiR[(int)gR.SLOT_RIGHT_UP];
		// Rect is a struct, so the assignment copies the top-right slot and only the copy moves
		// down by 1.1 slot heights.
		guiR[(int)gR.SLOT_RIGHT_MIDDLE].y+=1.1f*guiR[(int)gR.SLOT_RIGHT_MIDDLE].height;

		guiR[(int)gR.SLOT_LEFT_MIDDLE]=guiR[(int)gR.SLOT_LEFT_UP];
		guiR[(int)gR.SLOT_LEFT_MIDDLE].y+=1.1f*guiR[(int)gR.SLOT_LEFT_MIDDLE].height;
		
		//left up row1 for fulscreen
		guiR[(int)gR.SLOT_LEFT_R1]=guiR[(int)gR.SLOT_LEFT_UP];
		// First row to the right of the top-left slot, one slot width plus a 10% gap along.
		guiR[(int)gR.SLOT_LEFT_R1].x+=1.1f*guiR[(int)gR.SLOT_LEFT_UP].width;
		
		//left bottom
		guiR[(int)gR.SLOT_LEFT_BOTTOM]=new Rect(10f,scrnHeight-10f,0.13f*fullScrnRect.width,0.145f*fullScrnRect.height);
		// y starts 10 px above the screen bottom and then moves up by the slot height, so the
		// slot's lower edge sits 10 px from the bottom.
		guiR[(int)gR.SLOT_LEFT_BOTTOM].y-=guiR[(int)gR.SLOT_LEFT_BOTTOM].height;
		
		//planet view
		guiR[(int)gR.VIEW_PLANET_SMALL]=new Rect(0f,0f,10f,10f);
		
		//LEVEL DONE Rect
		guiR[(int)gR.LEVEL_COMPLETED_TEX]=levelFinishedRect;
		// The completed-level image is made square from the smaller side of the panel and centered
		// inside it. At 1280x720 the 896x648 panel gives a 648x648 square.
		if(guiR[(int)gR.LEVEL_COMPLETED_TEX].width>guiR[(int)gR.LEVEL_COMPLETED_TEX].height)
		{
		        guiR[(int)gR.LEVEL_COMPLETED_TEX].width=guiR[(int)gR.LEVEL_COMPLETED_TEX].height;
		}
		else
		{
		        guiR[(int)gR.LEVEL_COMPLETED_TEX].height=guiR[(int)gR.LEVEL_COMPLETED_TEX].width;
		}
		guiR[(int)gR.LEVEL_COMPLETED_TEX].x=levelFinishedRect.x+0.5f*levelFinishedRect.width-0.5f*guiR[(int)gR.LEVEL_COMPLETED_TEX].width;
		guiR[(int)gR.LEVEL_COMPLETED_TEX].y=levelFinishedRect.y+0.5f*levelFinishedRect.height-0.5f*guiR[(int)gR.LEVEL_COMPLETED_TEX].height;

		//more minor GUI rects
        	guiR[(int)gR.EXITBUTTON]=new Rect();
        	
		// Exit button: square, half a slot wide, placed near the top-right corner.
		guiR[(int)gR.EXITBUTTON].width=0.5f*slotRect.width;
		guiR[(int)gR.EXITBUTTON].height=guiR[(int)gR.EXITBUTTON].width;
		guiR[(int)gR.EXITBUTTON].x=scrnWidth-1.2f*guiR[(int)gR.EXITBUTTON].width;
		guiR[(int)gR.EXITBUTTON].y=0.2f*guiR[(int)gR.EXITBUTTON].width;
		
		// Must follow the assignment of lAi, because the flare brightness reads the level id.
		setupSunFlareColors();
	}

	
	/// <summary>
	/// Takes the selected tile's on-screen info rect as TILE_BIG and derives the upgrade, level,
	/// bar and icon rects from it. checkBuildingHit calls it right after selecting a tile, so OnGUI
	/// always draws the menu for the current tile.
	/// </summary>
	private void setRects(int currTileSelected)
	{
	        guiR[(int)gR.TILE_BIG]=bInfo.bTiles[currTileSelected].infoScrnRect;
	        guiR[(int)gR.VIEW_PLANET_SMALL].width=guiR[(int)gR.TILE_BIG].width;
	        guiR[(int)gR.VIEW_PLANET_SMALL].height=guiR[(int)gR.TILE_BIG].height;
	        
	        guiR[(int)gR.UPGRADE_IN_PROGRESS]=guiR[(int)gR.TILE_BIG];
	        // The in-progress box is derived before TILE_BIG is clamped below, so it follows the
	        // tile's own position, not the adjusted one.
	        guiR[(int)gR.UPGRADE_IN_PROGRESS].x+=0.15f*guiR[(int)gR.UPGRADE_IN_PROGRESS].width;
	        guiR[(int)gR.UPGRADE_IN_PROGRESS].y+=0.3f*guiR[(int)gR.UPGRADE_IN_PROGRESS].height;
	        guiR[(int)gR.UPGRADE_IN_PROGRESS].width*=0.7f;
	        guiR[(int)gR.UPGRADE_IN_PROGRESS].height*=0.4f;
	        
	        // Keeps TILE_BIG between margins of 1.1 slot widths on the left and right. The bottom
	        // margin of 2.4 slot heights leaves room for the two menu rows along the bottom.
	        if(guiR[(int)gR.TILE_BIG].x+guiR[(int)gR.TILE_BIG].width>guiR[(int)gR.FULLSCREEN].width-1.1f*guiR[(int)gR.SLOT_RIGHT_UP].width)
	        {
	                guiR[(int)gR.TILE_BIG].x=guiR[(int)gR.FULLSCREEN].width-(1.1f*guiR[(int)gR.SLOT_RIGHT_UP].width+guiR[(int)gR.TILE_BIG].width);
	        }
	        if(guiR[(int)gR.TILE_BIG].x<1.1f*guiR[(int)gR.SLOT_RIGHT_UP].width)
	        {
	                guiR[(int)gR.TILE_BIG].x=1.1f*guiR[(int)gR.SLOT_RIGHT_UP].width;
	        }
	        if(guiR[(int)gR.TILE_BIG].y+guiR[(int)gR.TILE_BIG].height>guiR[(int)gR.FULLSCREEN].height-2.4f*guiR[(int)gR.SLOT_RIGHT_UP].height)
	        {
	                guiR[(int)gR.TILE_BIG].y=guiR[(int)gR.FULLSCREEN].height-(2.4f*guiR[(int)gR.SLOT_RIGHT_UP].height+guiR[(int)gR.TILE_BIG].height);
	        }
	        if(guiR[(int)gR.TILE_BIG].y<1.1f*guiR[(int)gR.SLOT_RIGHT_UP].height)
	        {
	                guiR[(int)gR.TILE_BIG].y=1.1f*guiR[(int)gR.SLOT_RIGHT_UP].height;
	        }
	        
	        // Upgrade button: the middle 60% of the tile rect's width, in its bottom 20% band.
	        guiR[(int)gR.UPGRADE_SMALL]=guiR[(int)gR.TILE_BIG];
	        guiR[(int)gR.UPGRADE_SMALL].x+=0.3f*guiR[(int)gR.TILE_BIG].width;
	        guiR[(int)gR.UPGRADE_SMALL].y+=0.75f*guiR[(int)gR.TILE_BIG].height;
	        guiR[(int)gR.UPGRADE_SMALL].width*=0.6f;
	        guiR[(int)gR.UPGRADE_SMALL].height*=0.2f;

	        guiR[(int)gR.UPGRADE_LEVEL_STR]=guiR[(int)gR.TILE_BIG];
	        guiR[(int)gR.UPGRADE_LEVEL_STR].x+=0.3f*guiR[(int)gR.TILE_BIG].width;
	        guiR[(int)gR.UPGRADE_LEVEL_STR].y+=guiR[(int)gR.TILE_BIG].height*0.15f;

	        // Bars are 60% of the level label's width and 2.5% of screen height tall, starting 2.5
	        // bar heights lower.
	        guiR[(int)gR.UPGRADE_BARS_ACT]=guiR[(int)gR.UPGRADE_LEVEL_STR];
		guiR[(int)gR.UPGRADE_BARS_ACT].width*=0.6f;
		guiR[(int)gR.UPGRADE_BARS_ACT].height=0.025f*fullScrnRect.height;
		guiR[(int)gR.UPGRADE_BARS_ACT].y+=2.5f*guiR[(int)gR.UPGRADE_BARS_ACT].height;

	        // Icons are squares 1.8 bar heights tall, placed to the left of the bars and half a
	        // bar height higher.
	        guiR[(int)gR.UPGRADE_ICONS_IMG]=guiR[(int)gR.UPGRADE_BARS_ACT];
		guiR[(int)gR.UPGRADE_ICONS_IMG].x-=3.5f*guiR[(int)gR.UPGRADE_BARS_ACT].height;
		guiR[(int)gR.UPGRADE_ICONS_IMG].y-=0.5f*guiR[(int)gR.UPGRADE_BARS_ACT].height;
		guiR[(int)gR.UPGRADE_ICONS_IMG].height=1.8f*guiR[(int)gR.UPGRADE_BARS_ACT].height;
		guiR[(int)gR.UPGRADE_ICONS_IMG].width=guiR[(int)gR.UPGRADE_ICONS_IMG].height;
	}


	private void setupSunFlareColors()
	{
	        GameObject currL=GameObject.FindGameObjectWithTag("main_star");
	        if(currL)
	        {
		        LensFlare tmpF=currL.GetComponent<LensFlare>();
		        if(tmpF)
		        {
			        // Flare brightness grows linearly with the level id: level 0 gives 0.6, level
			        // 25 gives 1.4.
			        tmpF.brightness=0.6f+0.8f*lAi.levelId/25f;
		        }
	        }
	}

	
	private void updateDebrisList()
	{
	        gDebris=GameObject.FindGameObjectsWithTag("debris");
	}
		

	
	// Update is called once per frame
	void Update () {

		//update debris collection
		updateDebrisTimer+=Time.deltaTime;
		// The debris tag search runs every 2 seconds instead of every frame; the list can be up to
		// 2 seconds stale in between.
		if(updateDebrisTimer>2f)
		{
			updateDebrisTimer=0f;
			updateDebrisList();
		}


		if(checkBodyHitCooldown>0f)
		{
			checkBodyHitCooldown-=Time.deltaTime;
		}

		if(cam.enabled)
		{
		        // The field of view is always rebuilt from currTouchZoom and clamped to 25..70.
		        // The background color follows it, with 50 degrees mapping to 1.
		        cam.fieldOfView=Mathf.Clamp(47.5f+currTouchZoom,25f,70f);
		        lAi.setBackgroundColor(cam.fieldOfView/50f);
		}
		else if(bInfo==null)
		{
		        // Main camera off with no body selected: after 3 seconds the main camera returns
		        // and the overlay clears, so the scene does not stay on the planet view or a black
		        // fade.
		        camFadeHackTimer+=Time.deltaTime;
		        if(camFadeHackTimer>3f)
		        {
		                camFadeHackTimer=0f;
		                viewCam.enabled=false;
		                cam.enabled=true;
		                cFade.SetScreenOverlayColor(transparentFade);
		        }
		}
		else
		{
		        camFadeHackTimer=0f;
		}

		// The hold timer counts up while held and drains back toward zero otherwise, so the 0.4 s
		// hold actions need a continuous hold.
		if(touchHold)
		{
		       touchHoldTimer+=Time.deltaTime;
		}
		else if(touchHoldTimer>=0f)
		{
		        touchHoldTimer-=Time.deltaTime;
		}

		if(touchCooldownTime>=0f)
		{
		        touchCooldownTime-=Time.deltaTime;
		}
		if(singleTouchCooldown>=0f)
		{
		        singleTouchCooldown-=Time.deltaTime;
		}

		// Timed camera animations. State 0 zooms in at 10 per second from -10 to -22.5 (FOV 25) in
		// 1.25 s, state 1 zooms out at the same rate to 22.5, and states 2 and 3 move at 20 per
		// second until 7 past lastTouchZoom. Each then goes idle (-1).
		if(cameraStatus==0)
		{
		        currTouchZoom-=10*Time.deltaTime;
		        if(Mathf.Abs(currTouchZoom)>=22.5f)
		        {
		                cameraStatus=-1;
		        }
		        currTouchZoom=Mathf.Clamp(currTouchZoom,-22.5f,22.5f);
		}
		else if(cameraStatus==1)
		{
		        currTouchZoom+=10*Time.deltaTime;
		        if(Mathf.Abs(currTouchZoom)>=22.5f)
		        {
		                cameraStatus=-1;
		                // Later relative animations start from the widest zoom.
		                lastTouchZoom=22.5f;
		        }
		        currTouchZoom=Mathf.Clamp(currTouchZoom,-22.5f,22.5f);
		}
		else if(cameraStatus==2)
		{
		        currTouchZoom+=20f*Time.deltaTime;
		        if(currTouchZoom>=7+lastTouchZoom)
		        {
		                cameraStatus=-1;
		        }
		        currTouchZoom=Mathf.Clamp(currTouchZoom,-22.5f,22.5f);
		}
		else if(cameraStatus==3)
		{
		        currTouchZoom-=20f*Time.deltaTime;
		        if(currTouchZoom<=lastTouchZoom-7f)
		        {
		                cameraStatus=-1;
		        }
		        currTouchZoom=Mathf.Clamp(currTouchZoom,-22.5f,22.5f);
		}


		
		// Follow step: a share of the x/y gap of 1.2 per second times the frame time, so at 60 fps
		// each frame closes 2%. The x axis is negated on both points before Translate, which moves
		// in the camera's own space by default.
		if(camTarget!=null)
		{
			Vector3 camToT=cam.transform.position;
			Vector3 camToDst=camTarget.transform.position;

			camToT.z=0f;
			camToDst.z=0f;

			camToT.x=-camToT.x;
			camToDst.x=-camToDst.x;

			cam.transform.Translate(-1.2f*Time.deltaTime*(camToT - camToDst));
		}

		
		// While a tutorial runs, each step forwards taps to reactToInput only under its own
		// conditions and sets readyToProgress once its goal is met. Steps 2, 3, 4, 6 and 7 need
		// Earth open in full-screen view, and step 5 blocks all input.
		if(cFade.finishedFade)
		{
			if(tut && !(tut.finished) )
			{
			        // Step 1: done once the last tapped object is the body named "Earth".
			        if(tut.currItemInd==1)
			        {
			                if(lastInputHit)
			                {
			                        bodyInfo tmpCheck=lastInputHit.GetComponent<bodyInfo>();
			                        if(tmpCheck && string.Compare(tmpCheck.gameObject.name,"Earth")==0)
			                        {
			                                tut.readyToProgress=true;
			                        }
			                }
			                reactToInput();
			        }
			        else if(tut.currItemInd==2)
			        {
			                if(bInfo && string.Compare(bInfo.gameObject.name,"Earth")==0 && bInfo.isFullScrn)
			                {
			                        tut.readyToProgress=true;
			                        reactToInput();
			                }
			        }
			        else if(tut.currItemInd==3)
			        {
			                if(bInfo && string.Compare(bInfo.gameObject.name,"Earth")==0 && bInfo.isFullScrn)
			                {
			                        for(int i=0;i<bInfo.bTiles.Length;i++)
			                        {
			                                if(bInfo.bTiles[i].isSelected)
			                                {
			                                        tut.readyToProgress=true;
			                                        break;
			                                }
			                        }
			                        reactToInput();
			                }
			        }
			        else if(tut.currItemInd==4)
			        {
			                if(bInfo && string.Compare(bInfo.gameObject.name,"Earth")==0 && bInfo.isFullScrn)
			                {
			                        for(int i=0;i<bInfo.bTiles.Length;i++)
			                        {
			                                // Step 4: done once a tile holds a steel factory with
			                                // status 2, the same status that elsewhere unlocks a
			                                // building's spawn and upgrade menu.
			                                if(bInfo.bTiles[i].baseB && bInfo.bTiles[i].baseB.bTemplate.buildId==(int)building.steel_factory && bInfo.bTiles[i].baseB.status==2)
			                                {
			                                        tut.readyToProgress=true;
			                                        break;
			                                }
			                        }
			                        reactToInput();
			                }
			        }
			        else if(tut.currItemInd==5)
			        {
			                // Step 5: every frame drops the pending tap and tile selection, and
			                // sets overGUI so nothing in the world reacts.
			                lastInputScreenHit=Vector3.zero;
			                lastInputHit=null;
			                
			                bInfo.deselectAllTiles();
			                currentTileSelected=-1;
			                displayBuildConfirmation=-1;
			                overGUI=true;
			        }
			        else if(tut.currItemInd==6)
			        {
			                if(bInfo && string.Compare(bInfo.gameObject.name,"Earth")==0 && bInfo.isFullScrn)
			                {
			                        for(int i=0;i<bInfo.bTiles.Length;i++)
			                        {
			                                if(bInfo.bTiles[i].baseB && bInfo.bTiles[i].baseB.bTemplate.buildId==(int)building.ship_dock && bInfo.bTiles[i].baseB.status==2)
			                                {
			                                        tut.readyToProgress=true;
			                                        
			                                        bInfo.deselectAllTiles();
			                                        currentTileSelected=-1;
			                                        displayBuildConfirmation=-1;
			                                        
			                                        break;
			                                }
			                        }
			                        reactToInput();
			                }
			        }
			        else if(tut.currItemInd==7)
			        {
			                if(bInfo && string.Compare(bInfo.gameObject.name,"Earth")==0 && bInfo.isFullScrn)
			                {
			                        // Step 7: done when at least two light rocket ships are
			                        // docked; the count is checked inside the loop, so the scan
			                        // stops at the second one.
			                        int numRocketShips=0;
			                        for(int i=0;i<bInfo.bodyDockedShips.Length;i++)
			                        {
			                                if(bInfo.bodyDockedShips[i] && bInfo.bodyDockedShips[i].shipType==ship.light_rocket_ship)
			                                {
			                                        numRocketShips++;
			                                }
			                                
			                                if(numRocketShips>1)
			                                {
			                                        tut.readyToProgress=true;
			                                        break;
			                                }
			                        }
			                        reactToInput();
			                }
			        }
			        else if(tut.currItemInd==8)
			        {
			                // Step 8: done once the ship detail dialog (code 6) is open.
			                if(displayBuildConfirmation==6)
			                {
			                        tut.readyToProgress=true;
			                }
			                reactToInput();
			        }
			        else if(tut.currItemInd==9)
			        {
			                // Step 9: done when no body is selected or the selected one has left
			                // full-screen view.
			                if(bInfo==null || (bInfo && !(bInfo.isFullScrn)))
			                {
			                        tut.readyToProgress=true;
			                }
			                reactToInput();
			        }
			        else if(tut.currItemInd==10)
			        {
			                reactToInput();
			        }
			        else if(tut.currItemInd==11)
			        {
			                reactToInput();
			        }
			        else if(tut.currItemInd==12)
			        {
			                reactToInput();
			        }
			         else if(tut.currItemInd==13)
			        {
			                reactToInput();
			        }
			}
			else
			{
			        reactToInput();
			}
		}	
		// processInput runs after reactToInput, so a tap recorded now is handled in the next
		// Update, after OnGUI has had a frame to set overGUI.
		if(cFade.finishedFade)
		{
			processInput();	
		}
	}

	/// <summary>
	/// Clears tile, dialog and ship selections, removes the body highlight, asks the AI to clear
	/// its ship data and switches back to the main camera with a clear overlay.
	/// </summary>
	public void cleanFinishLevel()
	{
		currentTileSelected=-1;
		displayBuildConfirmation=-1;

		currSelectedShip=null;
		currSelectedFreeSpaceShip=null;
		currSelectedDetailedShipId=-1;

		resetPlanetShipSelection();

		if(bInfo)
		{
				bInfo.setHaloColor(false);
				bInfo=null;
		}

		lastSelectionId=-1;
		lAi.cleanShipsData();
		
		// This local shadows the viewCam field and looks the camera up by name again.
		Camera viewCam=GameObject.Find("viewCamera").GetComponent<Camera>();
		if(viewCam)
		{
		        viewCam.enabled=false;
		}
		cam.enabled=true;
		cFade.SetScreenOverlayColor(transparentFade);
	}

	/// <summary>
	/// Turns raw device input into state for reactToInput and OnGUI: pending taps, hold position,
	/// camera pan and zoom, and the exit dialog toggle. Touch handling runs only on iPhone and
	/// Android builds; all other platforms use the mouse and scroll wheel.
	/// </summary>
	private void processInput()
	{
		// Home, Escape and Menu are read with GetKey, which is true every frame while held, so the
		// 0.4 s cooldown below keeps one press from toggling the dialog repeatedly.
		if(touchCooldownTime<0f)
		{
			if(Input.GetKey(KeyCode.Home) || Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Menu) )
			{
			        cFade.SetScreenOverlayColor(transparentFade);
			        if(bInfo)
			        {
					// Outside the tutorial, the key also deselects a body shown in system view; a
					// full-screen body stays open.
					if( tut==null || (tut && tut.finished))
					{
			        		pSound(guiCancelSound);
				        	if(!(bInfo.isFullScrn))
				        	{
				                	deselectBody();
				        	}
					}
			        }
				// The key toggles the exit dialog: with dialog 4 or 5 open it closes it and drops
				// the ship selection, otherwise it opens dialog 4.
				if(displayBuildConfirmation==4 || displayBuildConfirmation==5)
				{
					multiShipSelecion=0;
					possibleShipSelection=0;
		                	currSelectedShip=null;
					displayBuildConfirmation=-1;
				}
				else
				{
					displayBuildConfirmation=4;
				}
				touchCooldownTime=0.4f;
			}
		}
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			// Touches are ignored once the level is won or lost (levelStatus not 0).
			if(lAi.levelStatus==0)
			{
				if(Input.touchCount ==1)
				{
					Touch touch=Input.GetTouch(0);
					// A hold position is stored only when the hold timer has drained, so it marks
					// where a new hold began. y is flipped to GUI coordinates to match the slot
					// rects.
					if(touch.phase == TouchPhase.Stationary)
					{
						if(touchHoldTimer<=0f)
						{
							touchHoldPos=new Vector3(touch.position.x,scrnHeight-touch.position.y,0f);
						}
						touchHold=true;
					}
					else
					{
						touchHold=false;
					}
					
					//camera panning 
					if(singleTouchCooldown<=0f)
					{
					        cameraStatus=4;
		        				
						// Negating the delta moves the camera against the finger, so the scene
						// follows the finger.
						Vector3 v3Delta=new Vector3(-touch.deltaPosition.x,-touch.deltaPosition.y,0f);
                                        			
						if(touch.phase == TouchPhase.Moved && cam.enabled)
						{
								if(camTarget)
								{
								        camTarget=null;
								}
								
								f0GlobalDelta+=v3Delta;
								// Pan speed: sensitivity*30/screen height*sqrt(80-fov). At
								// sensitivity 1, 720 px and fov 47.5 this is 0.0417*5.70 = 0.238,
								// so a 10 px move at 60 fps shifts the camera about 0.04 units.
								float tmpZoomMul=panSensitivity*30f/scrnHeight*Mathf.Sqrt(80f-cam.fov);
								
								Vector3 tmpPos=cam.transform.position;
								// The camera moves only while both new x and y stay within ±20.
								// Otherwise its current position is clamped back inside the area.
								if(Mathf.Abs(tmpPos.x+v3Delta.x*tmpZoomMul*Time.deltaTime)<20f &&
								   Mathf.Abs(tmpPos.y+v3Delta.y*tmpZoomMul*Time.deltaTime)<20f)
								{
									cam.transform.Translate(v3Delta*tmpZoomMul* Time.deltaTime );
								}
								else
								{
                									tmpPos.x=Mathf.Clamp(tmpPos.x,-19.9f,19.0f);
                									tmpPos.y=Mathf.Clamp(tmpPos.y,-19.9f,19.9f);
                									cam.transform.position=tmpPos;
								}
						}
						else if(touch.phase==TouchPhase.Ended)
						{
							//sorting through multiple level gui and selection
							if(f0GlobalDelta.sqrMagnitude<2*bodyHitScreenRange)
							{
								lastInputScreenHit=(Vector3)touch.position;
                						lastInputScreenHitInverted=lastInputScreenHit;
                						lastInputScreenHitInverted.y=scrnHeight-lastInputScreenHitInverted.y;
		        
								isInputDetected=true;
							}
							// After release, short cooldowns block another tap or pinch for 0.15
							// s, and the drag sum starts over.
							singleTouchCooldown=0.15f;
							touchCooldownTime=0.15f;
							touchHoldTimer=0f;
							
							f0GlobalDelta=Vector3.zero;
						}
					}
				}
				//zooming
				else if(Input.touchCount==2 && touchCooldownTime<=0f && cam.enabled)
				{
					cameraStatus=4;
					Touch touch=Input.GetTouch(0);
					Touch touch2=Input.GetTouch(1);
        					
				        Vector3 v3Delta=new Vector3(-touch.position.x,-touch.position.y,0f);
				        Vector3 v3Delta2=new Vector3(-touch2.position.x,-touch2.position.y,0f);
				        float touchDist=(v3Delta-v3Delta2).magnitude;
				        if(touch.phase==TouchPhase.Began || touch2.phase==TouchPhase.Began)
				        {
				                f2GlobalStartDelta=touchDist;
				        }
				        else if(touch.phase==TouchPhase.Moved || touch2.phase==TouchPhase.Moved)
				        {
				                currTouchZoom-=Time.deltaTime*0.35f*(touchDist-f2GlobalStartDelta);
				                currTouchZoom=Mathf.Clamp(currTouchZoom,-22.5f,22.5f);
				        }
				        // Ending the pinch stores the zoom as the new reference and starts the
				        // cooldowns, so the remaining finger is not taken as a tap or pan.
				        if(touch.phase==TouchPhase.Ended || touch2.phase==TouchPhase.Ended)
				        {
				                f2GlobalStartDelta=0f;
				                lastTouchZoom=currTouchZoom;
				                
				                touchCooldownTime=0.15f;
				                touchHoldTimer=0f;
				                singleTouchCooldown=0.15f;
				        }
				}
			}
		}
		else
		{
			//get last input
			if(Input.GetMouseButtonDown(0) && singleTouchCooldown<=0f)
			{
				lastInputScreenHit=Input.mousePosition;
                		lastInputScreenHitInverted=lastInputScreenHit;
                		lastInputScreenHitInverted.y=scrnHeight-lastInputScreenHitInverted.y;
		        
				singleTouchCooldown=0.15f;
				touchCooldownTime=0.15f;
				isInputDetected=true;
			}

			//touch and hold for
			if(Input.GetMouseButton(0))
			{
				if(touchHoldTimer<=0f)
				{
					touchHoldPos=new Vector3(Input.mousePosition.x,scrnHeight-Input.mousePosition.y,0f);
				}
				touchHold=true;
			}
			else
			{
				touchHold=false;
			}
			
#region zoom
			// Each frame with scroll input moves the zoom by 1 and makes it the new reference. The
			// offset is not clamped here, but Update clamps the resulting field of view.
			if(Input.GetAxis("Mouse ScrollWheel")>0){	
			       currTouchZoom+=1;
			       lastTouchZoom=currTouchZoom;
			}
		
			if(Input.GetAxis("Mouse ScrollWheel")<0){	
			       currTouchZoom-=1;
		               lastTouchZoom=currTouchZoom;
			}
#endregion			
		}
	}

	/// <summary>
	/// Acts on a pending tap that no GUI control claimed. In full-screen planet view it selects or
	/// deselects tiles. Otherwise it selects a body, enters planet view, aims the camera or sends a
	/// held bomb ship to empty space. It always clears the tap afterwards.
	/// </summary>
	private void reactToInput()
	{
		if(isInputDetected && cFade.finishedFade)
		{
			// GUI-claimed taps and taps after the level ends skip world handling, but are still
			// cleared below.
			if(!overGUI && lAi.levelStatus==0)
			{
				if(bInfo)			//check if planet view
				{
					if(bInfo.isFullScrn)		//check if fullscreen mode
					{
					        // Tiles react only while no dialog is open. With no tile selected a
					        // tap tries a hit. With a finished building (status 2) selected, a tap
					        // outside the GUI deselects it. Otherwise the tap tries a new hit, and
					        // a miss returns -1.
					        if(displayBuildConfirmation==-1)		//check if planet tile has been clicked
					        {
							if(currentTileSelected==-1)
							{
							        currentTileSelected=checkBuildingHit();
							}
							else if(bInfo.bTiles[currentTileSelected].baseB && bInfo.bTiles[currentTileSelected].baseB.status==2)
							{
							        bInfo.deselectAllTiles();
							        currentTileSelected=-1;
							}
							else
							{
							        currentTileSelected=checkBuildingHit();
							}
				        	}	
					}
					else
					{
						// In system view with a body selected, every tap first deselects it and
						// then selects whatever was hit, so tapping empty space clears the
						// selection.
						deselectBody();

						if(checkBodyHit())
						{
							selectBody();
							camTarget=bInfo.gameObject;
							lastSelectionId=lastInputHit.gameObject.GetInstanceID();

						}
					}
				}
				else if(currSelectedFreeSpaceShip==null && checkBodyHit())
				{
						if(currSelectedFreeSpaceShip==null)
						{
							selectBody();
							if(bInfo)
							{
								bInfo.setHaloColor(true);
								if(bInfo.gameObject.GetInstanceID()==lastSelectionId)
								{
									// Entering the planet view needs the tapped body to match
									// lastSelectionId. Body type 1 is never entered. The body must
									// also have its atmosphere ready or disallow resource
									// production.
									if(bInfo.bodyType!=1 && (bInfo.atmosphereReady!=0 || !bInfo.isResourceProductionAllowed))
									{
										enterPlanetView();
									}
								}
							}

							// With a docked ship held, the camera stays put, because OnGUI will
							// treat this body as the ship's destination.
							if(currSelectedShip==null)
							{
								camTarget=bInfo.gameObject;	//if hit then assign double tapp zoom
								lastSelectionId=lastInputHit.gameObject.GetInstanceID();
							}
						}
						else
						{
							// The hit was a bomb ship, so the camera follows it until its
							// destination tap.
							camTarget=currSelectedFreeSpaceShip.gameObject;
						}
				}
				else
				{
					//if found nothing reset 
					if(bInfo)
					{
						deselectBody();
					}
					if(currSelectedFreeSpaceShip)
					{
					        // ScreenToWorldPoint reads the z of the screen point as depth, so the
					        // camera's z position is used as that depth.
					        lastInputScreenHit.z=cam.transform.position.z;
					        sendShipInSpace(lastInputScreenHit);
					}
					else
					{
						lastSelectionId=-1;		//allows double tap zoom
						camTarget=null;
					}
				}
			}
			
			// Cooldowns and resets run for every consumed tap, including ones the GUI claimed.
			touchCooldownTime=0.15f;
			singleTouchCooldown=0.15f;
			isInputDetected=false;

        		lastInputScreenHit=Vector3.zero;
        		lastInputScreenHitInverted=Vector3.zero;
        		overGUI=false;
		}
	}


		
	/// <summary>
	/// Draws the whole level interface each GUI event. With the level over it shows the win, fail
	/// or resources screens. Otherwise it shows dialogs, ship destination prompts, enemy base and
	/// planet panels, the full-screen tile menus and the exit button. Next to each control it sets
	/// overGUI when the pending tap lies inside it.
	/// </summary>
	void OnGUI()
	{

	        GUI.skin=mySkin;
	        
	        
		// levelStatus 1 is the win screen and -1 the fail screen. After the win screen is
		// confirmed, waitingForFinalScoreCount becomes -1 and the resources and technology screen
		// follows.
		if(lAi.levelStatus!=0)	//LEVEL DONE screen
		{
			if(lAi.waitingForFinalScoreCount!=-1)
			{
				Rect levelCompRect=new Rect(levelFinishedRect);
				Rect tmpSlot=new Rect(slotRect);

				levelCompRect.x=scrnWidth*0.5f-0.25f*levelCompRect.width;
				levelCompRect.y=scrnHeight*0.5f-0.47f*levelCompRect.height;

				// Score bars are 45% of the panel width and 6.2% of its height, centered, starting
				// 20% down the panel; each later resource sits 1.15 bar heights lower.
				Rect smallBarRect=new Rect(levelFinishedRect);
				smallBarRect.width*=0.45f;
				smallBarRect.height*=0.062f;
				smallBarRect.x+=0.5f*(levelFinishedRect.width-smallBarRect.width);
				smallBarRect.y+=0.2f*levelFinishedRect.height;

				tmpSlot.x=levelFinishedRect.x+levelFinishedRect.width-1.2f*tmpSlot.width;
				tmpSlot.y=levelFinishedRect.y+levelFinishedRect.height-1.2f*tmpSlot.height;


				if(lAi.levelStatus==1)
				{
				        GUI.DrawTexture(levelFinishedRect,levelDescTex);

					GUI.Box(levelCompRect,"Comparison to previous level",(GUIStyle)"plain_text");

					Rect currIconRect=smallBarRect;
					
					currIconRect.width=currIconRect.height;
					currIconRect.x-=2f*currIconRect.width;

					GUI.DrawTexture(currIconRect,lAi.getFinalResourcesTransferCount(0).image);

					currIconRect.y+=1.15f*currIconRect.height;

					// waitingForFinalScoreCount counts down from 4 to 0, one resource bar
					// animating per value. The shown ratio is the elapsed share of
					// waitingForFinalScoreTime times res/prev_res. With time 2 s, 0.5 s left and
					// 150 against 100, it shows 0.75*1.5 = 113%.
					if(lAi.waitingForFinalScoreCount==4)	//resources_0
					{
					        tempScoreRes_0=Mathf.Clamp(1/lAi.waitingForFinalScoreTime*(lAi.waitingForFinalScoreTime-lAi.waitingForFinalScore),0f,1f)*lAi.res_0/lAi.prev_res_0;
					        drawResourcesScoreProgressBar(tempScoreRes_0,smallBarRect);
					}
					else if(lAi.waitingForFinalScoreCount==3)		//resource_1
					{
					        Rect resTmp=smallBarRect;
					        resTmp.y+=1.15f*resTmp.height;
					       
					        tempScoreRes_1=Mathf.Clamp(1/lAi.waitingForFinalScoreTime*(lAi.waitingForFinalScoreTime-lAi.waitingForFinalScore),0f,1f)*lAi.res_1/lAi.prev_res_1;
					        drawResourcesScoreProgressBar(tempScoreRes_1,resTmp);
					
					}
					else if(lAi.waitingForFinalScoreCount==2)	//resources_2
					{
					        Rect resTmp=smallBarRect;
					        resTmp.y+=2.3f*resTmp.height;
					        
					        tempScoreRes_2=Mathf.Clamp(1/lAi.waitingForFinalScoreTime*(lAi.waitingForFinalScoreTime-lAi.waitingForFinalScore),0f,1f)*lAi.res_2/lAi.prev_res_2;
					        drawResourcesScoreProgressBar(tempScoreRes_2,resTmp);

					}
					else if(lAi.waitingForFinalScoreCount==1)
					{
					        Rect resTmp=smallBarRect;
					        resTmp.y+=3.45f*resTmp.height;
					        
					        tempScoreRes_3=Mathf.Clamp(1/lAi.waitingForFinalScoreTime*(lAi.waitingForFinalScoreTime-lAi.waitingForFinalScore),0f,1f)*lAi.res_3/lAi.prev_res_3;
					        drawResourcesScoreProgressBar(tempScoreRes_3,resTmp);
					
					}
					// Once a resource's count has passed, its bar is drawn at the full ratio and
					// the next resource's icon appears.
					if(lAi.waitingForFinalScoreCount<4)
					{
					        GUI.DrawTexture(currIconRect,lAi.getFinalResourcesTransferCount(1).image);
					        currIconRect.y+=1.15f*currIconRect.height;
					        drawResourcesScoreProgressBar(lAi.res_0/lAi.prev_res_0,smallBarRect);
					}
					if(lAi.waitingForFinalScoreCount<3)
					{
					        GUI.DrawTexture(currIconRect,lAi.getFinalResourcesTransferCount(2).image);
					        currIconRect.y+=1.15f*currIconRect.height;
					        Rect resTmp=smallBarRect;
					        resTmp.y+=1.15f*resTmp.height;
					        drawResourcesScoreProgressBar(lAi.res_1/lAi.prev_res_1,resTmp);

					}
					if(lAi.waitingForFinalScoreCount<2)
					{
					        
					        GUI.DrawTexture(currIconRect,lAi.getFinalResourcesTransferCount(3).image);
					        currIconRect.y+=1.15f*currIconRect.height;
					        Rect resTmp=smallBarRect;
					        resTmp.y+=2.3f*resTmp.height;
					        drawResourcesScoreProgressBar(lAi.res_2/lAi.prev_res_2,resTmp);
					}
					if(lAi.waitingForFinalScoreCount<1)
					{
					        Rect resTmp=smallBarRect;
					        resTmp.y+=3.45f*resTmp.height;
					        drawResourcesScoreProgressBar(lAi.res_3/lAi.prev_res_3,resTmp);
					}

					// At zero all bars are done, and the transfer row, score, stars and confirm
					// button appear.
					if(lAi.waitingForFinalScoreCount==0)
					{
						Rect textTransRect=currIconRect;
						textTransRect.width=smallBarRect.width+currIconRect.width;
						textTransRect.y+=0.15f*currIconRect.height;
						textTransRect.x=levelFinishedRect.x+0.05f*levelFinishedRect.width;
						GUI.Box(textTransRect,"Transfered to next level",(GUIStyle)"plain_text");

						Rect newResIcon=textTransRect;
						newResIcon.y+=1.2f*textTransRect.height;
						newResIcon.width=0.12f*levelCompRect.width;
						newResIcon.height=newResIcon.width;
						
						Rect textWAmmountIcon=newResIcon;
						textWAmmountIcon.width=1.6f*newResIcon.width;
						textWAmmountIcon.height=textWAmmountIcon.width;
						textWAmmountIcon.y+=0.5f*textWAmmountIcon.height;
						
						// One icon and amount per resource type. Icons step 1.5 icon widths and
						// the amount boxes step their own width of 1.6 icon widths.
						for(int i=0;i<LevelB.numResTypes;i++)
						{
						        GUIContent newResTmp=lAi.getFinalResourcesTransferCount(i);
						        
						        GUI.DrawTexture(newResIcon,newResTmp.image);
						        
						        GUI.Box(textWAmmountIcon,newResTmp.text,(GUIStyle)"plain_text");
						
						        newResIcon.x+=1.5f*newResIcon.width;
						        textWAmmountIcon.x+=1.0f*textWAmmountIcon.width;
						}

						Rect scoreDescRect=tmpSlot;
						scoreDescRect.width*=1.55f;
						scoreDescRect.height*=0.55f;
						scoreDescRect.y=newResIcon.y+1.2f*newResIcon.height;
						scoreDescRect.x=textTransRect.x;


						GUI.Box(scoreDescRect,"Level score ",(GUIStyle)"plain_text");

						scoreDescRect.x+=0.55f*scoreDescRect.width;
						// A full win adds the power-up icon next to the score.
						if(lAi.fullWin)
						{
					        	globalContent.image=generalPowerUpTex;
					        	globalContent.text=lAi.getFinalScore(false);
					        	GUI.Box(scoreDescRect,globalContent,(GUIStyle)"plain_right_pad");
						}
						else
						{
						        GUI.Box(scoreDescRect,lAi.getFinalScore(false),(GUIStyle)"plain_right_pad");
						}
						
						Rect starIconRect=scoreDescRect;
						starIconRect.x=levelFinishedRect.x+0.2f*tmpSlot.width;
						starIconRect.y+=1.1f*scoreDescRect.height;
						starIconRect.height=0.5f*tmpSlot.width;
						starIconRect.width=starIconRect.height;
						// The first starNum minus prev_starNum stars are drawn steadily. The rest
						// blink by the sine of the AI's blink timer.
						for(int i=0;i<lAi.starNum;i++)
						{
						        if(i<lAi.starNum-lAi.prev_starNum)
						        {
						                GUI.DrawTexture(starIconRect,iconBonusActive);
						        }
						        else if( Mathf.Sin( Mathf.Clamp(10f*lAi.blinkNewBonusTimer,0f,500f) ) >-0.3f)
						        {
						                GUI.DrawTexture(starIconRect,iconBonusActive);
						        }
						        
						        starIconRect.x+=starIconRect.width;
						}
						
						// The confirm button area is claimed for the GUI so the same tap does not
						// also reach the world.
						if(!overGUI && Event.current!=null &&
						    (tmpSlot.Contains(lastInputScreenHitInverted)))
						{
							overGUI=true;
						}
						
						tmpSlot.y=levelFinishedRect.y+levelFinishedRect.height-starIconRect.height-1.2f*tmpSlot.height;
						if(GUI.Button(tmpSlot,"confirm"))
						{
						        pSound(guiConfirmSound);

						        // The score is applied only when not locked, and resource progress
						        // is always checked. If that sets levelStatus to -1, the game
						        // returns to the main menu. Otherwise the saved-resources graph is
						        // built.
						        if(!(lAi.levelScoreLock))
						        {		
						                lAi.finishLevel();
						        }
						        lAi.checkGameResourceProgress();
						        
						        if(lAi.levelStatus==-1)
						        {
						                  Application.LoadLevel("mainmenu");
						        }
						        else
						        {
						                //setup extra trasport ship lines
						                camTarget=null;

						                // Graph origin is 15% across and 25% up the screen.
						                // Placing it at the near clip plane plus 1.5 puts the line
						                // points just in front of the camera.
						                Vector3 tmpScrnPos=new Vector3(0.15f*scrnWidth,0.25f*scrnHeight,0f);
						                tmpScrnPos.z=cam.nearClipPlane+1.5f;
						                
						                lr=new LineRenderer[LevelB.numResTypes];
						                for(int i=0;i<lr.Length;i++)
						                {
						                        lr[i]=new GameObject().AddComponent<LineRenderer>();
						                        if(i==0)
						                        {
						                                lr[i].material=(Material)Object.Instantiate( Resources.Load("red_trail") );
						                        }
						                        if(i==1)
						                        {
						                                lr[i].material=(Material)Object.Instantiate( Resources.Load("blue_trail") );
						                        }
						                        if(i==2)
						                        {
						                                lr[i].material=(Material)Object.Instantiate( Resources.Load("green_trail") );
						                        }
						                        if(i==3)
						                        {
						                                lr[i].material=(Material)Object.Instantiate( Resources.Load("yellow_trail") );
						                        }
						                        lr[i].SetWidth(0.04f,0.04f);
						                        // One vertex for the origin plus one per saved level
						                        // entry.
						                        lr[i].SetVertexCount(lAi.gameSavedResources.Length+1);
						                        lr[i].SetPosition(0,cam.ScreenToWorldPoint(tmpScrnPos));
						                }

						                // maxLine starts at 1, so all-zero saved values still
						                // scale to the origin height instead of dividing by zero.
						                float maxLine=1;
						                for(int i=0;i<lAi.gameSavedResources.Length;i++)
						                {
						                        if(maxLine<lAi.gameSavedResources[i].x)
						                        {
						                                maxLine=lAi.gameSavedResources[i].x;
						                        }
						                        if(maxLine<lAi.gameSavedResources[i].y)
						                        {
						                                maxLine=lAi.gameSavedResources[i].y;
						                        }
						                        if(maxLine<lAi.gameSavedResources[i].z)
						                        {
						                                maxLine=lAi.gameSavedResources[i].z;
						                        }
						                        if(maxLine<lAi.gameSavedResources[i].w)
						                        {
						                                maxLine=lAi.gameSavedResources[i].w;
						                        }
						                }
						                
						                // Points spread over half the screen width and height.
						                // With 4 entries the x positions are 27.5%, 40%, 52.5% and
						                // 65% of width. Each resource's x, y, z or w value is
						                // scaled against the largest of all.
						                for(int i=0;i<lAi.gameSavedResources.Length;i++)
						                {
						                        tmpScrnPos.x=0.15f*scrnWidth+0.5f*scrnWidth*(i+1.0f)/lAi.gameSavedResources.Length;
						                        tmpScrnPos.y=0.25f*scrnHeight+0.5f*scrnHeight*lAi.gameSavedResources[i].x/maxLine;
						                        lr[0].SetPosition(i+1,cam.ScreenToWorldPoint(tmpScrnPos));

						                        tmpScrnPos.y=0.25f*scrnHeight+0.5f*scrnHeight*lAi.gameSavedResources[i].y/maxLine;
						                        lr[1].SetPosition(i+1,cam.ScreenToWorldPoint(tmpScrnPos));

						                        tmpScrnPos.y=0.25f*scrnHeight+0.5f*scrnHeight*lAi.gameSavedResources[i].z/maxLine;
						                        lr[2].SetPosition(i+1,cam.ScreenToWorldPoint(tmpScrnPos));

						                        tmpScrnPos.y=0.25f*scrnHeight+0.5f*scrnHeight*lAi.gameSavedResources[i].w/maxLine;
						                        lr[3].SetPosition(i+1,cam.ScreenToWorldPoint(tmpScrnPos));
						                }
						                
						                
						                // -1 switches the next OnGUI pass to the resources and
						                // technology screen.
						                lAi.waitingForFinalScoreCount=-1;
						        }
						}
					
					}
				}
				else if(lAi.levelStatus==-1)
				{
				        GUI.DrawTexture(levelFinishedRect,levelDescTex);
				        if(lAi.levelCompletedTex!=null)
				        {
						GUI.DrawTexture(guiR[(int)gR.LEVEL_COMPLETED_TEX],lAi.levelCompletedTex);
					}
					// Fail screen: stars drawn along the bottom of the panel and a single confirm
					// button back to the main menu.
					GUI.Box(levelCompRect,"All planets lost, level failed!",(GUIStyle)"plain_text");
					
					Rect starIconRect=new Rect(slotRect);
					starIconRect.x=levelFinishedRect.x+0.2f*tmpSlot.width;
					starIconRect.height=0.5f*tmpSlot.width;
					starIconRect.width=starIconRect.height;

					starIconRect.y=levelFinishedRect.y+levelFinishedRect.height-1.1f*starIconRect.height;
					for(int i=0;i<lAi.starNum;i++)
					{
						if(i<lAi.starNum-lAi.prev_starNum)
						{
							GUI.DrawTexture(starIconRect,iconBonusActive);
						}
						else if( Mathf.Sin( Mathf.Clamp(10f*lAi.blinkNewBonusTimer,0f,500f)) >-0.3f)
						{
						        GUI.DrawTexture(starIconRect,iconBonusActive);
						}
						
						
						starIconRect.x+=starIconRect.width;
					}
					
					Rect butonRect=new Rect(tmpSlot);
					butonRect.x=levelFinishedRect.x+levelFinishedRect.width-1.1f*butonRect.width;
					butonRect.y=levelFinishedRect.y+levelFinishedRect.height-0.2f*starIconRect.height-butonRect.height;
					if(GUI.Button(butonRect,"Confirm",(GUIStyle)"menu_horiz" ))
					{
                			        pSound(guiConfirmSound);
						Application.LoadLevel("mainmenu");
					}
				}
			}
			else
			{
			        // Resources and technology screen: 80% by 70% of the screen, centered.
			        Rect levelFinishedResult=fullScrnRect;
			        levelFinishedResult.width*=0.8f;
			        levelFinishedResult.height*=0.7f;
			        levelFinishedResult.x=0.5f*(fullScrnRect.width-levelFinishedResult.width);
				levelFinishedResult.y=0.5f*(fullScrnRect.height-levelFinishedResult.height);
			        
			        GUI.Label(levelFinishedResult,"Resources and technology",(GUIStyle)"textarea_large");
			        GUI.depth=1000;
			        
			        Rect discoveryStartR=fullScrnRect;
			        discoveryStartR.width=0.05f*fullScrnRect.width;
			        discoveryStartR.height=discoveryStartR.width;
			        discoveryStartR.x+=0.15f*fullScrnRect.width;
			        discoveryStartR.y+=0.2f*fullScrnRect.height;

        			Rect resBarR=discoveryStartR;
        			resBarR.height=0.5f*discoveryStartR.height;
        			resBarR.y=discoveryStartR.y+0.4f*resBarR.height;
			        
			        GUIContent newResIcon;
			        // One row per resource type: its icon and a bar in a fixed texture per index
			        // 0..3.
			        for(int i=0;i<LevelB.numResTypes;i++)
			        {
			                newResIcon=lAi.getFinalResourcesTransferCount(i);
			                GUI.DrawTexture(discoveryStartR,newResIcon.image);
       					resBarR.x=discoveryStartR.x+1.1f*discoveryStartR.width;

       					if(i==0)
       					{
       						GUI.DrawTexture(resBarR,enemyHpFillTex);
       					}
       					if(i==1)
       					{
       						GUI.DrawTexture(resBarR,shieldFillTex);
       					}
       					if(i==2)
       					{
       						GUI.DrawTexture(resBarR,hpFillTex);
       					}
       					if(i==3)
       					{
       						GUI.DrawTexture(resBarR,progFillTex);
       					}
       				
			                discoveryStartR.y+=1.1f*discoveryStartR.height;
       					resBarR.y=discoveryStartR.y+0.4f*resBarR.height;
			        }
			        
			        Rect discoveryR=discoveryStartR;
			        discoveryR.width*=2f;
			        discoveryR.height=discoveryR.width;
			        
			        discoveryR.x=levelFinishedResult.x+levelFinishedResult.width-1.2f*discoveryR.width;
			        discoveryR.y=levelFinishedResult.y+0.05f*discoveryR.height;
			        
			        // Discovered ship types and building ids are cast to indices into the template
			        // arrays and stacked down the right side.
			        if(lAi.discoverShips!=null)
			        {
			                for(int i=0;i<lAi.discoverShips.Length;i++)
			                {
			                        GUI.DrawTexture(discoveryR,generalShipTemplate[(int)lAi.discoverShips[i]].iconTex);
			                        discoveryR.y+=1.05f*discoveryR.height;
			                }
			        }
			        
			        if(lAi.discoverBuildings!=null)
			        {
			                for(int i=0;i<lAi.discoverBuildings.Length;i++)
			                {
			                        GUI.DrawTexture(discoveryR,generalBuildingTemplate[(int)lAi.discoverBuildings[i]].getBuildingsIcon());
			                        discoveryR.y+=1.05f*discoveryR.height;
			                }
			        }
			      
	                        Rect	levelFinReadyR=slotRect;
				levelFinReadyR.x=levelFinishedResult.x+levelFinishedResult.width-1.1f*levelFinReadyR.width;
				levelFinReadyR.y=levelFinishedResult.y+levelFinishedResult.height-1.1f*levelFinReadyR.height;
				if(!overGUI && Event.current!=null &&
				    (levelFinReadyR.Contains(lastInputScreenHitInverted)))
				{
					overGUI=true;
				}
				if(GUI.Button(levelFinReadyR,"confirm"))
				{
	                  		Application.LoadLevel("mainmenu");
				}
			}
		}
		else
		{
			// The exit and multi-ship dialogs are drawn here in every view, including system view
			// where no other branch calls displayBuildConf.
			if(displayBuildConfirmation==4 || displayBuildConfirmation==5)
			{
				displayBuildConf();
			}

			bool gHp_and_shield=false;
			
			if(currSelectedFreeSpaceShip || currSelectedShip)
			{
				// Ship held and no body chosen yet: a "select destination" prompt, a selector over
				// the ship and a cancel button to its right.
				if(bInfo==null && displayBuildConfirmation!=5)
				{
				        GUI.Box(slotRect,"select\ndestination");
				        if(currSelectedFreeSpaceShip)
				        {
					        GUI.DrawTexture(currSelectedFreeSpaceShip.getShipInfoCamZoomRect(),selectorTex);
				        }
				        else if(currSelectedShip)
				        {
					        GUI.DrawTexture(currSelectedShip.getShipInfoCamZoomRect(),selectorTex);
				        }

        				Rect cancelSelRect=slotRect;
        				cancelSelRect.x+=slotRect.width+5f;
					if(!overGUI && Event.current!=null &&
					    (cancelSelRect.Contains(lastInputScreenHitInverted)))
					{
						overGUI=true;
					}
				        if(GUI.Button(cancelSelRect,"cancel"))
				        {
					        pSound(guiCancelSound);
					        currSelectedShip=null;	//to prevent sending ships to destination
					        currSelectedFreeSpaceShip=null;	//to prevent sending ships to destination
					        singleTouchCooldown=0.2f;
				        }
      				}
			}

			
			if(bInfo!=null)
			{
				if(currSelectedShip!=null)
				{
					// A held docked ship plus a selected body means the destination was picked, so
					// the ships are sent now.
					sendShipToSelectedDestination();
				}
				
				// Body type 1 gets the enemy base panel. Its hp and shield come from the statInfo
				// on the spawn point at the body's qIndex.
				if(bInfo.bodyType==1)
				{
					Rect infoRect=bInfo.getInfoRect(false);
					infoRect.width=2.2f*guiR[(int)gR.SLOT_LEFT_R1].width;
					infoRect.height=infoRect.width;
					infoRect.x-=0.2f*infoRect.width;
					infoRect.y-=0.32f*infoRect.width;
				
					GUI.Box(infoRect,"Enemy base #"+(bInfo.qIndex+1).ToString(),(GUIStyle)"planet_box");
					

					Rect hpText=infoRect;
					hpText.height=0.08f*infoRect.height;
					hpText.width=0.56f*infoRect.width;
					hpText.x+=0.35f*infoRect.width;
					hpText.y+=0.14f*infoRect.height;
					
					//hp
					statInfo baseStInfo=lAi.enemySpawnPoint[bInfo.qIndex].GetComponent<statInfo>();
				        if(baseStInfo)
				        {
					        Rect tmpHpRect=hpText;
                					
                				// With a shield, the shield bar sits one row under the text, the
                				// hp bar three rows down and the hp text two rows down. Without
                				// one, the hp bar sits one row under the text.
                				if(baseStInfo.hasShield)
                				{
						        Rect shieldFillR=hpText;
						        shieldFillR.y+=hpText.height;
						        GUI.DrawTexture(shieldFillR,hpBckgBigTex);
						        shieldFillR.width*=baseStInfo.getShield();
						        GUI.DrawTexture(shieldFillR,shieldFillTex);

                					GUI.Box(hpText,"Shield "+bInfo.getParsedValue(baseStInfo.getShieldF()),(GUIStyle)"plain_text");

						        tmpHpRect.y+=3f*tmpHpRect.height;
						        hpText.y+=2f*tmpHpRect.height;
                				}
                				else
                				{
						        tmpHpRect.y+=1f*tmpHpRect.height;
                				}
                					
					        GUI.DrawTexture(tmpHpRect,hpBckgBigTex);
					        tmpHpRect.width*=baseStInfo.getHp();
					        GUI.DrawTexture(tmpHpRect,enemyHpFillTex);

					        GUI.Box(hpText,"Hp "+bInfo.getParsedValue(baseStInfo.getHpF()),(GUIStyle)"plain_text");
					}
					
					//progress
					if(lAi.spawnQ[bInfo.qIndex].qFinished==false)
					{
					        Rect queueProgressBar=infoRect;
					        queueProgressBar.width=0.7f*infoRect.width;
					        queueProgressBar.height=0.1f*infoRect.height;
					        queueProgressBar.y+=0.45f*infoRect.height;
					        queueProgressBar.x+=0.15f*queueProgressBar.width;
					        
					        
					        float currLevelProgress=lAi.getQueueProgress(bInfo.qIndex);
					        float currEnergyProgess=lAi.getLevelProgress(bInfo.qIndex);
					        
					        
					        Rect currProgResultStatus=infoRect;
					        currProgResultStatus.height=0.24f*infoRect.height;
					        currProgResultStatus.width=currProgResultStatus.height;
					        currProgResultStatus.y=infoRect.y+0.5f*infoRect.height;
					        currProgResultStatus.x+=0.08f*infoRect.width;
					        
					        Rect currResultDescription=hpText;
					        currResultDescription.y=currProgResultStatus.y-0.1f*currProgResultStatus.height;
					        
					        
					        Rect newProgRect=currResultDescription;
					        if(currEnergyProgess>0.01f)
					        {
					                newProgRect.y+=currResultDescription.height;
					                GUI.DrawTexture(newProgRect,hpBckgBigTex);
					                newProgRect.width*=currEnergyProgess;
					        
					                GUI.DrawTexture(newProgRect,progFillTex);
					        }
					        
					        //spawn
					        GUI.DrawTexture(currProgResultStatus,lAi.spawnQ[bInfo.qIndex].enemyTex);
					        GUI.Box(currResultDescription, (100f*currEnergyProgess).ToString("#0")+"%",(GUIStyle)"plain_text");
					        
					        if(currLevelProgress<0.9999f)
					        {
							currProgResultStatus.y+=0.9f*currProgResultStatus.height;
							newProgRect.y=currProgResultStatus.y+0.1f*currProgResultStatus.height;

							currResultDescription.y=currProgResultStatus.y-currResultDescription.height;
						
							// A queue type of 0 or more indexes the ship templates; -1 falls back
							// to the base's own enemy texture with a count of "1x".
							int currQueueType=lAi.spawnQ[bInfo.qIndex].getQueueType();
							if(currQueueType>-1)
							{
								globalContent.image=generalShipTemplate[currQueueType].iconTex;
								globalContent.text=lAi.spawnQ[bInfo.qIndex].getQueueNum().ToString()+"x";
							}
							else
							{
								globalContent.image=lAi.spawnQ[bInfo.qIndex].enemyTex;
								globalContent.text="1x";
							}
						
						
							newProgRect.width=queueProgressBar.width-0.5f*currProgResultStatus.width;
							GUI.DrawTexture(newProgRect,hpBckgBigTex);
							newProgRect.width*=currLevelProgress;
							GUI.DrawTexture(newProgRect,progFillTex);

							GUI.DrawTexture(currProgResultStatus,globalContent.image);
							GUI.Box(currResultDescription, (100f*currLevelProgress).ToString("#0")+"%",(GUIStyle)"plain_text");
						
						
							currResultDescription.x=currProgResultStatus.x+currProgResultStatus.width-currResultDescription.height;
							currResultDescription.y=currProgResultStatus.y+currProgResultStatus.height-1.3f*currResultDescription.height;
							GUI.Box(currResultDescription, globalContent.text,(GUIStyle)"plain_text");
					        }
					}
				}
				
				Rect menuSlotRect=slotRect;
				
				if(bInfo.isFullScrn)
				{
				        // Tile bars and menus are drawn only while no confirmation dialog is open;
				        // displayBuildConf draws that dialog and reports whether one exists.
				        if(!displayBuildConf())
				        {
					        Rect buildProgressRect;
					        float tileBuildProgress;
					        float tileBuildShield;
					        for(int i=0;i<bInfo.bTiles.Length;i++)
					        {
					                // Frozen tiles get no bars.
					                if(!(bInfo.bTiles[i].isFrozen))
					                {
					                        tileBuildProgress=bInfo.bTiles[i].getBuildProgress();
					                        tileBuildShield=bInfo.bTiles[i].getBuildShield();
					                        
					                        
					                        buildProgressRect=bInfo.bTiles[i].infoHpScrnRect;
					                        buildProgressRect.y+=0.3f*bInfo.bTiles[i].infoScrnRect.height;
					                        // A bar shows only while progress is strictly between
					                        // 0 and 0.999. A finished building (status 2) uses the
					                        // hp fill. Other states use the progress fill, and the
					                        // selected tile also gets its progress text.
					                        if(tileBuildProgress<0.999f && tileBuildProgress>0f)
					                        {
							                if(bInfo.bTiles[i].baseB && bInfo.bTiles[i].baseB.status==2)
							                {
							                        drawProgressBar(buildProgressRect,tileBuildProgress,hpFillTex,hpBckgTex);
							                }
							                else
							                {
							                        drawProgressBar(buildProgressRect,tileBuildProgress,progFillTex,hpBckgTex);

							                        if(currentTileSelected==i)
							                        {
							                                GUI.Box(guiR[(int)gR.UPGRADE_IN_PROGRESS],bInfo.bTiles[i].getBuildProgressDescription());
							                        }
							                }
					                        }
					                        
					                        // A partial shield bar is drawn 1.3 bar heights above
					                        // the progress bar.
					                        if(tileBuildShield>0f && tileBuildShield<0.999f)
					                        {
					                                buildProgressRect.y-=1.3f*buildProgressRect.height;
							                drawProgressBar(buildProgressRect,tileBuildShield,shieldFillTex,hpBckgTex);
					                        }
					                }
					        }
					        
					        if(bInfo.bodyOwner==1)	//not enemy
					        {
					                // Own planet with a tile selected: an empty tile shows
					                // building choices, an occupied one the building's spawn and
					                // upgrade menu.
					                if(currentTileSelected>-1)		//basemenu mode selected
					                {
					                        if(bInfo.bTiles[currentTileSelected].baseB==null)	//create new tile
					                        {
					                                for(int i=0;i<bInfo.availabileBTemplates.Length;i++)
					                                {
					                                        Rect tmpBuild=menuSlotRect;
					                                        
					                                        //6 slots for buildings
					                                        //3 in row 1 && 3 in row 2
					                                        float tmpX=(scrnWidth-6f*slotRect.width)/6;
					                                        float tmpY=0;
					                                        if(i>(bInfo.availabileBTemplates.Length-1)/2)
					                                        {
					                                                 tmpY=1;
					                                                 tmpBuild.x+=(slotRect.width+tmpX)*i-6f*(slotRect.width+tmpX);
					                                        }
					                                        else
					                                        {
					                                                tmpBuild.x+=(slotRect.width+tmpX)*i;
					                                        }
					                                        tmpBuild.y=fullScrnRect.height-1.2f*slotRect.height-tmpY*(1.1f*slotRect.height);
					                                        // Only discovered templates get a button. Steel
					                                        // factory, hydro plant and uranium plant are hidden
					                                        // when the planet disallows resource production.
					                                        if(bInfo.availabileBTemplates[i].isDiscovered)
					                                        {
                        					                if(bInfo.isResourceProductionAllowed || 
                        					                (bInfo.availabileBTemplates[i].buildId!=(int)building.steel_factory && bInfo.availabileBTemplates[i].buildId!=(int)building.hydro_plant && bInfo.availabileBTemplates[i].buildId!=(int)building.uranium_plant))
                        					                {
						                                        if( !overGUI && 
						                                            Event.current!=null &&
						                                            (tmpBuild.Contains(lastInputScreenHitInverted)))
						                                        {
						                                	        singleTouchCooldown=0.2f;
						                                	        overGUI=true;
						                                        }
       							                        // Choosing a template opens dialog 0 with its index;
       							                        // displayBuildConf then shows its cost and places it
       							                        // on ok.
       							                        if(GUI.Button(tmpBuild," "))
       							                        {
                					        		        pSound(guiSelectSound);
              	  					                		displayBuildConfirmation=0;
										        currentNewBuildingTemplateSelected=i;
									                }
                					                        
									                Rect tmpBuildIcon=tmpBuild;
									                tmpBuildIcon.width=0.9f*tmpBuild.width;
									                tmpBuildIcon.height=tmpBuildIcon.width;
									                tmpBuildIcon.x=tmpBuild.x+0.5f*tmpBuild.width-0.5f*tmpBuildIcon.width;
									                tmpBuildIcon.y=tmpBuild.y+0.5f*tmpBuild.height-0.5f*tmpBuildIcon.height;
									                GUI.DrawTexture(tmpBuildIcon,bInfo.availabileBTemplates[i].getBuildingsIcon());
											
									                // Templates flagged new get a small power-up badge
									                // in the top-right quarter of the button.
									                if(bInfo.availabileBTemplates[i].isNew)
									                {
										                Rect tmpNewIconR=tmpBuild;
										                tmpNewIconR.x+=0.75f*tmpNewIconR.width;
										                tmpNewIconR.width*=0.25f;
										                tmpNewIconR.height=tmpNewIconR.width;
										                GUI.DrawTexture(tmpNewIconR,generalPowerUpTex);
									                }
									        
									                //TUTO
									                if(tut && !(tut.finished))
									                {
									                        // Tutorial pointers blink on sin(5t) > -0.3, which
									                        // is true about 60% of the time.
									                        if(tut.currItemInd==4 && bInfo.availabileBTemplates[i].buildId==(int)building.steel_factory && Mathf.Sin(Time.realtimeSinceStartup*5)>-0.3f)
									                        {
									                                GUI.DrawTexture(tmpBuild,tut.pointerTex);
									                        }
									                        else if(tut.currItemInd==6 && bInfo.availabileBTemplates[i].buildId==(int)building.ship_dock && Mathf.Sin(Time.realtimeSinceStartup*5)>-0.3f)
									                        {
									                                GUI.DrawTexture(tmpBuild,tut.pointerTex);
									                        }
									                }
               							        }
                					                }
                					        }
					                        }
					                        else		//show spawn menu
					                        {
						                        if(!overGUI && Event.current!=null &&
						                        (guiR[(int)gR.UPGRADE_SMALL].Contains(lastInputScreenHitInverted)))
						                        {
						                	        overGUI=true;
						                        }
						                        
						                        // Ship, upgrade and destroy options appear only once
						                        // the building has status 2.
						                        if(bInfo.bTiles[currentTileSelected].baseB.status==2)
						                        {
						                        if(bInfo.bTiles[currentTileSelected].baseB.sTemplates!=null)
						                        {
							                        int tmpI=0;
							                        for(int i=0;i<bInfo.bTiles[currentTileSelected].baseB.sTemplates.Length;i++)
							                        {
							                                if(bInfo.bTiles[currentTileSelected].baseB.sTemplates[i].isDiscovered)
							                                {
								                                // Ship slots have a gap of half of (screen width/5
								                                // minus a slot). The second half of the template
								                                // list moves to the row above, with the counter
								                                // shifted back by 4.
								                                float tmpXOffset=0.5f*(scrnWidth/5f-slotRect.width);
								                                Rect tmpR=menuSlotRect;
        								                        float tmpY=0;
        								                        if(i>(bInfo.bTiles[currentTileSelected].baseB.sTemplates.Length-1)/2)
        								                        {
								                                        tmpY=1;
								                                        tmpR.x+=(slotRect.width+tmpXOffset)*(tmpI-4);
								                                }
								                                else
								                                {
								                                        tmpR.x+=(slotRect.width+tmpXOffset)*tmpI;
								                                }
								                                tmpR.y=fullScrnRect.height-1.2f*slotRect.height-tmpY*(1.1f*slotRect.height);
			
								                                if(!overGUI && Event.current!=null &&
								                                (tmpR.Contains(lastInputScreenHitInverted)))
								                                {
								                	                overGUI=true;
								                                }
								                
									                        // Holding a slot for more than 0.4 s opens the ship
									                        // detail dialog (6) for that ship type. A normal
									                        // press opens the spawn dialog (1) for the template
									                        // index.
									                        if(touchHoldTimer>0.4f && tmpR.Contains(touchHoldPos))
									                        {
                					        			        pSound(guiConfirmSound);
									        	        currSelectedDetailedShipId=(int)bInfo.bTiles[currentTileSelected].baseB.sTemplates[i].sType;
									        	        displayBuildConfirmation=6;
									                }
									                else
									                {
								                                        if(GUI.Button(tmpR," "))
								                                        {
                					        			                pSound(guiSelectSound);
              	  					                		        displayBuildConfirmation=1;
              	  					                		        displayShipTemplate=i;
              	  					                		        singleTouchCooldown=0.3f;
									                        }
									        
									                        Rect infoOfRect=tmpR;
									                
									                        // The ship icon is 15% taller than the slot, made
									                        // square and centered on it.
									                        tmpR.height*=1.15f;
									                        tmpR.x+=0.5f*tmpR.width-0.5f*tmpR.height;
									                        tmpR.y-=0.075f*tmpR.height;
									                        tmpR.width=tmpR.height;
									                
									                        GUI.DrawTexture(tmpR,bInfo.bTiles[currentTileSelected].baseB.sTemplates[i].iconTex);
									                        if(bInfo.bTiles[currentTileSelected].baseB.sTemplates[i].isNew)
									                        {
										                        infoOfRect.x+=0.75f*infoOfRect.width;
										                        infoOfRect.width*=0.25f;
										                        infoOfRect.height=infoOfRect.width;
										                        GUI.DrawTexture(infoOfRect,generalPowerUpTex);
									                        }
									                }
									                
									                //TUTO
									                if(tut && !(tut.finished))
									                {
									                        if(tut.currItemInd==7 || tut.currItemInd==8)
									                        {
									                                if(bInfo.bTiles[currentTileSelected].baseB.sTemplates[i].sType==ship.light_rocket_ship && Mathf.Sin(Time.realtimeSinceStartup*5)>-0.3f)
									                                {
									                                        GUI.DrawTexture(tmpR,tut.pointerTex);
									                                }
									                        }
									                }
							                        }
							                        // The position counter skips the enemy bomber and
							                        // warfighter types but counts undiscovered player
							                        // types, so each ship keeps a fixed slot.
							                        if(bInfo.bTiles[currentTileSelected].baseB.sTemplates[i].sType!=ship.enemy_bomber && bInfo.bTiles[currentTileSelected].baseB.sTemplates[i].sType!=ship.enemy_warfighter)
							                        {
							                                tmpI++;
							                        }
							                }
						                }
						        
						                // Weapon buildings show one bar per weapon upgrade stat.
						                // Other buildings show one bar per product, or a single
						                // bar when they produce nothing. Those bars fill to
						                // level/max level, with one more level blinking.
						                int tmpLevel=bInfo.bTiles[currentTileSelected].baseB.level;
						    	        int tmpMaxLevel=bInfo.bTiles[currentTileSelected].baseB.getMaxLevel();
						        
						    	        GUI.Box(guiR[(int)gR.TILE_BIG],"level "+(tmpLevel).ToString(),(GUIStyle)"upgrade_box");
						    	        GUI.Box(guiR[(int)gR.UPGRADE_LEVEL_STR],bInfo.bTiles[currentTileSelected].baseB.bTemplate.buildingName,(GUIStyle)"plain_text");

							        if( bInfo.bTiles[currentTileSelected].baseB.bWeapon!=null )
							        {
							                tmpLevel=bInfo.bTiles[currentTileSelected].baseB.bWeapon.level ;
							                tmpMaxLevel=bInfo.bTiles[currentTileSelected].baseB.bWeapon.maxLevel;
							                
							                Rect curentlySelectedBase=guiR[(int)gR.UPGRADE_BARS_ACT];
							                Rect curentIconRect=guiR[(int)gR.UPGRADE_ICONS_IMG];
							                
						                        for(int tmpj=0;tmpj<bInfo.bTiles[currentTileSelected].baseB.bWeapon.mUpgradeStat.Length;tmpj++)
						                        {
							                        float tmpProg=bInfo.bTiles[currentTileSelected].baseB.bWeapon.mUpgradeStat[tmpj].currProgess/100f;
							                        float newTmpProg=bInfo.bTiles[currentTileSelected].baseB.bWeapon.mUpgradeStat[tmpj].nextLevelProgressAdd/100f;
							                        GUI.DrawTexture(curentlySelectedBase,hpBckgTex);
							                        GUI.DrawTexture(curentIconRect,iconsPowerUp[tmpj]);
							                        curentIconRect.y+=curentIconRect.height;
							                                
							                        drawUpgradeBars(tmpProg,newTmpProg,curentlySelectedBase);
							                                
							                        curentlySelectedBase.y+=1.8f*curentlySelectedBase.height;
							                }
							        }
							        else
							        {
							                Rect upgradePlanetaryResources=guiR[(int)gR.UPGRADE_BARS_ACT];
							                Rect upgradePlanetaryRIcons=guiR[(int)gR.UPGRADE_ICONS_IMG];
							                
							                if(bInfo.bTiles[currentTileSelected].baseB.bTemplate.product!=null)
							                {
							                        for(int i=0;i<bInfo.bTiles[currentTileSelected].baseB.bTemplate.product.Length;i++)
							                        {
							                                // Level 2 of 5 gives a 0.4 fill with a 0.2 blinking
							                                // segment after it.
							                                float tileUpgrade=tmpLevel/((float)tmpMaxLevel);
							                                float newTileUpgrade=1.0f/((float)tmpMaxLevel);
							                                GUI.DrawTexture(upgradePlanetaryResources,hpBckgTex);
							                                GUI.DrawTexture( upgradePlanetaryRIcons, 
							                                bInfo.getResIcon(bInfo.bTiles[currentTileSelected].baseB.bTemplate.product[i].resIndex)  );
							                                upgradePlanetaryRIcons.y+=upgradePlanetaryRIcons.height;
							                                
							                                drawUpgradeBars(tileUpgrade,newTileUpgrade,upgradePlanetaryResources);
							                                
							                                upgradePlanetaryResources.y+=1.8f*upgradePlanetaryResources.height;
							                         }
							                }
							                else		//atmosphere
							                {
							                        float tileUpgrade=tmpLevel/((float)tmpMaxLevel);
							                        float newTileUpgrade=1.0f/((float)tmpMaxLevel);
							                        GUI.DrawTexture(upgradePlanetaryResources,hpBckgTex);
							                        GUI.DrawTexture( upgradePlanetaryRIcons, 
							                        generalPowerUpTex);
							                                
							                        drawUpgradeBars(tileUpgrade,newTileUpgrade,upgradePlanetaryResources);
							                }
							        }
							        
						    	        // Upgrade opens dialog 0 with template index -1, which
						    	        // displayBuildConf treats as upgrading the selected tile's
						    	        // building.
						    	        if(GUI.Button(guiR[(int)gR.UPGRADE_SMALL],"upgrade",(GUIStyle)"menu_horiz" ))
						        	{
                        					        pSound(guiClickSound);
              	  			                		displayBuildConfirmation=0;
								        currentNewBuildingTemplateSelected=-1;
                						}
						        
							        if(!overGUI && Event.current!=null &&
							            (guiR[(int)gR.SLOT_LEFT_UP].Contains(lastInputScreenHitInverted)))
							        {
						        	        overGUI=true;
							        }
						        
						                // Destroy opens dialog 3 for the selected tile.
						                if(GUI.Button(guiR[(int)gR.SLOT_LEFT_UP],"destroy"))
						                {
						                        pSound(guiConfirmSound);
                					                displayBuildConfirmation=3;
        				                        }
						                }
					                        }
					                }
					        }

					        // The three side slots claim a tap even when their buttons are not
					        // drawn for this body.
					        if(!overGUI && Event.current!=null)
					        {
						        if(guiR[(int)gR.SLOT_LEFT_UP].Contains(lastInputScreenHitInverted)
						          || guiR[(int)gR.SLOT_LEFT_MIDDLE].Contains(lastInputScreenHitInverted)
						          || guiR[(int)gR.SLOT_RIGHT_UP].Contains(lastInputScreenHitInverted) )
						        {
							        overGUI=true;
						        }
					        }

					        // Transfer opens dialog 2, only on an own body with transfer
					        // available.
					        if(bInfo.transferResourcesAvailabile && bInfo.bodyOwner==1 &&
					           GUI.Button(guiR[(int)gR.SLOT_LEFT_MIDDLE],"transfer"))
					        {
  						        pSound(guiConfirmSound);
					                displayBuildConfirmation=2;
					        }
				
					        // The exit button stays hidden through tutorial step 8, so the player
					        // cannot leave the planet early.
					        if(tut==null || tut && (tut.finished || tut.currItemInd>8))
					        {
						        if(GUI.Button(guiR[(int)gR.SLOT_RIGHT_UP],"exit"))		//exit button
						        {
							        pSound(guiZoomOutSound);
							        exitPlanetView(true);
						        }
					        }
				
					        //tutorial arrow
					        if(tut && !(tut.finished) && tut.currItemInd==9 && Mathf.Sin(Time.realtimeSinceStartup*5)>-0.3f)
					        {
					                GUI.DrawTexture(guiR[(int)gR.SLOT_RIGHT_UP],tut.pointerTex);
					        }
				        }
				}
				else if(currSelectedShip==null)
				{
					Rect planetInfoR=bInfo.getInfoRect(false);
					planetInfoR.width=2.2f*guiR[(int)gR.SLOT_LEFT_R1].width;
					planetInfoR.height=planetInfoR.width;
					planetInfoR.x-=0.2f*planetInfoR.width;
					planetInfoR.y-=0.32f*planetInfoR.width;
				
					// The info panel appears for body type 0 with atmosphere ready, or for type 2;
					// the && binds before the ||.
					if(bInfo.bodyType==0 && bInfo.atmosphereReady!=0 || bInfo.bodyType==2)
					{
						if(!overGUI && Event.current!=null &&
						    (planetInfoR.Contains(lastInputScreenHitInverted)))
						{
							overGUI=true;
						}
						GUI.Box(planetInfoR,bInfo.getInfoContentName(),(GUIStyle)"planet_box");
				
						Rect planetInfoTextInfo=planetInfoR;
						planetInfoTextInfo.height=0.17f*planetInfoR.height;
						planetInfoTextInfo.width=0.56f*planetInfoR.width;
						planetInfoTextInfo.x+=0.35f*planetInfoR.width;
						planetInfoTextInfo.y+=0.17f*planetInfoR.height;
				
						globalContent=bInfo.getInfoContentAtmosphere();
						GUI.DrawTexture(planetInfoTextInfo,globalContent.image);
						GUI.Box(planetInfoTextInfo,globalContent.text,(GUIStyle)"plain_text");
				
						Rect planetDescription=planetInfoTextInfo;
						planetDescription.y+=0.055f*fullScrnRect.height;
				
						// Readable label for each planet type; an unlisted type keeps the text
						// from the atmosphere content.
						if(bInfo.pType==planetType.Gas_Giant)
						{
						        globalContent.text="Gas giant";
						}
						else if(bInfo.pType==planetType.Brown_Dwarf)
						{
						        globalContent.text="Brown dwarf";
						}
						else if(bInfo.pType==planetType.Asteroid)
						{
						        globalContent.text="Asteroid";
						}
						else if(bInfo.pType==planetType.Liquid_Water)
						{
						        globalContent.text="Liquid-water";
						}
						else if(bInfo.pType==planetType.Terrestial)
						{
						        globalContent.text="Terrestial";
						}
						else if(bInfo.pType==planetType.Frozen_C)
						{
						        globalContent.text="Frozen Core";
						}
						else if(bInfo.pType==planetType.Iron_C)
						{
						        globalContent.text="Iron Core";
						}
						GUI.Box(planetDescription,globalContent.text,(GUIStyle)"plain_text");
				
						planetDescription.y+=0.055f*fullScrnRect.height;
				
						// The tile fill bar width follows the body's size ratio, and its text is
						// drawn over it.
						Rect tmpSize=planetDescription;
						tmpSize.width*=bInfo.getInfoContentSizeRatio();
						GUI.DrawTexture(tmpSize,tilesFillTex);
						GUI.Box(planetDescription,bInfo.getInfoContentFill(),(GUIStyle)"plain_text");
				
				
						Rect viewPlanetRect=planetInfoR;
						viewPlanetRect.x+=0.3f*planetInfoR.width;
						viewPlanetRect.y+=0.6f*planetInfoR.height;
						viewPlanetRect.width*=0.6f;
						viewPlanetRect.height*=0.3f;
				
						if(!overGUI && Event.current!=null &&
						    (viewPlanetRect.Contains(lastInputScreenHitInverted)))
						{
							overGUI=true;
						}
						// View fades into the full-screen planet view through enterPlanetView.
						if(GUI.Button(viewPlanetRect,"view",(GUIStyle)"menu_horiz"))
						{
							pSound(guiZoomOutSound);
							enterPlanetView();
						}
				
						if(tut && !(tut.finished) && tut.currItemInd==2 && Mathf.Sin(Time.realtimeSinceStartup*5)>-0.3f)
						{
						        GUI.DrawTexture(viewPlanetRect,tut.pointerTex);
						}
					}
					// The orbiting ship list is drawn around the panel rect even for bodies whose
					// panel is not shown.
					displayOrbitingShipList(planetInfoR);
				}
			
			
				if(cam.enabled)
				{
					if(gHp_and_shield && bInfo)
					{
						statInfo tmpEnemyStat=bInfo.gameObject.GetComponent<statInfo>();
						if(tmpEnemyStat && !tmpEnemyStat.isDead)
						{
							float tmpEnemyStatHp=tmpEnemyStat.getHp();
							float tmpEnemyStatSh=tmpEnemyStat.getShield();
							Rect tmpEnemyHpRect=lAi.getEnemySpawnPointRect(tmpEnemyStat.gameObject.transform.position);
							drawProgressBar(tmpEnemyHpRect,tmpEnemyStatHp,enemyHpFillTex,hpBckgTex);
					
							if(tmpEnemyStatSh>0.01f)
							{
								tmpEnemyHpRect.y-=1.2f*tmpEnemyHpRect.height;
								drawProgressBar(tmpEnemyHpRect,tmpEnemyStatSh,shieldFillTex,hpBckgTex);
							}
						}
					}
				}
			}
			else if(GUI.Button(guiR[(int)gR.EXITBUTTON],exitButton,(GUIStyle)"plain_text"))
			{
				pSound(guiConfirmSound);
		                if(displayBuildConfirmation==4 || displayBuildConfirmation==5)
				{
					multiShipSelecion=0;
					possibleShipSelection=0;
		                	currSelectedShip=null;
					displayBuildConfirmation=-1;
				}
				else
				{
					displayBuildConfirmation=4;
				}
			}
		}
	}
	
	/// <summary>
	/// Plays a GUI clip only when the GUI audio source exists.
	/// </summary>
	public void pSound(AudioClip ac)
	{
	        if(guiSounds)
	        {
	                guiSounds.PlayOneShot(ac);
	        }	
	}
	
	/// <summary>
	/// 0 plays the small explosion and 1 the large one, at the given volume on the explosion
	/// source; both sources must exist.
	/// </summary>
	public void p_expSound(int bigSmall,float volume)
	{
	        if(guiSounds && expSounds)
	        {
	                expSounds.volume=volume;
	                if(bigSmall==0)
	                {
	                        expSounds.PlayOneShot(expSmall);
	                }
                        else if(bigSmall==1)
	                {
                                expSounds.PlayOneShot(expLarge);
	                }
	        }
	}
	
	/// <summary>
	/// Shows one button per ship type the player has docked at bInfo, with its count. A tap selects
	/// every ship of that type to send; a hold opens dialog 5 to choose how many. Either way the
	/// body is then deselected, so the next body tapped becomes the destination.
	/// </summary>
	private void displayOrbitingShipList(Rect planetViewRect)
	{
	        int counter=0;
	        if(setPlanetShipSelection())//true if ships exist
	        {
	                for(int i=0;i<generalShipTemplate.Length;i++)
	                {
			        if(generalShipTemplate[i].orbitSelectionData>0)
			        {
			                // Slot placement by order: the first two go left of the panel, the
			                // next two above, the next two right, and the rest below.
			                Rect tmpI=guiR[(int)gR.SLOT_LEFT_UP];
			                
			                if(counter<2)
			                {
			                        tmpI.x=planetViewRect.x-1.1f*tmpI.width;
			                        tmpI.y=planetViewRect.y+counter*1.1f*(guiR[(int)gR.SLOT_LEFT_UP].height);
			                }
			                else if( counter<4 )
			                {
			                        tmpI.x=planetViewRect.x+0.1f*tmpI.width+(counter-2)*tmpI.width;
			                        tmpI.y=planetViewRect.y-1.1f*(guiR[(int)gR.SLOT_LEFT_UP].height);
			                }
			                else if( counter<6 )
			                {
			                        tmpI.x=planetViewRect.x+planetViewRect.width+0.1f*tmpI.width;
			                        tmpI.y=planetViewRect.y+0.1f*tmpI.height+(counter-4)*tmpI.height;
			                }
			                else
			                {
			                        tmpI.x=planetViewRect.x+0.1f*tmpI.width+(counter-6)*tmpI.width;
			                        tmpI.y=planetViewRect.y+planetViewRect.height+0.1f*tmpI.height;
			                }
        					        
        			        if(!overGUI && Event.current!=null &&
        			            (tmpI.Contains(lastInputScreenHitInverted)))
        			        {
        				        overGUI=true;
        			        }
        					        
			                globalContent.text=generalShipTemplate[i].orbitSelectionData.ToString();
			                globalContent.image=generalShipTemplate[i].iconTex;
			                
			                bool gotIt=false;
			                bool checkHold=false;
			                // A 0.4 s hold with no ship held opens dialog 5 with a selection of 1.
			                // A tap selects all docked ships of the type and adds a 0.3 s lockout.
			                if(touchHoldTimer>0.4f && tmpI.Contains(touchHoldPos) && currSelectedShip==null)
			                {
        					pSound(guiConfirmSound);
				        	multiShipSelecion=1;
				        	checkHold=true;
				        	displayBuildConfirmation=5;
			                }
			                else if(GUI.Button(tmpI,globalContent))
			                {
			                	gotIt=true;
			                	pSound(guiConfirmSound);
			                	singleTouchCooldown=0.3f;
			                	checkHold=true;
			                }
			                
				        if(tut && !(tut.finished) && tut.currItemInd==10 && Mathf.Sin(Time.realtimeSinceStartup*5)>-0.3f)
			        	{
			        	        GUI.DrawTexture(tmpI,tut.pointerTex);
			        	}
			                
			                if(checkHold)
			                {
						// The first docked ship whose type value equals the template index becomes
						// currSelectedShip. possibleShipSelection takes the docked count as the
						// upper bound.
						for(int j=0;j<bInfo.bodyDockedShips.Length;j++)
						{
			                                if(bInfo.bodyDockedShips[j])
			                                {
			                        	        shipInfo tmpShip=bInfo.bodyDockedShips[j].GetComponent<shipInfo>();
			                	                if(tmpShip && (int)tmpShip.shipType==i)
		        	        	                {
	        	        		                        currSelectedShip=tmpShip;
	        	        		                        
	        	        		                        possibleShipSelection=generalShipTemplate[i].orbitSelectionData;
	        	        		                        if(gotIt)
	        	        		                        {
	        	        			                        multiShipSelecion=possibleShipSelection;
	        	        		                        }

	                	                        	        if(tut && !(tut.finished) && tut.currItemInd==10)
	                	                        	        {
	                	                        	      	        tut.readyToProgress=true;
	                	                        	        }
	        	        	                        
	                	                	                break;
			                        	        }
			                                }
		                               	}
						// deselectBody moves bInfo into prev_bInfo, which becomes the origin for
						// sendShipToSelectedDestination. The break ends the type loop, so at most
						// one type is selected per pass.
						deselectBody();
	                	                break;
			                }
			                counter++;
			        }
	                }
	        }
	}

	private void deselectBody()
	{
		// prev_bInfo is overwritten even when no body is selected.
		prev_bInfo=bInfo;
		resetPlanetShipSelection();
		if(bInfo)
		{
			bInfo.setHaloColor(false);
			bInfo=null;
		}
		lastSelectionId=-1;
	}
	
	private void selectBody()
	{
		if(bInfo)
		{
			prev_bInfo=bInfo;
			bInfo.setHaloColor(false);
		}
		// The new body comes from the last hit object. Destroyed bodies (owner -2) are highlighted
		// and then dropped, so nothing stays selected.
		bInfo=lastInputHit.GetComponent<bodyInfo>();
		if(bInfo)
		{
			bInfo.setHaloColor(true);
			if(bInfo.bodyOwner==-2)	//destroyed planet
			{
				bInfo=null;
			}
        		else
        		{
				setPlanetShipSelection();
			}
		}
	}

	public void resetPlanetShipSelection()
	{
		// Clears the per-type docked counts used for the orbit list.
		for(int i=0;i<generalShipTemplate.Length;i++)
		{
			generalShipTemplate[i].orbitSelectionData=0;
		}
	}
	

	/// <summary>
	/// Counts docked ships per type for the orbit list. Only player ships (owner 1) count, and
	/// scavengers are left out. Returns whether any were found and clears the body's
	/// dockNeedsUpdate flag.
	/// </summary>
	private bool setPlanetShipSelection()
	{
		resetPlanetShipSelection();
		bool found=false;
		for(int i=0;i<bInfo.maxNumOfDockedShips;i++)
		{
			if(bInfo.bodyDockedShips[i] && bInfo.bodyDockedShips[i].shipOwner==1 && bInfo.bodyDockedShips[i].shipType!=ship.scavenger)
			{
				    generalShipTemplate[(int)bInfo.bodyDockedShips[i].shipTempl.sType].orbitSelectionData++;
				    found=true;
			}
		}
		
		bInfo.dockNeedsUpdate=false;
		
                return found;      
	}
	
	
	public void drawProgressBar(Rect mainR,float currProg,Texture fill,Texture bckg)
	{
	        // Progress is clamped so a bar is never empty or exactly full: 0 draws 1% and 1 draws
	        // 99.99%.
	        currProg=Mathf.Clamp(currProg,0.01f,0.9999f);
	        GUI.DrawTexture(mainR,bckg);
	        mainR.width=mainR.width*currProg;
        	GUI.DrawTexture(mainR,fill);
	}


	/// <summary>
	/// Colors a resource ratio by band (under 50%, under 100%, under 150%, above). The bar shows
	/// half the ratio so 200% fills it, and the text shows the full percent. A ratio of 0.8 fills
	/// 40% and reads "80%".
	/// </summary>
	private void drawResourcesScoreProgressBar(float tempProportion,Rect endGameBars)
	{
	        if(tempProportion<0.5f)
	        {
	                drawProgressBar(endGameBars,Mathf.Clamp(0.5f*tempProportion,0.01f,1f),enemyHpFillTex,hpBckgBigTex);
	                GUI.Box(endGameBars,(100f*tempProportion).ToString("#0")+"%",(GUIStyle)"plain_text");
	        }
	        else if(tempProportion<1.0f)
	        {
	                drawProgressBar(endGameBars,Mathf.Clamp(0.5f*tempProportion,0.01f,1f),progFillTex,hpBckgBigTex);
	                GUI.Box(endGameBars,(100f*tempProportion).ToString("#0")+"%",(GUIStyle)"plain_text");
	        }
	        else if(tempProportion<1.5f)
	        {
	                drawProgressBar(endGameBars,Mathf.Clamp(0.5f*tempProportion,0.01f,1f),shieldFillTex,hpBckgBigTex);
	                GUI.Box(endGameBars,(100f*tempProportion).ToString("#0")+"%",(GUIStyle)"plain_text");
	        }
	        else
	        {
	                drawProgressBar(endGameBars,Mathf.Clamp(0.5f*tempProportion,0.01f,1f),hpFillTex,hpBckgBigTex);
	                GUI.Box(endGameBars,(100f*tempProportion).ToString("#0")+"%",(GUIStyle)"plain_text");
	        }
	}
	
	
	/// <summary>
	/// Sends up to multiShipSelecion ships of the selected type from prev_bInfo to bInfo, limited
	/// by bInfo's free orbit slots. It plays a ring effect if any left and always drops the
	/// selection afterwards.
	/// </summary>
	private void sendShipToSelectedDestination()
	{
		bool shipSelected=true;
	
		int checkIfAllOccupied=0;
		int i;
		for(i=0;i<bInfo.bodyDockedShips.Length;i++)
		{
		        if(bInfo.bodyDockedShips[i]!=null)
		        {
		                checkIfAllOccupied++;
		        }
		}
		
		bool had=false;
                // With 10 slots, 7 occupied and 5 selected, freeSpace is 3; with no free slot and
                // 5 selected it is 0 and the error branch runs. The lower bound of 1 means a
                // selection count of 0 still sends one ship.
                int freeSpace=Mathf.Clamp(multiShipSelecion,1,bInfo.maxNumOfDockedShips-checkIfAllOccupied);
        	
        	if(shipSelected && freeSpace>0)
        	{
        		for(int j=0;j<prev_bInfo.bodyDockedShips.Length;j++)
        		{
	        		if(prev_bInfo.bodyDockedShips[j]!=null && prev_bInfo.bodyDockedShips[j].shipType==currSelectedShip.shipType)
			        {
		        		prev_bInfo.bodyDockedShips[j].sendShipTo(bInfo.gameObject);
                        		had=true;
                        		freeSpace--;
                        		multiShipSelecion--;
                        		// Sending stops as soon as either the remaining selection or the
                        		// free space drops below 1.
                        		if(Mathf.Min(multiShipSelecion,freeSpace)<1)
                        		{
                        		        break;
                        		}
                		}
                	}
                		
                	if(had)
                	{
                        	addFx_Ring(bInfo.gameObject.transform.position,bInfo.gameObject.transform.rotation,1f);
                	}
                		
                	// In the tutorial, sending ships to an enemy base (type 1) completes the
                	// current step.
                	if(tut && !(tut.finished) && bInfo.bodyType==1)
                	{
                	        tut.readyToProgress=true;
                	}
                	resetPlanetShipSelection();
                	currSelectedShip=null;	//to prevent sending ships to destination
        	}
        	else
        	{
	        	pSound(guiErrorSound);
                	currSelectedShip=null;	//to prevent sending ships to destination
        	}
	}
	
	private void sendShipInSpace(Vector3 scrnHit)
	{
	        // The tap point already carries the camera's z as its depth, set in reactToInput
	        // before this call.
	        Vector3 realHit=cam.ScreenToWorldPoint(scrnHit);
	        currSelectedFreeSpaceShip.sendShipToFreeSpace(realHit);
	        
	        currSelectedFreeSpaceShip=null;
	        addFx_Ring(realHit, Quaternion.identity,1f );
	}

	
	/// <summary>
	/// Draws the current level as a solid fill and the next level's gain as a segment right after
	/// it, blinking between the progress and neutral textures on sin(5t). On a 100 px bar, 0.4 and
	/// 0.2 give a 40 px fill and a 20 px segment starting at 40 px.
	/// </summary>
	private void drawUpgradeBars(float currPowerUp,float nextPowerUp,Rect barRect)
	{
		Rect currPowUp=barRect;
		Rect nextPowUp=barRect;

		if(currPowerUp>0.001f)
		{
			currPowUp.width*=currPowerUp;
        		GUI.DrawTexture(currPowUp,hpFillTex);
		}
		else
		{
		        currPowUp.width=0f;
		}

		if(nextPowerUp>0.001f)
		{
			nextPowUp.x=currPowUp.x+currPowUp.width;
			nextPowUp.width*=nextPowerUp;
			
			if(Mathf.Sin(5f*Time.time)>0f)
			{
	        		GUI.DrawTexture(nextPowUp,progFillTex);
			}
			else
			{
        			GUI.DrawTexture(nextPowUp,neutralFillTex);
			}
		}
	}
	
	/// <summary>
	/// Draws the open confirmation dialog, a panel 38% by 40% of the screen centered, with its
	/// content, cancel and ok buttons, and runs the ok action. Returns true while a dialog is
	/// shown. It closes the dialog and returns false when its building, ship or transfer ship is
	/// gone.
	/// </summary>
	private bool displayBuildConf()
	{
	        if(displayBuildConfirmation>-1)
		{
			Rect buildCompRect=fullScrnRect;
			buildCompRect.width*=0.38f;
			buildCompRect.height*=0.4f;
		      	if(smallerFont){buildCompRect.height*=1.15f;}

			buildCompRect.y=0.5f*fullScrnRect.height-0.5f*buildCompRect.height;
			buildCompRect.x=0.5f*fullScrnRect.width-0.5f*buildCompRect.width;
			
			if(!overGUI && Event.current!=null &&
			    (buildCompRect.Contains(lastInputScreenHitInverted)))
			{
				overGUI=true;
			}
			
			string coreConfirmation="resources required";
			if(displayBuildConfirmation==2)
			{
				coreConfirmation="Resources to transport";
			}
			else if(displayBuildConfirmation==3)
			{
				coreConfirmation="Are you sure you want to destroy\n";
			}
			else if(displayBuildConfirmation==5)
			{
				coreConfirmation="Select ";
			}
				
				
			Rect resRect=buildCompRect;
			// Icon size comes from the body's resource icon rect, or is 12% of screen height when
			// only a ship is held.
			if(bInfo)
			{
				resRect.width=bInfo.resIconRect.width;
				resRect.height=bInfo.resIconRect.height;
			}
			else if(currSelectedShip)
			{
				resRect.width=0.12f*fullScrnRect.height;
				resRect.height=resRect.width;
			}

			resRect.x+=0.02f*buildCompRect.width;
			resRect.y+=0.25f*buildCompRect.height;
				
			Rect valueRect=resRect;
			valueRect.y+=0.72f*resRect.height;
			valueRect.width*=1.4f;
				
			// The cancel button sits on the left; the same rect moves to the right for ok.
			Rect confYesButton=flatSlotRect;
			confYesButton.x=buildCompRect.x+0.1f*confYesButton.width;
			confYesButton.y=buildCompRect.y+buildCompRect.height-1.15f*confYesButton.height;
					
			if(displayBuildConfirmation==0)		//new building
			{
				buildingTemplate tmpB=null;
				// Index -1 means the upgrade of the tile's existing building. The dialog closes
				// when that building is gone or dead.
				if(currentNewBuildingTemplateSelected>-1)	//new building confirmation
				{
				        tmpB=bInfo.availabileBTemplates[currentNewBuildingTemplateSelected];
				}
				else	//upgrade confirmation
				{
				        if(bInfo.bTiles[currentTileSelected].baseB==null || bInfo.bTiles[currentTileSelected].baseB.stInfo.isDead)
				        {
				                displayBuildConfirmation=-1;
				                currentTileSelected=-1;
				                return false;
				        }
				        tmpB=bInfo.bTiles[currentTileSelected].baseB.bTemplate;
				}
				if(tmpB!=null)
				{
					GUI.Label(buildCompRect,tmpB.buildingName+"\n"+coreConfirmation);

					//RESOURCE ICON
					for(int i=0;i<tmpB.cost.Length ;i++)
					{
						GUI.DrawTexture(resRect,tmpB.cost[i].iconTex);
						resRect.x+=1.2f*resRect.width;

						// Building costs are shown scaled by the level's build cost multiplier.
						GUI.Box(valueRect,tmpB.getParsedValue(tmpB.cost[i].resValue*lAi.bBuildCostMul),(GUIStyle)"plain_text");
						valueRect.x+=valueRect.width;
					}
				}
			}
			else if(displayBuildConfirmation==1)		//spawn new ship
			{
				if(bInfo.bTiles[currentTileSelected].baseB==null || bInfo.bTiles[currentTileSelected].baseB.stInfo.isDead)
				{
				        currentTileSelected=-1;
				        displayBuildConfirmation=-1;
				        return false;
				}
				// selectionCostMul is the order size, 1 to 10 through the plus and minus buttons.
				// The label shows it as "Nx" above 1, and each cost is multiplied by it.
				if(bInfo.bTiles[currentTileSelected].baseB.selectionCostMul>1)
				{
				        GUI.Label(buildCompRect,bInfo.bTiles[currentTileSelected].baseB.sTemplates[displayShipTemplate].sName+" | "+bInfo.bTiles[currentTileSelected].baseB.selectionCostMul.ToString()+"x"+"\n"+coreConfirmation);
				}
				else
				{
				        GUI.Label(buildCompRect,bInfo.bTiles[currentTileSelected].baseB.sTemplates[displayShipTemplate].sName+"\n"+coreConfirmation);
				}
				//RESOURCE ICON
				Rect confButton=buildCompRect;
				confButton.width=0.2f*buildCompRect.width;
				confButton.height=1.6f*confButton.width;
				confButton.x=buildCompRect.x+buildCompRect.width;
				confButton.y=buildCompRect.y+0.5f*buildCompRect.height-0.5f*confButton.height;
						
				// Each button is drawn whenever its limit allows, but a press counts only after
				// the cooldown has expired, then restarts it at 0.3 s.
				if(bInfo.bTiles[currentTileSelected].baseB.selectionCostMul<10 &&
				   GUI.Button(confButton,plusTex,(GUIStyle)"side_button") && touchCooldownTime<0f)
				{
					pSound(guiClickSound);
					touchCooldownTime=0.3f;
					bInfo.bTiles[currentTileSelected].baseB.selectionCostMul+=1;
				}
						
				confButton.x=buildCompRect.x-confButton.width;
				if(bInfo.bTiles[currentTileSelected].baseB.selectionCostMul>1 &&
				   GUI.Button(confButton,minusTex,(GUIStyle)"side_button") && touchCooldownTime<0f)
				{
					pSound(guiClickSound);
					touchCooldownTime=0.3f;
					bInfo.bTiles[currentTileSelected].baseB.selectionCostMul-=1;
				}
							
				for(int i=0;i<bInfo.bTiles[currentTileSelected].baseB.sTemplates[displayShipTemplate].cost.Length ;i++)
				{
					GUI.DrawTexture(resRect,bInfo.bTiles[currentTileSelected].baseB.sTemplates[displayShipTemplate].cost[i].iconTex);
					resRect.x+=1.2f*resRect.width;

					float tmpCostValue=bInfo.bTiles[currentTileSelected].baseB.sTemplates[displayShipTemplate].cost[i].resValue;
					tmpCostValue*=bInfo.bTiles[currentTileSelected].baseB.selectionCostMul;
					GUI.Box( valueRect,bInfo.bTiles[currentTileSelected].baseB.sTemplates[displayShipTemplate].getParsedValue(tmpCostValue),(GUIStyle)"plain_text");
					valueRect.x+=1.2f*resRect.width;
				}
			}
			else if(displayBuildConfirmation==2)
			{
				if(bInfo.currTransferShip)
				{
				        GUI.Label(buildCompRect,"Transfer resources");
				        
				        // Half of each resource column's spare width becomes the gap, so the
				        // toggles spread evenly across the panel.
				        float biggestDelta=0.5f*(buildCompRect.width/LevelB.numResTypes-resRect.width);
				
				        for(int i=0;i<bInfo.bResources.Length;i++)
				        {
					        bInfo.resToggle[i]=GUI.Toggle(resRect,bInfo.resToggle[i],bInfo.bResources[i].iconTex);
					        resRect.x+=resRect.width+biggestDelta;

					        // The shown amount is the planet's stock capped at the ship's cargo
					        // size; untoggled resources show 0.
					        float tmpResSelection=bInfo.bResources[i].resValue;
					        if(tmpResSelection>bInfo.currTransferShip.shipTempl.cargoSize)
					        {
					                tmpResSelection=bInfo.currTransferShip.shipTempl.cargoSize;
					        }
					        if(bInfo.resToggle[i])
					        {
					                GUI.Box(valueRect,bInfo.getParsedValue(tmpResSelection),(GUIStyle)"plain_text");
					        }
					        else
					        {
					                GUI.Box(valueRect,"0",(GUIStyle)"plain_text");
					        }
					        valueRect.x+=resRect.width+biggestDelta;
				        }
				}
				else
				{
				        displayBuildConfirmation=-1;
				        return false;
				}
			}
			else if(displayBuildConfirmation==3)		//destroy building
			{
				if(currentTileSelected>-1)
				{
				        if(bInfo.bTiles[currentTileSelected].baseB==null || bInfo.bTiles[currentTileSelected].baseB.stInfo.isDead)
				        {
				                currentTileSelected=-1;
				                displayBuildConfirmation=-1;
				                return false;
				        }
					GUI.Label(buildCompRect,coreConfirmation+bInfo.bTiles[currentTileSelected].baseB.bTemplate.buildingName+" ?");
				}
			}
			else if(displayBuildConfirmation==4) 	//exit
			{
				GUI.Label(buildCompRect,"Exiting level.\nAre you sure?");
			}
			else if(displayBuildConfirmation==5) 	//multi ship transfer
			{
				// Multi-ship transfer: the plus button stops at the docked count and the minus at
				// 1. If the held ship is gone, the selection is cleared with a cancel sound.
				if(currSelectedShip)
				{
				        GUI.Label(buildCompRect,coreConfirmation+currSelectedShip.shipTempl.sName+", "+multiShipSelecion.ToString()+"x");
				
				        Rect multiselect=buildCompRect;
				        multiselect.width=0.2f*buildCompRect.width;
				        multiselect.height=1.6f*multiselect.width;
				        multiselect.x=buildCompRect.x+buildCompRect.width;
				        multiselect.y=buildCompRect.y+0.5f*buildCompRect.height-0.5f*multiselect.height;
				
					if(!overGUI && Event.current!=null &&
					    (multiselect.Contains(lastInputScreenHitInverted)))
					{
						overGUI=true;
					}
				        if(multiShipSelecion<possibleShipSelection &&
						GUI.Button(multiselect,plusTex,(GUIStyle)"side_button") && touchCooldownTime<0f)
				        {
					        pSound(guiClickSound);
					        touchCooldownTime=0.3f;
					        multiShipSelecion++;
				        }
				        multiselect.x=buildCompRect.x-multiselect.width;
					if(!overGUI && Event.current!=null &&
					    (multiselect.Contains(lastInputScreenHitInverted)))
					{
						overGUI=true;
					}
				        if(multiShipSelecion>1 &&
						GUI.Button(multiselect,minusTex,(GUIStyle)"side_button") && touchCooldownTime<0f)
				        {
					        pSound(guiClickSound);
					        touchCooldownTime=0.3f;
					        multiShipSelecion--;
				        }
				
				        GUI.DrawTexture(resRect,currSelectedShip.shipTempl.iconTex);
				}
				else
			        {
				        displayBuildConfirmation=-1;
					possibleShipSelection=0;
					multiShipSelecion=0;

					currSelectedShip=null;	//to prevent sending ships to destination
					currSelectedDetailedShipId=-1;
				        pSound(guiCancelSound);
				        return false;
			        }
			}
			else if(displayBuildConfirmation==6 && currSelectedDetailedShipId>-1)
			{
				// Without a selected building the level and max level default to 1.
				float tmpBuildBuildingLevel=1f;
				float tmpBuildMaxLevel=1f;
				
				if(currentTileSelected>-1 && bInfo && bInfo.bTiles[currentTileSelected] && bInfo.bTiles[currentTileSelected].baseB)
				{
					tmpBuildBuildingLevel=bInfo.bTiles[currentTileSelected].baseB.level;
					tmpBuildMaxLevel=bInfo.bTiles[currentTileSelected].baseB.getMaxLevel();
				}
				
				float shipHp=generalShipTemplate[currSelectedDetailedShipId].maxHp;

				// Hp grows once per building level by its own square root. maxHp 100 at level 2
				// gives 100+10 = 110, then 110+10.49, shown as "120 HP".
				for(int i=0;i<tmpBuildBuildingLevel;i++)
				{
					shipHp+=Mathf.Sqrt(shipHp);
				}

				buildCompRect.y-=0.2f*buildCompRect.height;
			        buildCompRect.height*=1.2f;
				buildCompRect.width*=1.25f;
			        GUI.Label(buildCompRect,generalShipTemplate[currSelectedDetailedShipId].sName+" lvl ["+tmpBuildBuildingLevel.ToString("#0")+"]  |  "+shipHp.ToString("#0")+" HP");
			        
				// Bars, icons and value texts are laid out from the upgrade rects, moved into the
				// enlarged panel.
				Rect progressBarsTemplates=guiR[(int)gR.UPGRADE_BARS_ACT];
				resRect=guiR[(int)gR.UPGRADE_ICONS_IMG];
			        resRect.x=buildCompRect.x+0.02f*buildCompRect.width;
				resRect.y=buildCompRect.y+0.25f*buildCompRect.height;
				
				progressBarsTemplates.x=resRect.x+resRect.width;
				progressBarsTemplates.y=resRect.y+0.5f*progressBarsTemplates.height;
				
				Rect unitValueDescTemplates=resRect;
				unitValueDescTemplates.width=buildCompRect.width-progressBarsTemplates.width-resRect.width;
				unitValueDescTemplates.x=progressBarsTemplates.x+1.02f*progressBarsTemplates.width;
				unitValueDescTemplates.y-=0.5f*progressBarsTemplates.height;
				
			        if(generalShipTemplate[currSelectedDetailedShipId].wTemplate!=null)
			        {
				        for(int i=0;i<iconsPowerUp.Length;i++)
				        {
				                float tmpProg=generalShipTemplate[currSelectedDetailedShipId].wTemplate.mUpgradeStat[i].currProgess/100f;
				                float newTmpProg=generalShipTemplate[currSelectedDetailedShipId].wTemplate.mUpgradeStat[i].nextLevelProgressAdd/100f;
				                
				                GUI.DrawTexture(progressBarsTemplates,hpBckgTex);
				                GUI.DrawTexture(resRect,iconsPowerUp[i]);
				                resRect.y+=resRect.height;
				                
				                drawUpgradeBars(tmpProg,newTmpProg,progressBarsTemplates);
				                
				                progressBarsTemplates.y+=1.8f*progressBarsTemplates.height;
				                
				      		// Each weapon stat row gets a value line: damage, range, speed and
				      		// projectiles in that order.
				      		if(i==0)
				      		{
				                        GUI.Box(unitValueDescTemplates,"Damage: "+(generalShipTemplate[currSelectedDetailedShipId].wTemplate.weaponMaxDamage*generalShipTemplate[currSelectedDetailedShipId].wTemplate.mUpgradeStat[0].currProgess*generalShipTemplate[currSelectedDetailedShipId].wTemplate.numProjectiles ).ToString("#0")+" GJ",(GUIStyle)"plain_text");
				      		}
				      		if(i==1)
				      		{
				                        GUI.Box(unitValueDescTemplates,"Range: "+(generalShipTemplate[currSelectedDetailedShipId].wTemplate.weaponMaxRange*generalShipTemplate[currSelectedDetailedShipId].wTemplate.mUpgradeStat[1].currProgess).ToString("#0")+" km",(GUIStyle)"plain_text");
				      		}
				      		if(i==2)
				      		{
				                        GUI.Box(unitValueDescTemplates,"Speed: "+(generalShipTemplate[currSelectedDetailedShipId].shipSpeed*100000f*tmpProg).ToString("#0")+" km/h",(GUIStyle)"plain_text");
				      		}
				      		if(i==3)
				      		{
				      		        GUI.Box(unitValueDescTemplates,"Projectiles: "+(generalShipTemplate[currSelectedDetailedShipId].wTemplate.maxNumProjectiles*generalShipTemplate[currSelectedDetailedShipId].wTemplate.mUpgradeStat[3].currProgess/100f).ToString("#0")+"x",(GUIStyle)"plain_text");
				      		}
				      		
				      		unitValueDescTemplates.y+=resRect.height;
				        }
			        }
			        else
			        {
			                // Ships without a weapon show a speed bar plus a capacity bar when
			                // they carry cargo. Their upgrade segment shows only below the max
			                // level. Capacity doubles per level: cargo 50 at level 3 reads 400.
			                float progMaxLevel=tmpBuildBuildingLevel/tmpBuildMaxLevel;
			                float newProgMaxLevel=(tmpBuildBuildingLevel+1)/tmpBuildMaxLevel;
			                
			                int tmpMaxBars=1;
			                if(generalShipTemplate[currSelectedDetailedShipId].cargoSize>0)
			                {
			                        tmpMaxBars=2;
			                }
			                
			                for(int i=0;i<tmpMaxBars;i++)
			                {
				                GUI.DrawTexture(progressBarsTemplates,hpBckgTex);
				                if(i==0)
				                {
				                        GUI.DrawTexture(resRect,iconsPowerUp[2]);
				                }
				                else if(i==1)
				                {
				                        GUI.DrawTexture(resRect,generalPowerUpTex);
				                }
				                resRect.y+=resRect.height;

				                if(tmpBuildBuildingLevel<tmpBuildMaxLevel)
				                {
				                        drawUpgradeBars(progMaxLevel,newProgMaxLevel,progressBarsTemplates);
				                }
				                
				                progressBarsTemplates.y+=1.8f*progressBarsTemplates.height;
				                if(i==0)
				                {
				                        GUI.Box(unitValueDescTemplates,"Speed: "+(generalShipTemplate[currSelectedDetailedShipId].shipSpeed*10000f*progMaxLevel).ToString("#0")+" km/h",(GUIStyle)"plain_text");
				                }
				                if(i==1)
				                {
				                        GUI.Box(unitValueDescTemplates,"Capacity: "+(generalShipTemplate[currSelectedDetailedShipId].cargoSize*Mathf.Pow(2,tmpBuildBuildingLevel)).ToString("#0")+" cargo",(GUIStyle)"plain_text");
				                }
				                unitValueDescTemplates.y+=resRect.height;
			                }
			        }
			}
				
			// The cancel area is claimed before the button moves right to become ok.
			if(!overGUI)
			{
				if(Event.current!=null && confYesButton.Contains(lastInputScreenHitInverted))
				{
					overGUI=true;
				}
			}


			// The ship detail dialog has no cancel button; its ok closes it.
			if(displayBuildConfirmation!=6)
			{
		                if(GUI.Button(confYesButton,"cancel"))
		                {
					displayBuildConfirmation=-1;
					
					possibleShipSelection=0;
					multiShipSelecion=0;

				        currSelectedShip=null;	//to prevent sending ships to destination
				        currSelectedDetailedShipId=-1;
				        singleTouchCooldown=0.2f;
        				pSound(guiCancelSound);
					return false;
				}
			}
				
        		confYesButton.x=buildCompRect.x+buildCompRect.width-1.1f*confYesButton.width;

			if(!overGUI && Event.current!=null && confYesButton.Contains(lastInputScreenHitInverted))
			{
				overGUI=true;
			}

			if(GUI.Button(confYesButton,"ok"))
			{
				if(displayBuildConfirmation==0)
				{
				        if(bInfo.spawnBuilding(currentNewBuildingTemplateSelected,currentTileSelected,1))
				        {
	        				pSound(guiConfirmSound);
	        		        }
	        		        else
	        		        {
				                pSound(guiErrorSound);
	        		        }
					currentNewBuildingTemplateSelected=-1;
				}
				else if(displayBuildConfirmation==1)
				{
				        // Orbit check for spawning: if occupied slots plus the order size reach
				        // the maximum, a log entry is written and the order is clamped to the free
				        // slots. It then spawns if above 0, else resets to 1. With 8 slots, 6
				        // occupied and an order of 3, the order becomes 2.
				        int checkIfAllOccupied=0;
					for(int i=0;i<bInfo.bodyDockedShips.Length;i++)
					{
					        if(bInfo.bodyDockedShips[i]!=null)
					        {
					                checkIfAllOccupied++;
					        }
					}

					bool orbitFull=false;
					if(checkIfAllOccupied+bInfo.bTiles[currentTileSelected].baseB.selectionCostMul>=bInfo.maxNumOfDockedShips)
					{
				        	pSound(guiErrorSound);
						orbitFull=true;
        					lLog.addToLog("Orbit space available: "+bInfo.maxNumOfDockedShips,iconShipsTex,true);
					        bInfo.bTiles[currentTileSelected].baseB.selectionCostMul=Mathf.Clamp(bInfo.bTiles[currentTileSelected].baseB.selectionCostMul,0,bInfo.maxNumOfDockedShips-checkIfAllOccupied);
					}

					if( orbitFull )
					{
						if(bInfo.bTiles[currentTileSelected].baseB.selectionCostMul>0)
				                bInfo.spawnShip(currentTileSelected,displayShipTemplate);
						else bInfo.bTiles[currentTileSelected].baseB.selectionCostMul=1; //no orbit space: no order
					}
	        			else if( bInfo.spawnShip(currentTileSelected,displayShipTemplate) )
	        			{
	        				pSound(guiConfirmSound);
	        			}
	        			else
	        			{
				        	pSound(guiErrorSound);
	        			}
				}
				else if(displayBuildConfirmation==2)
				{
					if(bInfo.currTransferShip)
					{
					        // Each toggled resource moves up to the transfer ship's cargo size
					        // into its cargo. If any moved, that ship becomes the held ship and
					        // the planet view closes, so the next tap picks its destination. With
					        // cargo 100 and 60 in stock, all 60 move.
					        bool anySelected=false;
					        for(int i=0;i<bInfo.bResources.Length;i++)
					        {
						        if(bInfo.resToggle[i])
						        {
						                anySelected=true;	//means that there is no need for error sound
						                float tmpResSelection=bInfo.currTransferShip.shipTempl.cargoSize;
						                
						                if(tmpResSelection<bInfo.bResources[i].resValue)
						                {
						                        bInfo.currTransferShip.shipTempl.cargo[i].resValue+=tmpResSelection;
						                        bInfo.bResources[i].resValue-=tmpResSelection;
						                }
						                else
						                {
						                        bInfo.currTransferShip.shipTempl.cargo[i].resValue+=bInfo.bResources[i].resValue;
						                        bInfo.bResources[i].resValue=0;
						                }
						        }
					        }
	        				if(anySelected)
	        				{
	        					pSound(guiClickSound);
						        currSelectedShip=bInfo.currTransferShip;
						        exitPlanetView(true);
	        				}
	        				else
	        				{
				        		pSound(guiErrorSound);
				        	}
					}
				}
				else if(displayBuildConfirmation==3)
				{
	        			pSound(guiConfirmSound);
					// Destroying removes the building, plays the large explosion, recomputes the
					// defense line and clears the tile selection.
					bInfo.bTiles[currentTileSelected].delBuilding();
					p_expSound(1,1f);
					bInfo.setDefenseLinePoints();
					bInfo.deselectAllTiles();
					
					currentTileSelected=-1;
				}
				else if(displayBuildConfirmation==4)
				{
					// Leaving the level saves "won" as -1 before loading the main menu.
					PlayerPrefs.SetInt("won",-1);
        				PlayerPrefs.Save();
					Application.LoadLevel("mainmenu");
				}
				else if(displayBuildConfirmation==5)
				{
					if(tut && !(tut.finished) && tut.currItemInd==10)
					{
						tut.readyToProgress=true;
					}
				}
				else if(displayBuildConfirmation==6)
				{
				        pSound(guiConfirmSound);
				        currSelectedDetailedShipId=-1;
				}
				
			        // Every ok closes the dialog and adds a short tap lockout.
			        singleTouchCooldown=0.2f;
				displayBuildConfirmation=-1;
			}

				
			if(tut && !(tut.finished) && tut.currItemInd==9 && Mathf.Sin(Time.realtimeSinceStartup*5)>-0.3f)
			{
			        GUI.DrawTexture(confYesButton,tut.pointerTex);
			}
			return true;	//true if confirmation window exists
		}
		return false;	//false if confirmation window doesent exist
	}
	
	/// <summary>
	/// Each weapon upgrade stat below the given level gets one addProgress call per call of this
	/// method, whatever the gap to that level.
	/// </summary>
	public void upgradeGeneralShipTemplates( int level )
	{
	        for(int i=0;i<generalShipTemplate.Length;i++)
	        {
	                if(generalShipTemplate[i].wTemplate!=null)
	                {
		                for(int j=0;j<generalShipTemplate[i].wTemplate.mUpgradeStat.Length;j++)
		                {
			                if(generalShipTemplate[i].wTemplate.mUpgradeStat[j].level<level)
			                {
			                        generalShipTemplate[i].wTemplate.mUpgradeStat[j].addProgress();
			                }
		                }
	                }
	        }
	}

	/// <summary>
	/// For a full-screen body with its view timer below zero, starts a 0.4 s fade to black. For a
	/// body not yet full screen whose timer is still positive, marks it full screen, clears the
	/// overlay and calls disableBodyView at once. Tile and dialog state are always cleared, and the
	/// body is deselected when asked.
	/// </summary>
	public void exitPlanetView(bool deselectBI)
	{
		if(bInfo)
		{
		        if(bInfo.isFullScrn)
		        {
			        if(bInfo.bodyViewDelayTimer<0f)
			        {
					bInfo.bodyViewDelayTimer=0.4f;
					cFade.StartFade(Color.black,0.4f);
		                }
		        }
		        else
		        {
		                if(bInfo.bodyViewDelayTimer>0f)
		                {
			                //no delay
					bInfo.isFullScrn=true;
					cFade.SetScreenOverlayColor(transparentFade);
					bInfo.disableBodyView();
		                }
		        }
		}
		currentTileSelected=-1;
		
		displayBuildConfirmation=-1;
		
		if(deselectBI)
		{
			deselectBody();
		}
	}

	/// <summary>
	/// Opens the planet view only while the level runs, the body's view timer is below zero and the
	/// body is not marked for destruction. It starts zoom state 3, a 0.4 s fade and the timer.
	/// </summary>
	private void enterPlanetView()
	{
	        if(lAi.levelStatus==0 && bInfo.bodyViewDelayTimer<0f && !(bInfo.markedForDestruction ) )
	        {
	        	cameraStatus=3;
			cFade.StartFade(Color.black,0.4f);
			bInfo.bodyViewDelayTimer=0.4f;
	     	}
	}

	public void addFx_Ring(Vector3 pos,Quaternion rot,float size)
	{
	   	// The loaded prefab's start size is set before instancing, scaled by field of view: size 1
	   	// at fov 35 gives 6.5, wider views give larger rings.
	   	ringFX.GetComponent<ParticleSystem>().startSize=size*6.5f*cam.fov/35f;
	        Instantiate(ringFX,pos,rot);
	}
	
	public void addFx_PlanetDestr(float pSize,Vector3 pos)
	{
	        GameObject fx=(GameObject)Instantiate(blastFX,pos,Quaternion.identity);
	   	// The blast's configured start size is multiplied by the body size.
	   	fx.GetComponent<ParticleSystem>().startSize*=pSize;
	}

	/// <summary>
	/// Finds what the pending tap hit among planets not destroyed, enemy spawn points, nuclear-bomb
	/// ships and debris. It keeps up to four candidates within the hit radius, which is scaled by
	/// 70/fov, so at fov 35 it doubles. It stores the closest as lastInputHit, or as the held bomb
	/// ship, and returns true.
	/// </summary>
	private bool checkBodyHit()
	{
		if(cFade.finishedFade)
		{
			bool gotShip=false;
		
			GameObject[] planets=lAi.getPlanets();
			
			// Tutorial step 1 accepts only the player's own planets and takes the first in range.
			if(tut && tut.currItemInd==1 )
			{
			        for(int i=0;i<planets.Length;i++)
			        {
					Vector3 tmpSpace=lastInputScreenHit-cam.WorldToScreenPoint(planets[i].transform.position);
			        	if(tmpSpace.sqrMagnitude<(bodyHitScreenRange*70f/cam.fieldOfView) && planets[i].GetComponent<bodyInfo>().bodyOwner==1)
		              		{
						lastInputHit=planets[i];
						pSound(guiClickSound);
						return true;
		      			}
			        }
			        return false;
			}
			
			int closestObj=0;
			for(int i=0;i<planets.Length;i++)
			{
				Vector3 tmpSpace=lastInputScreenHit-cam.WorldToScreenPoint(planets[i].transform.position);
				float tmpSqDist=tmpSpace.sqrMagnitude;
		        	if(tmpSqDist<(bodyHitScreenRange*70f/cam.fieldOfView) && planets[i].GetComponent<bodyInfo>().bodyOwner!=-2)
		              	{
					// Candidates fill slots in category order. Once all four slots are full, the
					// current category's loop stops, and the following categories find no room
					// either.
					if(bodyInputHits.Length>closestObj)
					{
					        bodyInputHits[closestObj]=planets[i];
					        bodyInputDists[closestObj]=tmpSqDist;
					        closestObj++;
		      			}
		      			else
		      			{
		      			        break;
		      			}
		      		}
			}
			if(lAi.enemySpawnPoint!=null)
			{
				for(int i=0;i<lAi.enemySpawnPoint.Length;i++)
				{
					if(lAi.enemySpawnPoint[i]!=null)
					{
		        			Vector3 tmpSpaceE=lastInputScreenHit-cam.WorldToScreenPoint(lAi.enemySpawnPoint[i].transform.position);
		        			float tmpSqDist=tmpSpaceE.sqrMagnitude;
		        			if(tmpSqDist<(bodyHitScreenRange*70f/cam.fieldOfView))
		        			{
					                if(bodyInputHits.Length>closestObj)
					                {
					                        bodyInputHits[closestObj]=lAi.enemySpawnPoint[i];
					                        bodyInputDists[closestObj]=tmpSqDist;
					                        closestObj++;
					            	}
					            	else
					            	{
					            	        break;
					            	}
			        		}
			        	}
				}
			}
			
			gFreeSpaceShips=GameObject.FindGameObjectsWithTag("Player");
			if(gFreeSpaceShips!=null)
			{
				for(int i=0;i<gFreeSpaceShips.Length;i++)
				{
					if(gFreeSpaceShips[i])
					{
						shipInfo tmpInfo=gFreeSpaceShips[i].GetComponent<shipInfo>();
						// Only ships whose template is a nuclear bomb are selectable in open
						// space; gotShip records that one was added.
						if(tmpInfo && tmpInfo.shipTempl.sType==ship.nuclear_bomb)
						{
							Vector3 tmpSpaceE=lastInputScreenHit-cam.WorldToScreenPoint(gFreeSpaceShips[i].transform.position);
							
							float tmpSqDist=tmpSpaceE.sqrMagnitude;
							if(tmpSqDist<(bodyHitScreenRange*70f/cam.fieldOfView))
							{
								if(bodyInputHits.Length>closestObj)
								{
								        bodyInputHits[closestObj]=gFreeSpaceShips[i];
								        bodyInputDists[closestObj]=tmpSqDist;
								        closestObj++;
								        gotShip=true;
            							}
            							else
            							{
            							        break;
            							}
            						}
            					}
					}
				}
			}

			for(int i=0;i<gDebris.Length;i++)
			{
				if(gDebris[i])
				{
					float tmpSqDist=(lastInputScreenHit-cam.WorldToScreenPoint(gDebris[i].transform.position)).sqrMagnitude;
					if(tmpSqDist<(bodyHitScreenRange*70f/cam.fieldOfView))
					{
						if(bodyInputHits.Length>closestObj)
						{
						        bodyInputHits[closestObj]=gDebris[i];
						        bodyInputDists[closestObj]=tmpSqDist;
						        closestObj++;
            					}
            					else
            					{
            					        break;
            					}
    					}
				}
			}

			// Moves closestObj to the slot with the smallest stored distance below
			// closestDistToHit, which clearHitsCache resets to 100000.
			for(int i=0;i<bodyInputHits.Length;i++)
			{
				if(closestDistToHit>bodyInputDists[i])
				{
					closestDistToHit=bodyInputDists[i];
					closestObj=i;
				}
			}

			if(closestObj<bodyInputHits.Length && bodyInputHits[closestObj]!=null)
			{
				// A ship is taken as the held bomb ship only if a bomb ship was among the
				// candidates; any other winner becomes lastInputHit.
				if(gotShip && bodyInputHits[closestObj].GetComponent<shipInfo>())
				{
					currSelectedFreeSpaceShip=bodyInputHits[closestObj].GetComponent<shipInfo>();
				}
				else
				{
					lastInputHit=bodyInputHits[closestObj];
				}
				
				clearHitsCache();
				pSound(guiClickSound);
				return true;
			}
			clearHitsCache();
			return false;	
		}
		return false;
	}
	
	private void clearHitsCache()
	{
		// Empties all four candidate slots so the next tap starts fresh.
		for(int i=0;i<bodyInputDists.Length;i++)
		{
		        bodyInputHits[i]=null;
		        bodyInputDists[i]=100000f;
			closestDistToHit=100000f;
		}
	}
	
	/// <summary>
	/// On an own body, selects the first unfrozen tile whose center, projected through the planet
	/// view camera, lies within the building hit radius of the tap. It then lays out that tile's
	/// menu rects and returns its index. A miss deselects all tiles and returns -1, and so does a
	/// body not owned by the player.
	/// </summary>
	private int checkBuildingHit()
	{
		if(bInfo.bodyOwner==1)
		{
			for(int i=0;i<bInfo.bTiles.Length;i++)
			{
				if(!bInfo.bTiles[i].isFrozen)
				{
					Vector3 tileCenterScreen=lastInputScreenHit-viewCam.WorldToScreenPoint(bInfo.bTiles[i].baseGO.transform.position);
					if(tileCenterScreen.sqrMagnitude<buildingHitScreenRange)	//just some simple distance check
					{
						lastInputHit=bInfo.bTiles[i].baseGO;
						bInfo.deselectAllTiles();
						bInfo.bTiles[i].selectTile();
			        		setRects(i);
						
						touchCooldownTime=0.2f;
						
						singleTouchCooldown=0.2f;
						
						pSound(guiClickSound);
						
						return i;
					}
				}
			}
			if(bInfo)
			{
			        bInfo.deselectAllTiles();
			}
		}
		return -1;
	}
}
