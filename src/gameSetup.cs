/*
 * Runs the game's front end: an intro sequence, main menu, settings, credits, end-of-game and hall
 * of fame screens, and a galaxy map for choosing levels, with research and upgrade-shop summaries.
 * Start loads assets and PlayerPrefs, lays a colourable, clickable copy over the scene's map and
 * picks the first screen from the exitedFromLevel key. Buttons set nextStatusScreen and start a
 * fade to black; OnGUI commits the switch and runs its setup only once cameraFade reports
 * finishedFade. Node state in mapProgress mirrors the galaxy_map keys, setupSelectableNeighbours
 * derives selectable nodes from won ones, and Update drives timers, colours and the shared
 * selectionCooldown.
 */
using UnityEngine;

public class gameSetup : MonoBehaviour {

	/// <summary>
	/// Assigned in the inspector; Start replaces fonts and paddings on the styles it looks up by
	/// name and on customStyles[0], so every one of those style names must exist in this skin.
	/// </summary>
	public GUISkin mySkin;

	
	private cameraFade cFade;
	private Camera cam;
	/// <summary>
	/// Captured once in Start from the main camera; all rects and GUITexture scales derive from
	/// these, so a later resolution change is not picked up.
	/// </summary>
	private float scrnWidth, scrnHeight;
	private Rect fullScrnRect;
	/// <summary>
	/// Base layouts computed once in Start; OnGUI copies them into locals (Rect is a value type)
	/// and offsets the copies, so the bases never drift between frames.
	/// </summary>
	private Rect mainMenuRect, buttonRect, sideButtonRect, baseMapDescriptionRect, baseCreditsRect;

	/// <summary>
	/// Backgrounds for the end-of-game screen, chosen by the sign of gameDifficulty: negative easy,
	/// zero normal, positive hard.
	/// </summary>
	public Texture finishedEasyBackgroundScreen;
	public Texture finishedNormalBackgroundScreen;
	public Texture finishedHardBackgroundScreen;

	private float conqueredStats;
	private float finalGameScore;
	private string finalGameScoreStr = string.Empty;
	private string playerNameStr= "Player1";

	/// <summary>
	/// Read from PlayerPrefs and set to 1 by bakeScoreIntoHall; non-zero both reveals the Hall of
	/// fame menu button and makes Start load the saved names and scores.
	/// </summary>
	private int hallOfFameDiscovered=0;

	/// <summary>
	/// Three-slot leaderboard with slot 0 highest; these defaults stay until Start finds a saved
	/// non-zero score for a slot, and bakeScoreIntoHall shifts entries down when a new score ranks.
	/// </summary>
	private string bestPlayerName0="Beat me!";
	private string bestPlayerName1="Beat me!";
	private string bestPlayerName2="Beat me!";

	private float bestPlayerScore0=200f;
	private float bestPlayerScore1=120f;
	private float bestPlayerScore2=60f;

	/// <summary>
	/// Decides whether the main menu draws Resume game; refreshed from the count of won map nodes
	/// whenever the menus re-check saved progress.
	/// </summary>
	private bool savedProgressFound=false;
	/// <summary>
	/// Current and requested screen as gameStatusScreens values; a differing pair means a switch is
	/// pending, which OnGUI commits only after the running fade completes.
	/// </summary>
	private int gameStatusScreen = (int)gameStatusScreens.cp_logo,nextStatusScreen=(int)gameStatusScreens.cp_logo;
	
	// level selection
	private int mapProgressReplayIndex=-1;
	/// <summary>
	/// Per-node state indexed like mapSelMR: 1 counts as won and is drawn green, 2 is written by
	/// setEnemyGameProgress and drawn red, 3 marks the node currently selected (memory only;
	/// deselectMap restores it from PlayerPrefs), and 0 is none of these.
	/// </summary>
	private int[] mapProgress;
	
	private GameObject mapGO;
	private GameObject mapSelGO;
	private MeshRenderer[] mapMR;
	private MeshRenderer[] mapSelMR;
	private bool isMapSelected = false;
	private bool firstTimeRun = false;

	/// <summary>
	/// Countdown timers in seconds, one per map node, research item and shop upgrade; Update
	/// decrements positive entries and acts on them, so zero or below means idle.
	/// </summary>
	private float[] mapFxTriggers;
	private float[] researchFxTriggers;
	private float[] shopFxTriggers;

	/// <summary>
	/// Starts at 2 so no button or tap registers during the first two seconds; Update counts it
	/// down past zero, most handlers require it to be negative, and they reset it to 0.2 or 0.3
	/// after acting.
	/// </summary>
	private float selectionCooldown=2f;

	// level description
	private int levelToStart = -1;
	/// <summary>
	/// Difficulty of the chosen level as levelDifficulty/65, set by setMapPages; it scales the bar
	/// width and picks the bar colour in the level panel.
	/// </summary>
	private float localMapDifficulty=0.03f;
	private string currentLevelPageName;


	public Texture[] discoverShipsTex;
	public Texture[] discoverBuildingsTex;

	
	/// <summary>
	/// Per-node selectability: 1 makes the node visible and pulsing in Update, -1 is the reset
	/// value from setupSelectableNeighbours, and the replay prompt writes 0 to stop the pulse on a
	/// won node.
	/// </summary>
	private int[] activeMapNeighborhsProgress;

	private RaycastHit hit;
	private Ray ray;
	
	/// <summary>
	/// Set when a tap falls inside the level description panel so checkMapHit skips the ray cast
	/// under it.
	/// </summary>
	private bool overGUI=false;
	private Vector2 lastInputScrnHit = Vector2.zero;
	
	private int currentPageSelected = 0;
	private string currentPageLevelDescription;
	private Texture currentPageLevelTexture;
	
	/// <summary>
	/// Number of right-arrow presses on the current level's pages; Start appears once it reaches
	/// the page count minus one, and cancelling resets it.
	/// </summary>
	private int pagesReadCount=0;
	public Texture circleTexture,circleInsTexture;
	public Texture menuRightArrow,menuLeftArrow;

	// end of level display
	public Texture gameFinishedBackgroundScreen;
	private GUITexture startScreen;
	private GUITexture startScreenOverlay;
	private GUITexture menuBackgroundScreen;
	private GUITexture menuBackgroundScreenOverlay;
	
	private Rect backgroundsRect;
	
	// gui player settings
	public bool soundsOn=true,musicOn=true;
	public bool gfxQuality = true;
	private Texture hpBckgTex;
	private Texture hpFillTex;
	private Texture progFillTex;
	private Texture neutralFillTex;
	private Texture enemyHpFillTex;
	private Texture shieldFillTex;

	private Texture levelDescTex;
	private Texture mainESPTex;
	private Texture mainPlayerTex;
	private Rect mainESPRect;
	private Rect mainPlayerRect;

	/// <summary>
	/// When true, selectMap lets any node start regardless of progress; only setupFullProgress sets
	/// it.
	/// </summary>
	private bool fullProgress=false;

	/// <summary>
	/// Seconds for the standard fade to black before a screen switch and for the fade back after
	/// it.
	/// </summary>
	private float stdFadeTime = 0.5f;
	private int gameDifficulty;
	
	/// <summary>
	/// One-hot mirror of gameDifficulty for the settings toggles; saveGameSettings converts it back
	/// to -1, 0 or 1.
	/// </summary>
	private bool easy,normal,hard;
	
	/// <summary>
	/// Music volume during the fade-out after Start is pressed; Update subtracts deltaTime and
	/// clamps it into the AudioSource volume, so the music is silent after one second.
	/// </summary>
	private float fadeOutAmbient=1f;
	// variables used for gui sounds.
	private AudioSource guiSounds;
	private AudioClip guiConfirmSound;
	private AudioClip guiCancelSound;
	private AudioClip guiSelectSound;
	private AudioClip guiErrorSound;
	private AudioClip guiCompleteSound;
	/// <summary>
	/// Set when leaving the end-of-game screen so the score is written into the hall only on the
	/// hall-to-menu switch that follows, not on visits from the main menu.
	/// </summary>
	private bool bakeHall=false;

	private GameObject fxLevelUp;
	
	// beginning (cp) screen
	private Texture cp_logo;
	private Rect cpRect;
	private Texture2D blackTex;
	/// <summary>
	/// Seconds left on the starting screen; set to 5 when it appears and counted down in Update,
	/// which also uses it to fade in the overlay.
	/// </summary>
	private float gameStartingScreenTimer=0.0f;
	private Texture buttonActive;
	
	// variables used for ambient sounds.
	private AudioSource ambientMusicAS;
	private AudioClip ambientMusicC;
	private bool startFadeOutAmbient=false;
	
	
	// research
	private GUITexture researchSummaryTex;
	private GUITexture[] researchDoneTex;
	private GUITexture[] researchIconTex;
	public Vector2[] researchDonePos;
	public bool[] researchDone;
	// upgrades
	private GUITexture shopSummaryTex;
	private GUITexture[] shopUpgradesGlowTex;
	private GUITexture[] shopUpgradesIconTex;
	public Vector2[] shopUpgradesPos;
	public bool[] shopUpgrades;
	public Texture[] shopIconsTex;
	public int[] shopUpgradesCost;
	public string[] shopUpgradesDesc;
	/// <summary>
	/// Which dialog overlays the shop or research screen: 0 none, 1 buy confirmation, 2 already
	/// upgraded, 3 shop help, 4 research help.
	/// </summary>
	private int displayConfirmation = 0;
	/// <summary>
	/// Shop upgrade picked by the last tap read in Update; indexes shopUpgradesDesc,
	/// shopUpgradesCost and shopUpgrades while dialog 1 or 2 is open.
	/// </summary>
	private int buyingIndex=-1;
	private Rect confirmationRect;
	/// <summary>
	/// Spendable energy sources, loaded from starNum and capped at maxAvailabileStars, which also
	/// fixes how many star slots the shop draws.
	/// </summary>
	private int availabileStars=0,maxAvailabileStars=10;
	private GUITexture[] starShopTex;
	/// <summary>
	/// Seconds left of the star brightening effect on the shop screen; set to 2 whenever the stars
	/// are shown or change.
	/// </summary>
	private float starFxTimer=-1f;
	
	private Texture2D researchGlowTex,researchLockedTex;
	private Texture iconBonusInactive,iconBonusActive;


	/// <summary>
	/// Map drag speed, kept within 0.5 to 5 by Start and by the settings slider, and stored under
	/// panSensitivity.
	/// </summary>
	private float panSensitivity=1f;

	// Use this for initialization
	void Start () {
		// Runs once: loads assets and saved settings, computes all layout from the screen size,
		// builds the selectable map copy and GUITextures, then picks the first screen from how the
		// scene was entered. The sleep timeout keeps the display from dimming while menus are
		// open.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		
		// May load as null; addFxMapProgression checks it before scheduling any particle bursts.
		fxLevelUp = (GameObject)Resources.Load("fxLevelUp", typeof(GameObject));
		
		// Separate AudioSources for GUI clicks and ambient music, so pSound swapping the clip
		// never interrupts the music.
		guiSounds = gameObject.AddComponent<AudioSource>();
		guiConfirmSound= (AudioClip)Resources.Load("gui_button_click_set2_2", typeof(AudioClip));
		guiCancelSound= (AudioClip)Resources.Load("gui_cancel_2", typeof(AudioClip));
		guiSelectSound= (AudioClip)Resources.Load("gui_cancel", typeof(AudioClip));
		guiErrorSound= (AudioClip)Resources.Load("gui_error", typeof(AudioClip));
		
		
		guiCompleteSound = (AudioClip)Resources.Load("level_win", typeof(AudioClip));
		
		hpBckgTex = (Texture)Resources.Load("gui_hpbar_big", typeof(Texture));
		hpFillTex = (Texture)Resources.Load("gui_hpbar_fill", typeof(Texture));
		progFillTex = (Texture)Resources.Load("gui_progbar_fill", typeof(Texture));
		neutralFillTex = (Texture)Resources.Load("gui_neutralbar_fill", typeof(Texture));
		enemyHpFillTex = (Texture)Resources.Load("gui_hpbar_enemy_fill", typeof(Texture));
		shieldFillTex = (Texture)Resources.Load("gui_shieldbar_fill", typeof(Texture));
		
		levelDescTex = (Texture)Resources.Load("level_desc_label", typeof(Texture));
		mainESPTex = (Texture)Resources.Load("icon_en_sp", typeof(Texture));
		mainPlayerTex = (Texture)Resources.Load("icon_sh_lr", typeof(Texture));
		buttonActive = (Texture)Resources.Load("update_rate_it_active", typeof(Texture));	
		
		iconBonusInactive = (Texture)Resources.Load("icon_bonus_inactive", typeof(Texture));
		iconBonusActive = (Texture)Resources.Load("icon_bonus", typeof(Texture));
	
		ambientMusicAS = gameObject.AddComponent<AudioSource>();
		// Picks one of two ambient tracks with even odds each time the scene starts.
		if(Random.Range(0f,1f) > 0.5f)
		{
			ambientMusicC = (AudioClip)Resources.Load("the_descent", typeof(AudioClip));
		}else{	
			ambientMusicC = (AudioClip)Resources.Load("tidal_circuit", typeof(AudioClip));
		}

		
		cp_logo = (Texture)Resources.Load("cp_logo", typeof(Texture));
		// A 1x1 black texture that GUI.DrawTexture stretches to blank the whole screen behind the
		// logo and the loading label.
		blackTex = new Texture2D(1,1);
		blackTex.SetPixel(0,0,Color.black);
		blackTex.Apply();
		
		
		// GetInt returns 0 for a missing key, so a first launch keeps the default leaderboard.
		hallOfFameDiscovered = PlayerPrefs.GetInt("hallOfFameDiscovered");
		
		float valT;
		if(hallOfFameDiscovered != 0)
		{
			
			valT = PlayerPrefs.GetFloat("bestPlayerScore0");
			// A stored zero is treated as no entry, so the default name and score stay in that
			// slot.
			if(valT != 0)
			{
				bestPlayerScore0 = valT;
				bestPlayerName0 = PlayerPrefs.GetString("bestPlayerName0");
			}
			
			valT = PlayerPrefs.GetFloat("bestPlayerScore1");
			if(valT != 0)
			{
				bestPlayerScore1 = valT;
				bestPlayerName1 = PlayerPrefs.GetString("bestPlayerName1");
			}
			
			valT = PlayerPrefs.GetFloat("bestPlayerScore2");
			if(valT != 0)
			{
				bestPlayerScore2 = valT;
				bestPlayerName2 = PlayerPrefs.GetString("bestPlayerName2");
			}
		}
	 
			
			
		// A missing key reads as 0, is raised to the 0.5 minimum and written back, so the first
		// run stores a usable value.
		panSensitivity = PlayerPrefs.GetFloat("panSensitivity");
		if(panSensitivity < 0.5f)
		{
			panSensitivity = 0.5f;
			PlayerPrefs.SetFloat("panSensitivity",0.5f);
		}
		if(panSensitivity > 5f)
		{
			panSensitivity = 5f;
			PlayerPrefs.SetFloat("panSensitivity",5f);
		}
		
		// difficulty (0 - normal; 1 - hard; negative values - easy)
		gameDifficulty = PlayerPrefs.GetInt("gameDifficulty");
		// Any value other than -1, 0 or 1 only logs, leaving all three flags false;
		// saveGameSettings then keeps gameDifficulty unchanged.
		if(gameDifficulty==0)
		{
			easy=false;
			normal=true;
			hard=false;

		}else if(gameDifficulty==1)
		{
			easy=false;
			normal=false;
			hard=true;
		}else if(gameDifficulty==-1)
		{
			easy=true	;
			normal=false;
			hard=false;
		}else{
			Debug.Log("game difficulty setup failed");
		}

		
		// Stored inverted: 0 means on, so a missing key, which reads as 0, leaves sounds on.
		// musicOn and gfxQuality below use the same convention.
		if(PlayerPrefs.GetInt("soundsOn") == 0)
		{
			soundsOn = true;
		}else {
			soundsOn = false;
		}
		
		if(PlayerPrefs.GetInt("musicOn") == 0)
		{
			musicOn = true;
		}else{
			musicOn = false;
		}
			
		if(PlayerPrefs.GetInt("gfxQuality") == 0)
		{
			gfxQuality = true;
		}else {
			gfxQuality = false;
		}
	 
		// cameraFade on the main camera gates every screen switch through finishedFade; starting
		// from black and fading to transparent over 2 seconds gives the intro fade-in.
		cam = Camera.mainCamera;
		cFade = cam.GetComponent<cameraFade>();	
		cFade.SetScreenOverlayColor(Color.black);
		cFade.StartFade(new Color(0f,0f,0f,0f),2f);

		
		scrnWidth = cam.GetScreenWidth();
		scrnHeight = cam.GetScreenHeight();
	
		fullScrnRect = new Rect(0,0,scrnWidth,scrnHeight);
		
		
		
		// Main menu column: 35% of the screen width with a fixed 2.76:4 aspect, centred below. On
		// 1280x720 that is 448 by about 649 pixels at x=416, y≈35.
		mainMenuRect = fullScrnRect;
		mainMenuRect.width = 0.35f*scrnWidth;
		mainMenuRect.height = 4*mainMenuRect.width/2.76f;
		
		// Square whose side is the longer screen edge, centred, so backgrounds keep their aspect
		// and overflow the shorter edge; on 1280x720 it is 1280x1280 at y=-280.
		backgroundsRect = new Rect(fullScrnRect);	
		if(fullScrnRect.width > fullScrnRect.height)
		{
			backgroundsRect.height = backgroundsRect.width;
		}else{
			backgroundsRect.width = backgroundsRect.height;
		}
		
		backgroundsRect.x = 0.5f*fullScrnRect.width - 0.5f*backgroundsRect.width;
		backgroundsRect.y = 0.5f*fullScrnRect.height - 0.5f*backgroundsRect.height;
		
		// Logo is 40% of that square, inset by a tenth of its own size from the bottom-right
		// corner: 512x512 at x=716.8, y=156.8 on 1280x720.
		cpRect = new Rect(backgroundsRect);
		cpRect.width*=0.4f;
		cpRect.height*=0.4f;
		
		cpRect.x = fullScrnRect.width - 1.1f*cpRect.width;
		cpRect.y = fullScrnRect.height - 1.1f*cpRect.height;
		
		
		mainMenuRect.x = 0.5f*(scrnWidth-mainMenuRect.width);
		mainMenuRect.y =  0.5f*(scrnHeight-mainMenuRect.height);
		
		// Standard and side button sizes as screen fractions; only their widths and heights
		// matter, since OnGUI repositions every copy.
		buttonRect = new Rect(10,10,0.13f*fullScrnRect.width,0.145f*fullScrnRect.height);
		sideButtonRect = new Rect(10,10,0.09f*fullScrnRect.width,0.25f*fullScrnRect.height);
		
		// Level description panel: 85% of the screen with a 7.5% margin on each side, so it is
		// centred.
		baseMapDescriptionRect = fullScrnRect; 	
		baseMapDescriptionRect.width *= 0.85f;
		baseMapDescriptionRect.height *= 0.85f;
		baseMapDescriptionRect.x = 0.075f*fullScrnRect.width;
		baseMapDescriptionRect.y = 0.075f*fullScrnRect.height;
		
		// Credits box is 75% of the description panel, re-centred on the screen.
		baseCreditsRect = baseMapDescriptionRect;
		baseCreditsRect.width *= 0.75f;
		baseCreditsRect.height *= 0.75f;
		
		baseCreditsRect.y = 0.5f*scrnHeight - 0.5f*baseCreditsRect.height;
		baseCreditsRect.x = 0.5f*scrnWidth - 0.5f*baseCreditsRect.width;
		
		
		// Shop and research dialogs: 55% by 50% of the screen, centred.
		confirmationRect = fullScrnRect;
		confirmationRect.width *= 0.55f;
		confirmationRect.height *= 0.5f;
		confirmationRect.x = 0.5f*scrnWidth - 0.5f*confirmationRect.width;
		confirmationRect.y = 0.5f*scrnHeight - 0.5f*confirmationRect.height;
		

		// Right padding is 7% of the screen width, 89 pixels on a 1280-wide screen after int
		// truncation.
		mySkin.customStyles[0].padding.right = (int)(0.07f*fullScrnRect.width);
		
		
		lastInputScrnHit=Vector2.zero;
		// The scene map stays as the visible base; a second instance of the same resource is
		// placed on it at the same transform and used for colouring, highlighting and hit testing.
		// Code indexes mapMR and mapSelMR with the same node index, so both must list their child
		// renderers in the same order.
		mapGO = GameObject.Find("galaxy_map_base");
		mapMR = mapGO.GetComponentsInChildren<MeshRenderer>();
			
			// Create another copy of map
			mapSelGO = (GameObject)Instantiate(Resources.Load("galaxy_map_base",
			                                              typeof(GameObject)));
			mapSelGO.transform.position = mapGO.transform.position;
			mapSelGO.transform.rotation = mapGO.transform.rotation;
			mapSelMR = mapSelGO.GetComponentsInChildren<MeshRenderer>();
			
		// Node arrays are sized from the copy's renderer count; node i is stored under the
		// PlayerPrefs key galaxy_map(i+1).
		mapProgress = new int[mapSelMR.Length];
		mapFxTriggers = new float[mapSelMR.Length];
		for (int i = 0;i<mapProgress.Length;i++)
		{
			mapProgress[i] = 0; // 0: lose; 1: won; 2: attack; 3: selected
			mapFxTriggers[i] = 0f;
		}
		
		// -1 keeps the research and shop fade timers idle until the summary screens schedule them.
		researchFxTriggers = new float[researchDone.Length];
		for (int i = 0;i<researchFxTriggers.Length;i++)
		{
			researchFxTriggers[i] = -1f;
		}
		shopFxTriggers = new float[shopUpgrades.Length];
		for (int i = 0;i<shopFxTriggers.Length;i++)
		{
			shopFxTriggers[i] = -1f;
		}
		
		
		// -1 leaves every node unselectable until setupSelectableNeighbours runs.
		activeMapNeighborhsProgress = new int[mapSelMR.Length];
				
		for (int i = 0;i<activeMapNeighborhsProgress.Length;i++)
		{
			activeMapNeighborhsProgress[i] = -1;
		}
		
		
		// Marker icons are squares of 20% of the screen height; they are placed over the
		// final_level_icon and player_level_icon scene objects when those exist, and otherwise
		// stay at the top-left origin.
		mainESPRect = new Rect(0,0,0.0f,0.0f);
		mainESPRect.width = 0.2f*scrnHeight;
		mainESPRect.height = mainESPRect.width;
		
		// Must run after researchDone and shopUpgrades are assigned and before clearGameProgress,
		// whose refresh calls update the GUITextures created here.
		setupResearchGUITextures();
		
		
		GameObject icon = GameObject.Find("final_level_icon");
		Vector3 iconPos;
		if(icon)
		{
			// WorldToScreenPoint has its origin at the bottom-left while GUI rects start at the
			// top-left, hence the y flip.
			iconPos = cam.WorldToScreenPoint(icon.transform.position);
			mainESPRect.x = iconPos.x;
			mainESPRect.y = scrnHeight - iconPos.y;
		}
		
		mainPlayerRect = new Rect(mainESPRect);
		GameObject icon2 = GameObject.Find("player_level_icon");
		Vector3 iconPos2;
		if(icon2)
		{
			iconPos2 = cam.WorldToScreenPoint(icon2.transform.position);
			mainPlayerRect.x = iconPos2.x;
			mainPlayerRect.y = scrnHeight - iconPos2.y;
		}
		
		// Each selection copy gets a collider for checkMapHit's ray cast and the shared selection
		// material; reading renderer.material later returns a per-renderer instance, so setting
		// _EmisColor colours one node only.
		for (int i = 0;i<mapSelMR.Length;i++)
		{
			mapSelMR[i].gameObject.AddComponent<MeshCollider>();
			
			mapSelMR[i].material = (Material)Resources.Load("mapSelectionMat", typeof(Material));
		}
		

		
		
		// Non-zero when the scene was entered from a level; read once and reset to 0 with an
		// immediate Save, so a later plain launch is treated as fresh.
		int exitedFromLevelIndex = PlayerPrefs.GetInt("exitedFromLevel");
		PlayerPrefs.SetInt("exitedFromLevel",0);
		PlayerPrefs.Save();
		
		
		
		// Besides the count, this reloads mapProgress from PlayerPrefs, which the branches below
		// rely on.
		int savedProgressInd = checkPlayerSavedProgress();
		
		// Passed straight to showMap, so the map renderers start visible only when arriving from a
		// level; on the other paths the map stays hidden until show_map is entered.
		bool dontFadePlanetsForArrival=false;	 
	
		// Fresh launch: with won nodes the intro runs and Resume game becomes available; with
		// none, progress is wiped, enemy nodes reseeded and only the first node offered.
		if(exitedFromLevelIndex==0)
		{
			if(savedProgressInd > 0) // progress exists
			{
				savedProgressFound = true;
				
			}else {
				savedProgressFound = false;
				clearGameProgress();
				setEnemyGameProgress();
				
				setupSelectableNeighbours(true);
					
			}
		}else
		{
			// Exit code 1 with no won nodes resets progress and skips the intro straight to the
			// main menu; exit code 1 with wins falls through to the last branch like any other
			// level.
			if(exitedFromLevelIndex==1 && savedProgressInd <= 0)
			{
				clearGameProgress();
				setEnemyGameProgress();
				setupSelectableNeighbours(true);
				
				gameStatusScreen = (int)gameStatusScreens.main_menu;
				nextStatusScreen = (int)gameStatusScreens.main_menu;
				
				
			}else if(exitedFromLevelIndex==21) // the very very end of the game
			{
				// Percentage of nodes won, e.g. 18 of 24 renderers gives 75, shown as 75.0% on the
				// end screen.
				conqueredStats = 100f*((float)checkPlayerSavedProgress()/(float)mapMR.Length);
				
				finalGameScore = PlayerPrefs.GetFloat("score");
				
				finalGameScoreStr = getParsedValue(finalGameScore);

				
				
				nextStatusScreen = (int)gameStatusScreens.completed_game;
				gameStatusScreen = (int)gameStatusScreens.completed_game;
				
			
			}else // comming from some level
			{
				// Any other exit code returns straight to the map with neighbours recomputed and
				// win and enemy bursts scheduled, skipping the logo and menu.
				savedProgressFound = true;
				gameStatusScreen = (int)gameStatusScreens.show_map;
				nextStatusScreen = (int)gameStatusScreens.show_map;
				setupSelectableNeighbours(false);
				dontFadePlanetsForArrival=true;
				
				addFxMapProgression();
				
			}
			
			PlayerPrefs.SetInt("exitedFromLevel",0);	
		}
			
		
		
		// Full-screen GUITextures: placed at the viewport centre and scaled vertically by the
		// aspect ratio so the images fill the width and overflow the height. All start disabled
		// and are toggled by the screen switches.
		GameObject startScreenGO=new GameObject();
		Texture2D startScreenTex = (Texture2D)Resources.Load("starting_screen",typeof(Texture2D));
		startScreen = startScreenGO.AddComponent<GUITexture>();
		startScreen.texture = startScreenTex; 
		startScreen.enabled=false;
		
		startScreen.transform.position = new Vector3(0.5f,0.5f,0f);
		startScreen.transform.localScale = new Vector3(1f,scrnWidth/scrnHeight,1f);
		
		
		GameObject startScreenOverlayGO=new GameObject();
		Texture2D startScreenOverlayTex = (Texture2D)Resources.Load("starting_screen_overlay",typeof(Texture2D));
		startScreenOverlay = startScreenOverlayGO.AddComponent<GUITexture>();
		startScreenOverlay.texture = startScreenOverlayTex; 
		startScreenOverlay.enabled=false;
		
		// Overlays sit at z 100, in front of their z 0 base image, and Update tints them to
		// animate them.
		startScreenOverlay.transform.position = new Vector3(0.5f,0.5f,100f);
		startScreenOverlay.transform.localScale = new Vector3(1f,scrnWidth/scrnHeight,1f);
		
		GameObject menuGO=new GameObject();
		Texture2D menuTex = (Texture2D)Resources.Load("menu_background",typeof(Texture2D));
		menuBackgroundScreen = menuGO.AddComponent<GUITexture>();
		menuBackgroundScreen.texture = menuTex; 
		menuBackgroundScreen.enabled=false;
		
		menuBackgroundScreen.transform.position = new Vector3(0.5f,0.5f,0f);
		menuBackgroundScreen.transform.localScale = new Vector3(1f,scrnWidth/scrnHeight,1f);
		
		GameObject menuGOO=new GameObject();
		Texture2D menuTexO = (Texture2D)Resources.Load("menu_background_overlay",typeof(Texture2D));
		menuBackgroundScreenOverlay = menuGOO.AddComponent<GUITexture>();
		menuBackgroundScreenOverlay.texture = menuTexO; 
		menuBackgroundScreenOverlay.enabled=false;
		
		menuBackgroundScreenOverlay.transform.position = new Vector3(0.5f,0.5f,100f);
		menuBackgroundScreenOverlay.transform.localScale = new Vector3(1f,scrnWidth/scrnHeight,1f);
		
				// load fonts
		Font f,fb;
		// Font tiers by screen height: above 1400, 950, 630 and 480, else the smallest. A
		// 720-pixel screen gets the XL pair; exactly 480 gets the N pair.
		if(scrnHeight>1400)
		{
			f = (Font)Resources.Load("descXXXL",typeof(Font));
			fb = (Font)Resources.Load("buttonXXXL",typeof(Font));
		}else if(scrnHeight>950)
		{
			f = (Font)Resources.Load("descXXL",typeof(Font));
			fb = (Font)Resources.Load("buttonXXL",typeof(Font));
		}else if(scrnHeight>630)
		{
			f = (Font)Resources.Load("descXL",typeof(Font));
			fb = (Font)Resources.Load("buttonXL",typeof(Font));
		}else if(scrnHeight>480)
		{
			f = (Font)Resources.Load("descL",typeof(Font));
			fb = (Font)Resources.Load("buttonL",typeof(Font));
		}else{
			f = (Font)Resources.Load("descN",typeof(Font));
			fb = (Font)Resources.Load("buttonN",typeof(Font));
		}
		
		// load gui skins
		mySkin.font = fb;
		// f is the descriptive font for boxes, labels and text fields, fb the button font; each
		// style below gets one of the two.
		mySkin.GetStyle("box").font = f;
		mySkin.GetStyle("label").font = f;
		mySkin.GetStyle("textfield").font = f;
		
		mySkin.GetStyle("box_horiz").font = f;// level desc
		mySkin.GetStyle("plain_text").font = f; // level desc text
		mySkin.GetStyle("plain_middle_up_text").font = fb;
		mySkin.GetStyle("box_horiz_res").font = fb; // shop texts
		
		
		mySkin.GetStyle("button_clean").font = fb; // menu texts
		mySkin.GetStyle("menu_horiz").font = fb; // menu right texts
		mySkin.GetStyle("no_pad").font = fb;
		mySkin.GetStyle("upgrade_box").font = fb;

		mySkin.GetStyle("plain_right_pad").font = fb;
		mySkin.GetStyle("side_button").font = fb;
		mySkin.GetStyle("planet_box").font = fb;

		mySkin.GetStyle("log_label").font = f;
		mySkin.GetStyle("score_label").font = f;

		// KILO MEGA GIGA
		mySkin.GetStyle("box_horiz_1k").font = f; 
		mySkin.GetStyle("box_horiz_1m").font = f; 
		mySkin.GetStyle("box_horiz_1g").font = f; 

		mySkin.GetStyle("box_horiz_txt").font = f; 
		mySkin.GetStyle("textarea_large").font = f; 
		mySkin.GetStyle("score_hall").font = fb; 
		
		mySkin.GetStyle("plain_bold").font = fb;
		
		
		
		// Slider thumb width is 4% of the screen width.
		mySkin.GetStyle("horizontalsliderthumb").fixedWidth = 0.04f*scrnWidth;
		
		// Text boxes get a right padding of 7% of the screen width and 0.7% on the other sides; on
		// a 1280-wide screen that is 89 and 8 pixels.
		mySkin.GetStyle("box_horiz").padding.right = (int)(0.07f*fullScrnRect.width);
		mySkin.GetStyle("box_horiz").padding.top = (int)(0.007f*fullScrnRect.width);
		mySkin.GetStyle("box_horiz").padding.bottom = (int)(0.007f*fullScrnRect.width);
		mySkin.GetStyle("box_horiz").padding.left = (int)(0.007f*fullScrnRect.width);

		mySkin.GetStyle("box_horiz_1k").padding.right = (int)(0.07f*fullScrnRect.width);
		mySkin.GetStyle("box_horiz_1k").padding.top = (int)(0.007f*fullScrnRect.width);
		mySkin.GetStyle("box_horiz_1k").padding.bottom = (int)(0.007f*fullScrnRect.width);
		mySkin.GetStyle("box_horiz_1k").padding.left = (int)(0.007f*fullScrnRect.width);
		
		mySkin.GetStyle("box_horiz_1m").padding.right = (int)(0.07f*fullScrnRect.width);
		mySkin.GetStyle("box_horiz_1m").padding.top = (int)(0.007f*fullScrnRect.width);
		mySkin.GetStyle("box_horiz_1m").padding.bottom = (int)(0.007f*fullScrnRect.width);
		mySkin.GetStyle("box_horiz_1m").padding.left = (int)(0.007f*fullScrnRect.width);
		
		mySkin.GetStyle("box_horiz_1g").padding.right = (int)(0.07f*fullScrnRect.width);
		mySkin.GetStyle("box_horiz_1g").padding.top = (int)(0.007f*fullScrnRect.width);
		mySkin.GetStyle("box_horiz_1g").padding.bottom = (int)(0.007f*fullScrnRect.width);
		mySkin.GetStyle("box_horiz_1g").padding.left = (int)(0.007f*fullScrnRect.width);

		

		mySkin.GetStyle("box_horiz_txt").padding.right = (int)(0.07f*fullScrnRect.width);
		mySkin.GetStyle("box_horiz_txt").padding.top = (int)(0.007f*fullScrnRect.width);
		mySkin.GetStyle("box_horiz_txt").padding.bottom = (int)(0.007f*fullScrnRect.width);
		mySkin.GetStyle("box_horiz_txt").padding.left = (int)(0.007f*fullScrnRect.width);
		
		
		mySkin.GetStyle("plain_text").padding.right = (int)(0.007f*fullScrnRect.width);
		mySkin.GetStyle("plain_text").padding.top = (int)(0.007f*fullScrnRect.width);
		mySkin.GetStyle("plain_text").padding.bottom = (int)(0.007f*fullScrnRect.width);
		mySkin.GetStyle("plain_text").padding.left = (int)(0.007f*fullScrnRect.width);

		

		// Needs mapProgress and activeMapNeighborhsProgress already set by the branches above,
		// since it picks node colours and visibility from them.
		showMap(dontFadePlanetsForArrival);

		// PlayOneShot plays the chosen track once without looping.
		if(musicOn)
		{
		
			ambientMusicAS.PlayOneShot(ambientMusicC);
		}
			
	}
	

	/// <summary>
	/// Plays a GUI clip on the shared GUI source when sounds are enabled; assigning a new clip
	/// restarts the source, so a second click cuts off the first sound.
	/// </summary>
	void pSound(AudioClip ac)
	{
		if(soundsOn)
		{
			guiSounds.clip = ac;
			guiSounds.Play();
		}
	}

	/// <summary>
	/// Builds every GUITexture of the research and shop summaries, each on its own new GameObject
	/// and disabled. setupResearchIcons and setupShopIcons fill researchDone and shopUpgrades first
	/// because the loops size and texture the icons from them; the closing calls assign shop icon
	/// textures and hide everything.
	/// </summary>
	void setupResearchGUITextures()
	{
		// research icons
		setupResearchIcons();
		setupShopIcons();

		
		
		
		// research backgrounds and summaries
		GameObject researchSummaryGO=new GameObject();
		Texture2D researchSummaryTex1 = (Texture2D)Resources.Load("researchSummary",typeof(Texture2D));
		researchSummaryTex = researchSummaryGO.AddComponent<GUITexture>();
		researchSummaryTex.texture = researchSummaryTex1; 
		researchSummaryTex.enabled=false;
		
		// shop backgrounds and summaries
		GameObject shopSummaryGO=new GameObject();
		Texture2D shopSummaryGOTex1 = (Texture2D)Resources.Load("shopSummary",typeof(Texture2D));
		shopSummaryTex = shopSummaryGO.AddComponent<GUITexture>();
		shopSummaryTex.texture = shopSummaryGOTex1; 
		shopSummaryTex.enabled=false;
		
		
		// research icons GUI textures
		researchDoneTex = new GUITexture[researchDone.Length];
		researchIconTex = new GUITexture[researchDone.Length];
		
		
		researchGlowTex = (Texture2D)Resources.Load("researchDone",typeof(Texture2D));
		researchLockedTex = (Texture2D)Resources.Load("researchLocked",typeof(Texture2D));
		
		// shop GUI textures
		shopUpgradesGlowTex = new GUITexture[shopUpgrades.Length];
		shopUpgradesIconTex = new GUITexture[shopUpgrades.Length];
		
		// stars
		availabileStars = PlayerPrefs.GetInt("starNum");
		
		// Stored counts above the maximum are capped in memory only; the stored value is not
		// rewritten here.
		if(availabileStars > maxAvailabileStars)
		{
			availabileStars = maxAvailabileStars;
		}
		// One slot per possible star; the first availabileStars slots show the active icon.
		starShopTex = new GUITexture[maxAvailabileStars];
		
		for (int i = 0;i<researchDoneTex.Length;i++)
		{
			// research
			GameObject researchDoneGO=new GameObject();
			researchDoneTex[i] = researchDoneGO.AddComponent<GUITexture>();
			researchDoneTex[i].texture = researchGlowTex;
			researchDoneTex[i].enabled = false;
			
		}
		
		
		
		for (int i = 0;i<researchIconTex.Length;i++)
		{
			GameObject researchDoneGO=new GameObject();
			researchIconTex[i] = researchDoneGO.AddComponent<GUITexture>();
			
			if(researchDone[i])
			{
				// Research indices 0 to 8 are ships and 9 onward buildings, the same split
				// setupResearchIcons uses; a discovered entry shows its own icon, an undiscovered
				// one the shared locked texture.
				if(i<9)
				{
					researchIconTex[i].texture = discoverShipsTex[i];
					
				}else{
					researchIconTex[i].texture = discoverBuildingsTex[i-9];
				}
			}else{
				researchIconTex[i].texture = researchLockedTex;
			}
			
			researchIconTex[i].enabled = false;
		}
		
		// shop
		for (int i = 0;i<shopUpgradesGlowTex.Length;i++)
		{
			GameObject researchDoneGO=new GameObject();
			shopUpgradesGlowTex[i] = researchDoneGO.AddComponent<GUITexture>();
			shopUpgradesGlowTex[i].texture = researchGlowTex;
			shopUpgradesGlowTex[i].enabled = false;
			
		}
		// stars
		for (int i = 0;i<starShopTex.Length;i++)
		{
			GameObject starGo=new GameObject();
			starShopTex[i] = starGo.AddComponent<GUITexture>();
			
			if(i < availabileStars)
			{
				starShopTex[i].texture = iconBonusActive;
				
			}else{
				starShopTex[i].texture = iconBonusInactive;
			}
			
			starShopTex[i].enabled = false;
		}
		
		// shop
		for (int i = 0;i<shopUpgradesIconTex.Length;i++)
		{
			GameObject researchDoneGO=new GameObject();
			shopUpgradesIconTex[i] = researchDoneGO.AddComponent<GUITexture>();
			
			
			shopUpgradesIconTex[i].enabled = false;
		}
		updateShopUpgrades();
		
		
		hideShopProgression();
		hideResearchProgression();
	}

	 /// <summary>
	 /// Runs for every GUI event. The first block commits a pending screen switch once the fade
	 /// finishes and does the enter and leave work for it; the second draws and handles input for
	 /// the current screen. Buttons change nextStatusScreen and start a fade to black rather than
	 /// switching directly, so the switch happens while the screen is dark.
	 /// </summary>
	 void OnGUI ()
	 {
		GUI.skin = mySkin;
		
		
		if(cFade.finishedFade)  // game status is changed only when full status changing transition was executed
		{
			// Intro chain: after Start's fade-in completes on the logo, fade to black over 2 s;
			// when that ends, reveal the starting screen with a 5 s timer; when the timer runs
			// out, flash white into the main menu. A non-logo screen chosen in Start skips all of
			// this.
			if(gameStatusScreen == (int)gameStatusScreens.cp_logo && nextStatusScreen == (int)gameStatusScreens.cp_logo)
			{
				nextStatusScreen = (int)gameStatusScreens.starting_screen;
				cFade.StartFade(new Color(0f,0f,0f,1f),2f);
				
				
			}else if(gameStatusScreen == (int)gameStatusScreens.cp_logo && nextStatusScreen == (int)gameStatusScreens.starting_screen)
			{
				cFade.SetScreenOverlayColor(Color.black);
				cFade.StartFade(new Color(0f,0f,0f,0f),2f);
				
				
				gameStatusScreen = nextStatusScreen;
				nextStatusScreen = (int)gameStatusScreens.main_menu;
				
				startScreen.enabled=true;
				startScreenOverlay.enabled=true;
				gameStartingScreenTimer = 5.0f;
				
			}else if(gameStatusScreen == (int)gameStatusScreens.starting_screen && nextStatusScreen == (int)gameStatusScreens.main_menu)
			{
				// Nothing happens until the earlier fade has completed; below 2.5 s left a 2.5 s
				// fade to white starts, ending around the time the timer runs out, after which a
				// white overlay fading back to clear opens the main menu.
				if(gameStartingScreenTimer < 0)
				{
					cFade.SetScreenOverlayColor(Color.white);
					cFade.StartFade(new Color(0f,0f,0f,0f),1.5f);
					gameStatusScreen = nextStatusScreen;
					
					startScreen.enabled=false;
					startScreenOverlay.enabled=false;
					
					menuBackgroundScreen.enabled=true;
					menuBackgroundScreenOverlay.enabled=true;
				}else if(gameStartingScreenTimer < 2.5f)
				{
					cFade.StartFade(new Color(1f,1f,1f,1f),2.5f);
				}
				
			}else if(gameStatusScreen != nextStatusScreen)
			{
				// The hall is rewritten only when leaving it for the main menu after the end
				// screen set bakeHall.
				if(gameStatusScreen == (int)gameStatusScreens.enter_hall_of_fame  && nextStatusScreen == (int)gameStatusScreens.main_menu && bakeHall)
				{
					bakeScoreIntoHall();
					bakeHall = false;
				}
				
				
				// Enter and leave hooks for the summary screens: their GUITextures are positioned
				// and scheduled on entry and hidden on exit, while the screen is fully black.
				if(nextStatusScreen == (int)gameStatusScreens.research_summary)
				{
					addFxResearchProgression();
				}
				
				if(gameStatusScreen == (int)gameStatusScreens.research_summary)
				{
					hideResearchProgression();
				}
			
			if(nextStatusScreen == (int)gameStatusScreens.shop_summary)
				{
					addFxShopProgression();
				}
			
				if(gameStatusScreen == (int)gameStatusScreens.shop_summary)
				{
					hideShopProgression();
				}
			
				
			// Commit the switch; the branches below do the setup for the screen that is now
			// current.
			gameStatusScreen = nextStatusScreen;
				
			
			
				// Arriving on the map recomputes selectable nodes, shows the map and schedules the
				// win and enemy particle bursts.
				if(gameStatusScreen == (int)gameStatusScreens.show_map)
				{
					menuBackgroundScreen.enabled=false;
					menuBackgroundScreenOverlay.enabled=false;
					
					setupSelectableNeighbours(false);
					showMap(true);
					
					addFxMapProgression();
					
				}else if(gameStatusScreen == (int)gameStatusScreens.main_menu) // main menu
				{
					menuBackgroundScreen.enabled=true;
					menuBackgroundScreenOverlay.enabled=true;
					showMap(false);
					
				
				}else if(gameStatusScreen == (int)gameStatusScreens.level_started)
				{
					
					// Scene names are level plus a two-digit, 1-based index: levelToStart 7 loads
					// level07, 12 loads level12.
					string levelName = "level";
					if(levelToStart < 10)
					{
						levelName+="0"+levelToStart;
					}else{
						levelName+=levelToStart;
					}
					
			
					// The overlay colour is cleared before loading, and this path also skips the
					// fade back to transparent at the end of this block.
					cFade.SetScreenOverlayColor(new Color(0f,0f,0f,0f));
					
					Application.LoadLevel(levelName);
				}else if(gameStatusScreen == (int)gameStatusScreens.quit) // quit game
				{
					Application.Quit();
				}
				
				
				// '5' is a special one, because this younger level is already loading at the background, and we fade it when level is loaded completely.
				if(gameStatusScreen != (int)gameStatusScreens.level_started)
				{
					cFade.SetScreenOverlayColor(Color.black);
					cFade.StartFade(new Color(0f,0f,0f,0f),stdFadeTime);
					
				}

				
			}
		}
		
		// Drawing and input for the current screen; starting_screen draws nothing here because its
		// images are GUITextures.
		if(gameStatusScreen==(int)gameStatusScreens.cp_logo)
		{
			GUI.DrawTexture(fullScrnRect,blackTex);
			GUI.DrawTexture(cpRect,cp_logo);
			
		// MAIN MENU	
		}else if(gameStatusScreen == (int)gameStatusScreens.starting_screen)
		{
					
			// 		nothing to display here, just a flat background
			
		}else if (gameStatusScreen == (int)gameStatusScreens.main_menu)
		{
			// Rows are 16% of the menu height with a 2% gap; the y advance after each row is
			// unconditional, so hidden Resume or Hall of fame buttons leave empty rows instead of
			// shifting the rest up.
			Rect buttonRectT = mainMenuRect;
			buttonRectT.height *= 0.16f;
			if (GUI.Button(buttonRectT, "New game","menu_horiz") && cFade.finishedFade && selectionCooldown <0)
			{
				selectionCooldown = 0.3f;
				pSound(guiSelectSound);
				
				// Re-reads progress: with won nodes the player must first confirm wiping them;
				// otherwise progress is reset at once and the map opens.
				if(checkPlayerSavedProgress() > 0)// progress exists, ask confirmation
				{
					savedProgressFound = true;
				}else{
					savedProgressFound = false;
					setupSelectableNeighbours(true);
				}
				
				if(savedProgressFound)
				{
					nextStatusScreen = (int)gameStatusScreens.are_you_sure_to_start_new_game;
					
				}else {
					clearGameProgress();
					setEnemyGameProgress();
					
					setupSelectableNeighbours(true);	
					nextStatusScreen = (int)gameStatusScreens.show_map;
					
					
				}
				
				cFade.StartFade(new Color(0f,0f,0f,1f),stdFadeTime);
				
				
			}
			
			buttonRectT.y  += buttonRectT.height +0.02f*mainMenuRect.height; 
			if(savedProgressFound && GUI.Button(buttonRectT, "Resume game","menu_horiz") && cFade.finishedFade && selectionCooldown <0)
			{
					pSound(guiSelectSound);
					nextStatusScreen = (int)gameStatusScreens.show_map;
					
					cFade.StartFade(new Color(0f,0f,0f,1f),stdFadeTime);
					
					selectionCooldown = 0.3f;
			}
			
			buttonRectT.y  += buttonRectT.height +0.02f*mainMenuRect.height; 
			if(hallOfFameDiscovered!=0 && GUI.Button(buttonRectT, "Hall of fame","menu_horiz") && selectionCooldown <0 && cFade.finishedFade)
			{
				selectionCooldown = 0.3f;
				pSound(guiConfirmSound);
				
				nextStatusScreen = (int)gameStatusScreens.enter_hall_of_fame;
				
				cFade.StartFade(new Color(0f,0f,0f,1f),stdFadeTime);
					
			
			}

			
			buttonRectT.y  += buttonRectT.height +0.02f*mainMenuRect.height; 
			
			// The fourth and fifth rows hold two buttons 48% of the menu width each, the right one
			// starting at 52%, leaving a 4% gap.
			buttonRectT.width *= 0.48f;
			
			if(GUI.Button(buttonRectT, "Settings","menu_horiz") && cFade.finishedFade && selectionCooldown <0)
			{
				selectionCooldown = 0.3f;
				pSound(guiSelectSound);
				nextStatusScreen = (int)gameStatusScreens.show_settings;
				
				cFade.StartFade(new Color(0f,0f,0f,1f),stdFadeTime);	
					
			}
			
			buttonRectT.x =  mainMenuRect.x+ 0.52f*mainMenuRect.width; 
			if(GUI.Button(buttonRectT, "Credits","menu_horiz") && cFade.finishedFade && selectionCooldown <0)
			{
				
				selectionCooldown = 0.3f;
				pSound(guiSelectSound);
				nextStatusScreen = (int)gameStatusScreens.show_credits;
				
				
				cFade.StartFade(new Color(0f,0f,0f,1f),stdFadeTime);
			}
			
			
			buttonRectT.y  += buttonRectT.height +0.02f*mainMenuRect.height; 
			buttonRectT.x =  mainMenuRect.x; 
			buttonRectT.width = 0.48f*mainMenuRect.width;
			
			// Escape is read with GetKey, so holding it keeps it true every frame; the cooldown
			// and fade checks inside limit it to one action per fade.
			if(GUI.Button(buttonRectT, "Exit","menu_horiz") || Input.GetKey(KeyCode.Escape))
			{
				if(selectionCooldown <0 && cFade.finishedFade)
				{
					pSound(guiCancelSound);
					nextStatusScreen = (int)gameStatusScreens.quit;
					
					cFade.StartFade(new Color(0f,0f,0f,1f),stdFadeTime);
					
					selectionCooldown = 0.3f;
					deselectMap();
				}
				
			}
			
			buttonRectT.x =  mainMenuRect.x+ 0.52f*mainMenuRect.width; 
			// Opens a platform-specific URL on iPhone and Android builds; on other platforms only
			// the cooldown is set.
			if(GUI.Button(buttonRectT, "Rate app","menu_horiz") || Input.GetKey(KeyCode.Escape))
			{
				if(selectionCooldown <0 && cFade.finishedFade)
				{
					
					selectionCooldown = 0.3f;
					
					
					if(Application.platform == RuntimePlatform.IPhonePlayer)
					{
						Application.OpenURL("itms-apps://ax.itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=YOUR_APP_STORE_ID");
						
					}else if(Application.platform == RuntimePlatform.Android)
					{
						Application.OpenURL("market://details?id=YOUR_PACKAGE_NAME");
					
					}
					
				}
				
			}
			
			// Draws the active highlight over the last button with texture coordinates whose u
			// offset grows by 0.05 per second of real time, so the texture scrolls across the
			// button.
			Rect buttonRectTex = buttonRectT;
			buttonRectTex.width = 1.0f;
			buttonRectTex.height = 1.0f;
			buttonRectTex.y = 0.0f;
			buttonRectTex.x = 0.0f;
			
			buttonRectTex.x += 0.05f*Time.realtimeSinceStartup;
			
			GUI.DrawTextureWithTexCoords(buttonRectT,buttonActive,buttonRectTex);
			
		}else if(gameStatusScreen == (int)gameStatusScreens.are_you_sure_to_start_new_game)
		{
			// Escape backs out to the main menu without touching progress.
			if(Input.GetKey(KeyCode.Escape) && selectionCooldown <0 && cFade.finishedFade)
			{
				
				nextStatusScreen = (int)gameStatusScreens.main_menu;
				
				cFade.StartFade(new Color(0f,0f,0f,1f),stdFadeTime);
				
				
				selectionCooldown = 0.3f;
				deselectMap();
			}
			
			
			Rect  buttonRectT = mainMenuRect;
			
			buttonRectT.width = 0.6f*scrnWidth;
			buttonRectT.y = 0.03f*scrnHeight;
			buttonRectT.x = 0.2f*scrnWidth;
			buttonRectT.height *= 0.45f;
			
			// Prompt text fills 45% of the menu height; the buttons sit inside its bottom edge, no
			// on the left and yes about 60% of the screen width further right.
			GUI.Label(buttonRectT,"You will loose your progress.\nAre you sure?");
			
			buttonRectT.y += buttonRectT.height - 1.1f*buttonRect.height;
			buttonRectT.width = buttonRect.width;
			buttonRectT.height = buttonRect.height;
			
			
			
			buttonRectT.x += 0.1f*buttonRectT.width;
			if(GUI.Button(buttonRectT,"no") && selectionCooldown <0 && cFade.finishedFade)
			{
				pSound(guiCancelSound);
				nextStatusScreen = (int)gameStatusScreens.main_menu;
				cFade.StartFade(new Color(0f,0f,0f,1f),stdFadeTime);
				
				selectionCooldown = 0.3f;
			}
			
			buttonRectT.x = buttonRectT.x+0.6f*scrnWidth - 1.2f*buttonRectT.width;
			
			// Confirmed: wipe progress, reseed enemy nodes and open the map with only the starting
			// node selectable.
			if(GUI.Button(buttonRectT,"yes") && selectionCooldown <0 && cFade.finishedFade)
			{
				selectionCooldown = 0.3f;
				pSound(guiSelectSound);
				
				clearGameProgress();
				setEnemyGameProgress();
				
				setupSelectableNeighbours(true);
				nextStatusScreen = (int)gameStatusScreens.show_map;
				cFade.StartFade(new Color(0f,0f,0f,1f),stdFadeTime);
			}
			
			
			
		}else{
	
			// Map screen: with no level chosen (levelToStart -1) it takes taps on nodes and shows
			// Back, Research and Upgrade; with a level chosen it draws the description panel
			// instead and map taps are not read.
			if(gameStatusScreen == (int)gameStatusScreens.show_map)
			{
				GUI.DrawTexture(mainESPRect,mainESPTex);
				GUI.DrawTexture(mainPlayerRect,mainPlayerTex);
				
				
				
				Vector3 mousePos = Vector3.zero;
				bool userTouched = false;
				
				// LEVEL SELECTION AREA	
				
				Rect  buttonRectT = mainMenuRect;
				buttonRectT.width = 0.6f*scrnWidth;
				buttonRectT.y = 0.03f*scrnHeight;
				buttonRectT.height *= 0.18f;
				buttonRectT.x = 0.2f*scrnWidth;
				
				
				
				
				// Prompt label, 43% of the width and centred, drawn only while nothing is
				// selected.
				Rect  labelRect = new Rect(0,0,0.43f*scrnWidth,0.1f*scrnHeight);
				labelRect.x = 0.5f*scrnWidth - 0.5f*labelRect.width;
				
				if(levelToStart == -1)
				{
					GUI.Label(labelRect,string.Empty,"log_label");
					GUI.Box(labelRect,"Choose your next battle:","plain_bold");
					
				}
				
				
				buttonRectT.width = buttonRect.width;
				buttonRectT.height = buttonRect.height;
							
				if(levelToStart>-1)
				{
					
					// levelToStart is 1-based; the mapNeighborhood data is read from the scene
					// map's renderer objects, not from the selection copy.
					mapNeighborhood currentMapNeighborhoodScript = mapMR[levelToStart-1].gameObject.GetComponent<mapNeighborhood>();
							
					Rect levelDescriptionRect; 	
					Rect baseProgressRect;
					Rect progressRect; 	
					Rect baseCircleRect;
					Rect baseCircleInsRect;
					
					Rect levelDescriptionRectLabel;
					
					levelDescriptionRect = baseMapDescriptionRect;
					
					GUI.DrawTexture(levelDescriptionRect,levelDescTex);
					
					levelDescriptionRect.x += 0.08f*levelDescriptionRect.width;
					levelDescriptionRect.y += 0.03f*levelDescriptionRect.height;
					levelDescriptionRect.width *= 0.65f;
					
					baseProgressRect = levelDescriptionRect;
					baseProgressRect.width = 0.35f*baseMapDescriptionRect.width;
					baseProgressRect.height = 0.04f*fullScrnRect.height;
					baseProgressRect.x = baseMapDescriptionRect.x + baseMapDescriptionRect.width - 1.2f*baseProgressRect.width;
					baseProgressRect.y += 0.018f*levelDescriptionRect.height;
					GUI.DrawTexture(baseProgressRect,hpBckgTex);	
					
					
					progressRect = baseProgressRect;
					// Fill width and colour follow localMapDifficulty, with thresholds 0.15, 0.3,
					// 0.5 and 0.8 choosing among five fill textures. A levelDifficulty of 13 gives
					// 0.2: a bar filled to 20% in the neutral fill, labelled Level difficulty 20%.
					progressRect.width *= localMapDifficulty;
					if(localMapDifficulty < 0.15f)
					{
						GUI.DrawTexture(progressRect,hpFillTex);
					}else if(localMapDifficulty < 0.3f)
					{
						GUI.DrawTexture(progressRect,neutralFillTex);
					}else if(localMapDifficulty < 0.5f)
					{
						GUI.DrawTexture(progressRect,shieldFillTex);
					}else if(localMapDifficulty < 0.8f)
					{
						GUI.DrawTexture(progressRect,progFillTex);
					}else{
						GUI.DrawTexture(progressRect,enemyHpFillTex);
					}
					

         			
					
					Rect moveInfoRect = sideButtonRect;
					
					moveInfoRect.y = 0.2f *baseMapDescriptionRect.height + baseMapDescriptionRect.y;
					moveInfoRect.x = scrnWidth - 1.5f*buttonRectT.width;
					
				   	// The page arrow is shown only for levels with more than one description page.
				   	if(currentMapNeighborhoodScript.currentLevelPageDescription.Length > 1)
					{
						if(GUI.Button(moveInfoRect,menuRightArrow,"side_button") && selectionCooldown <0 && cFade.finishedFade)
						{
							selectionCooldown = 0.3f;
							pSound(guiSelectSound);
							
							
							
							// Pages cycle: from the last page the arrow wraps to the first, and
							// every press counts toward pagesReadCount, even after wrapping.
							if(currentPageSelected + 1 < currentMapNeighborhoodScript.currentLevelPageDescription.Length)
							{
								currentPageSelected++;
							}else{
								currentPageSelected = 0;
							}
							
							// setMapPages takes the 0-based node index, hence the minus one.
							setMapPages(levelToStart-1);
							pagesReadCount++;
						}
						
					}
					
					Rect currentPageLevelTextureRect = levelDescriptionRect;
					currentPageLevelTextureRect.y+= 0.4f*currentPageLevelTextureRect.height;
					currentPageLevelTextureRect.width = 0.25f*currentPageLevelTextureRect.height;
					currentPageLevelTextureRect.height = currentPageLevelTextureRect.width;
					currentPageLevelTextureRect.y= baseMapDescriptionRect.y + 0.44f*baseMapDescriptionRect.height;
					
					GUI.DrawTexture(currentPageLevelTextureRect,currentPageLevelTexture);
			
                    baseCircleRect = levelDescriptionRect;
					baseCircleRect.width=0.045f*levelDescriptionRect.width;
					baseCircleRect.height = baseCircleRect.width;
					
					// Page dots are spaced 1.2 dot widths apart, starting half the total dot width
					// left of the panel centre; the filled dot is drawn over the one at
					// currentPageSelected. With 3 pages and 20-pixel dots the row starts 30 pixels
					// left of centre and the second page's dot sits 24 pixels right of that start.
					baseCircleRect.x = 0.5f*levelDescriptionRect.width + levelDescriptionRect.x - 0.5f*baseCircleRect.width*currentMapNeighborhoodScript.currentLevelPageDescription.Length;
					baseCircleRect.y= currentPageLevelTextureRect.y + currentPageLevelTextureRect.height;
					
					baseCircleInsRect = baseCircleRect;
					baseCircleInsRect.x = baseCircleInsRect.x + currentPageSelected*1.2f*baseCircleRect.width;
					
					for (int i = 0;i<currentMapNeighborhoodScript.currentLevelPageDescription.Length;i++)
					{
						GUI.DrawTexture(baseCircleRect,circleTexture);
						baseCircleRect.x += 1.2f*baseCircleRect.width;
					}
					
					GUI.DrawTexture(baseCircleInsRect,circleInsTexture);
					
					
					buttonRectT.y  = baseMapDescriptionRect.y+baseMapDescriptionRect.height -1.2f*buttonRectT.height;
					buttonRectT.x = baseMapDescriptionRect.x + baseMapDescriptionRect.width - 1.2f*buttonRect.width; 
					
					// Start stays hidden until the player has paged through: with 3 pages after 2
					// arrow presses, with a single page immediately.
					if(pagesReadCount >= ( currentMapNeighborhoodScript.currentLevelPageDescription.Length - 1) )
					{
						if(GUI.Button(buttonRectT, "Start") && selectionCooldown <0 && cFade.finishedFade)
						{
							selectionCooldown = 0.3f;
							pSound(guiConfirmSound);
							// Set directly rather than through nextStatusScreen, so the loading
							// label draws during the 1.5 s fade; when the fade ends, the switch
							// branch loads the scene for level_started.
							gameStatusScreen = (int)gameStatusScreens.entering_level;
							nextStatusScreen = (int)gameStatusScreens.level_started;
							
							cFade.StartFade(new Color(0f,0f,0f,1f),stdFadeTime+1f);
							// Starts the music fade in Update, which silences it after one second,
							// before the screen has finished darkening.
							startFadeOutAmbient = true;
				
						}
					}
					
					buttonRectT.x = baseMapDescriptionRect.x + 0.2f*buttonRectT.width; 
					if(GUI.Button(buttonRectT, "cancel") && selectionCooldown <0 && cFade.finishedFade)
					{
						selectionCooldown = 0.3f;
						
						pSound(guiCancelSound);
						overGUI = false;
						
						// Cancel and Escape both restore the node from PlayerPrefs through
						// deselectMap and reset the page state, so the next level opens on its
						// first page.
						deselectMap();
						pagesReadCount = 0;
						currentPageSelected = 0;
					}

					
					if(Input.GetKey(KeyCode.Escape) && selectionCooldown <0 && cFade.finishedFade)
					{
						selectionCooldown = 0.3f;
						deselectMap();
						pagesReadCount = 0;
						currentPageSelected = 0;
					}
					
					levelDescriptionRectLabel = baseMapDescriptionRect;
					levelDescriptionRectLabel.y  += 0.025f*baseMapDescriptionRect.height;
					levelDescriptionRectLabel.x  += 0.05f*baseMapDescriptionRect.height;
					levelDescriptionRectLabel.width  *= 0.8f;
					
					GUI.Box(levelDescriptionRectLabel,"Level difficulty "+(100f*localMapDifficulty).ToString("#0")+"%","plain_text");
					
					levelDescriptionRectLabel.y  += 0.15f*baseMapDescriptionRect.height;
					
					// Title and description come from setMapPages for the current page.
					GUI.Box(levelDescriptionRectLabel,currentLevelPageName+"\n\n"+currentPageLevelDescription,"plain_text");
					
					
				}else{
					
					// A left mouse press or a single touch that has just begun counts as one tap;
					// both keep the position in screen coordinates with a bottom-left origin.
					if (Input.GetMouseButtonDown (0) && cFade.finishedFade) 
					{
						mousePos = Input.mousePosition;
						
						lastInputScrnHit.x = mousePos.x;
						lastInputScrnHit.y = mousePos.y;
						
						userTouched=true;
					}
					
					if(Input.touchCount == 1)
					{
						Touch myTouch = Input.GetTouch(0);
					
						if(myTouch.phase == TouchPhase.Began && cFade.finishedFade)
						{
							mousePos.x = Input.GetTouch(0).position.x;
							
							mousePos.y = Input.GetTouch(0).position.y;
							lastInputScrnHit.x = mousePos.x;
							lastInputScrnHit.y = mousePos.y;
					
							userTouched=true;
							
						}
					}
					
					
					if(userTouched && selectionCooldown < 0 && cFade.finishedFade)
					{	
						
						if(levelToStart>-1 && baseMapDescriptionRect.Contains(lastInputScrnHit))
						{
							overGUI=true;
						}else{
							overGUI=false;
							// Ray cast for the tapped node; mousePos keeps the raw input position,
							// the form ScreenPointToRay expects.
							checkMapHit(mousePos);
						}
						
					}
					
					
					buttonRectT.y = scrnHeight- buttonRectT.height - 0.02f*mainMenuRect.height;
					buttonRectT.x = 0.02f*mainMenuRect.height;
					if(GUI.Button(buttonRectT, "back") || Input.GetKey(KeyCode.Escape))
					{
						if(selectionCooldown <0 && cFade.finishedFade)
						{
							pSound(guiCancelSound);
							deselectMap();
							
							// Refreshes savedProgressFound so the menu shows Resume game if
							// anything has been won.
							if(checkPlayerSavedProgress() > 0)// progress exists, ask confirmation
							{
								savedProgressFound = true;
							}else{
								savedProgressFound = false;
								
							}
					
							nextStatusScreen = (int)gameStatusScreens.main_menu;
							cFade.StartFade(new Color(0f,0f,0f,1f),stdFadeTime);
							selectionCooldown = 0.3f;
						}
						
					}
					
					
					// Research and Upgrade stack in the top-left corner, each 10% wider than a
					// standard button.
					buttonRectT.x =  0.1f*buttonRectT.width;
					buttonRectT.y = 0.1f*buttonRectT.width;
					buttonRectT.width *=1.1f;
					if(GUI.Button(buttonRectT, "Research")&& selectionCooldown <0 && cFade.finishedFade)
					{
						selectionCooldown = 0.3f;
						pSound(guiConfirmSound);
						nextStatusScreen = (int)gameStatusScreens.research_summary;
						
						cFade.StartFade(new Color(0f,0f,0f,1f),stdFadeTime);
						
						deselectMap();
						// The map is hidden now because the summaries are drawn over the scene;
						// the switch branch shows it again when returning to show_map.
						showMap(false);
					}
					
					buttonRectT.y += 1.1f*buttonRectT.height; 
					if(GUI.Button(buttonRectT, "Upgrade")&& selectionCooldown <0 && cFade.finishedFade)
					{
						selectionCooldown = 0.3f;
						pSound(guiConfirmSound);
						nextStatusScreen = (int)gameStatusScreens.shop_summary;
						
						cFade.StartFade(new Color(0f,0f,0f,1f),stdFadeTime);
						
						deselectMap();
						showMap(false);
					}
					
				}//level desc
			
			//  RESEARCH  //
			}else if(gameStatusScreen == (int)gameStatusScreens.research_summary)
			{
				// Research screen: dialog 4 is a help text; otherwise Back returns to the map and
				// the ? ? ? button opens the help.
				if(displayConfirmation == 4)
				{
					// conformation rect
					Rect  iconRect = confirmationRect;
					iconRect.width *= 0.07f;
					iconRect.height = iconRect.width;
                    iconRect.x+=0.05f*confirmationRect.width;
					iconRect.y+=0.3f*confirmationRect.height;
					
					GUI.Label(confirmationRect,"Here you can see how many structures and ships you can discover. Check out level description pages for specific details.");
					
					
					Rect  buttonRectT = buttonRect;
					buttonRectT.y = confirmationRect.y+confirmationRect.height - buttonRect.height - 0.05f*confirmationRect.width;
					buttonRectT.x = confirmationRect.x+ 0.05f*confirmationRect.width;
					
					// Either the button or Escape closes the dialog, subject to the cooldown and
					// the fade.
					if(GUI.Button(buttonRectT, "Cancel") ||  Input.GetKey(KeyCode.Escape))
					{
						if(selectionCooldown <0 && cFade.finishedFade)
						{
							pSound(guiCancelSound);
							
							
							selectionCooldown = 0.2f;
							displayConfirmation = 0;
						}
					}
					
					
					
				}else{
					
					Rect  buttonRectT = buttonRect;
					buttonRectT.y = scrnHeight- buttonRectT.height - 0.02f*mainMenuRect.height;
					buttonRectT.x = 0.02f*mainMenuRect.height;
					if(GUI.Button(buttonRectT, "back") || Input.GetKey(KeyCode.Escape))
					{
						if(selectionCooldown <0 && cFade.finishedFade)
						{
							pSound(guiCancelSound);
							nextStatusScreen = (int)gameStatusScreens.show_map;
							cFade.StartFade(new Color(0f,0f,0f,1f),stdFadeTime);
							
						}
					}
					
					
					buttonRectT.y -= 1.1f*buttonRect.height; 
					// Sits one button height above Back.
					if(GUI.Button(buttonRectT, "? ? ?") && selectionCooldown <0 && cFade.finishedFade)
					{
						displayConfirmation = 4;
					}
					
					
					
				}
			}else if(gameStatusScreen == (int)gameStatusScreens.shop_summary)
			{
				
				
				// Dialog 1: buy confirmation for buyingIndex, with one active star icon drawn per
				// unit of cost.
				if(displayConfirmation == 1)
				{
					// conformation rect
					Rect  iconRect = confirmationRect;
					iconRect.width *= 0.1f;
					iconRect.height = iconRect.width;
                    iconRect.x+=0.05f*confirmationRect.width;
					iconRect.y+=0.3f*confirmationRect.height;
					
					GUI.Label(confirmationRect,shopUpgradesDesc[buyingIndex]);
					
					for (int i = 0;i<shopUpgradesCost[buyingIndex];i++)
					{
						GUI.DrawTexture(iconRect,iconBonusActive);
						iconRect.x+= 1.05f*iconRect.width;
					}
					
					Rect  buttonRectT = buttonRect;
					
					buttonRectT.x =confirmationRect.x + confirmationRect.width- 1.1f*buttonRectT.width;
					buttonRectT.y = confirmationRect.y+confirmationRect.height - buttonRect.height - 0.05f*confirmationRect.height;
					if(GUI.Button(buttonRectT, "Upgrade")&& selectionCooldown <0 && cFade.finishedFade)
					{
						// Too few stars only plays the error sound; otherwise the cost is
						// deducted, the upgrade flagged, and shop_i and starNum saved at once.
						// With 5 stars and a cost of 3 the player keeps 2 and shop_i becomes 1.
						if(availabileStars < shopUpgradesCost[buyingIndex])
						{
							pSound(guiErrorSound);
						}else {
							availabileStars-= shopUpgradesCost[buyingIndex];
							shopUpgrades[buyingIndex] = true;
							
							PlayerPrefs.SetInt("shop_"+buyingIndex, 1);
							PlayerPrefs.SetInt("starNum", availabileStars);
							PlayerPrefs.Save();
							
							pSound(guiCompleteSound);
						}
						
						// Either way the star row and glow visuals are refreshed and the dialog
						// closes.
						updateAvailabileStars();
						updateShopUpgrades();
						
						selectionCooldown = 0.2f;
						displayConfirmation = 0;
					}
					
					buttonRectT.x = confirmationRect.x + 0.05f*confirmationRect.width;
					if(GUI.Button(buttonRectT, "Cancel") ||  Input.GetKey(KeyCode.Escape))
					{
						if(selectionCooldown <0 && cFade.finishedFade)
						{
							pSound(guiCancelSound);
							
							
							selectionCooldown = 0.2f;
							displayConfirmation = 0;
							// Refreshing the upgrades switches off the preview glow that the tap
							// in Update lit for an upgrade that is not owned.
							updateShopUpgrades();
						}
					}
				}else if(displayConfirmation == 2)
				{
					// conformation rect
					Rect  iconRect = confirmationRect;
					iconRect.width *= 0.07f;
					iconRect.height = iconRect.width;
                    iconRect.x+=0.05f*confirmationRect.width;
					iconRect.y+=0.3f*confirmationRect.height;
					
					// Dialog 2 opens when the tapped upgrade is already owned; it only shows the
					// description and a Cancel button.
					GUI.Label(confirmationRect,shopUpgradesDesc[buyingIndex]+"\n\n\nAlready upgraded!");
					
				
					
					Rect  buttonRectT = buttonRect;
					buttonRectT.y = confirmationRect.y+confirmationRect.height - buttonRect.height - 0.05f*confirmationRect.width;
					buttonRectT.x = confirmationRect.x+ 0.05f*confirmationRect.width;
					
					if(GUI.Button(buttonRectT, "Cancel") ||  Input.GetKey(KeyCode.Escape))
					{
						if(selectionCooldown <0 && cFade.finishedFade)
						{
							pSound(guiCancelSound);
							
							
							selectionCooldown = 0.2f;
							displayConfirmation = 0;
						}
					}
			
				}else if(displayConfirmation == 3)
				{
					
					Rect  cancelDescRect = confirmationRect;
					cancelDescRect.width *= 1.3f;
					cancelDescRect.height *= 1.2f;
					cancelDescRect.x = 0.5f*scrnWidth - 0.5f*cancelDescRect.width;
					cancelDescRect.y = 0.5f*scrnHeight - 0.5f*cancelDescRect.height;
					
					GUI.Label(cancelDescRect,"Here you can buy upgrades. They cost energy sources - and to get them, you can either - finish level with double resource gain, or send any ship to on asteroid that contains energy source (it glows like a star).");
					
					
					
					Rect  buttonRectT = buttonRect;
					buttonRectT.y = cancelDescRect.y+cancelDescRect.height - buttonRect.height - 0.05f*cancelDescRect.width;
					buttonRectT.x = cancelDescRect.x+ 0.05f*cancelDescRect.width;
					
					if(GUI.Button(buttonRectT, "Cancel") ||  Input.GetKey(KeyCode.Escape))
					{
						if(selectionCooldown <0 && cFade.finishedFade)
						{
							pSound(guiCancelSound);
							
							
							selectionCooldown = 0.2f;
							displayConfirmation = 0;
						}
					}
				}else{
					
					// No dialog open: Back returns to the map and ? ? ? opens the shop help; taps
					// on the upgrades themselves are read in Update, not here.
					Rect  buttonRectT = buttonRect;
					buttonRectT.y = scrnHeight- buttonRectT.height - 0.02f*mainMenuRect.height;
					buttonRectT.x = 0.02f*mainMenuRect.height;
					if(GUI.Button(buttonRectT, "back") || Input.GetKey(KeyCode.Escape))
					{
						if(selectionCooldown <0 && cFade.finishedFade)
						{
							pSound(guiCancelSound);
							nextStatusScreen = (int)gameStatusScreens.show_map;
							cFade.StartFade(new Color(0f,0f,0f,1f),stdFadeTime);
							
						}
					}
					buttonRectT.y -= 1.1f*buttonRect.height; 
					if(GUI.Button(buttonRectT, "? ? ?") && selectionCooldown <0 && cFade.finishedFade)
					{
						displayConfirmation = 3;
					}
					
				}
				
				
			
				
			}else if( (gameStatusScreen == (int)gameStatusScreens.entering_level) || (gameStatusScreen == (int)gameStatusScreens.level_started)  )
			{
				// Shown from pressing Start until the level scene replaces this one.
				Rect  loadingLabelRect = mainMenuRect;
				loadingLabelRect.width = 0.6f*scrnWidth;
				loadingLabelRect.y = 0.03f*scrnHeight;
				loadingLabelRect.height *= 0.18f;
				loadingLabelRect.x = 0.2f*scrnWidth;
				
				GUI.DrawTexture(fullScrnRect,blackTex);
				GUI.Box(loadingLabelRect,string.Empty,"log_label");
				GUI.Box(loadingLabelRect,"Deploying to system...","plain_bold");
				
			}else if(gameStatusScreen == (int)gameStatusScreens.are_you_sure_to_replay_level)
			{
				
				GUI.DrawTexture(mainESPRect,mainESPTex);
				GUI.DrawTexture(mainPlayerRect,mainPlayerTex);
				
				
				
				
				// Escape and no both put the node back as won: deselectMap reloads it and
				// recomputes neighbours, then the node is recoloured green, its pulse stopped and
				// code 1 restored over the 3 that selectMap wrote. The screen switch is immediate,
				// without a fade.
				if(Input.GetKey(KeyCode.Escape) && selectionCooldown <0 && cFade.finishedFade)
				{
					gameStatusScreen = (int)gameStatusScreens.show_map;
					nextStatusScreen = (int)gameStatusScreens.show_map;
					selectionCooldown = 0.3f;
					
					deselectMap();
					
				
					setupSelectableNeighbours(false);
					
					mapSelMR[mapProgressReplayIndex].material.SetColor("_EmisColor",Color.green);
					activeMapNeighborhsProgress[mapProgressReplayIndex] = 0;
					mapProgress[mapProgressReplayIndex] = 1;
		
					mapProgressReplayIndex = -1;
				}
				
				
				Rect  buttonRectT = mainMenuRect;
				
				buttonRectT.width = 0.6f*scrnWidth;
				buttonRectT.y = 0.03f*scrnHeight;
				buttonRectT.x = 0.2f*scrnWidth;
				buttonRectT.height *= 0.45f;
				
				GUI.Label(buttonRectT,"Do you want to play this level again?");
				
				buttonRectT.y = buttonRectT.y+buttonRectT.height - 1.15f*buttonRect.height;
				buttonRectT.width = buttonRect.width;
				buttonRectT.height = buttonRect.height;
				
				
				
				buttonRectT.x += 0.1f*buttonRectT.width;
				if(GUI.Button(buttonRectT,"no") && selectionCooldown <0 && cFade.finishedFade)
				{
					pSound(guiCancelSound);
					
					gameStatusScreen = (int)gameStatusScreens.show_map;
					nextStatusScreen = (int)gameStatusScreens.show_map;
					selectionCooldown = 0.3f;
					deselectMap();
					
				
					setupSelectableNeighbours(false);
					
					
					mapSelMR[mapProgressReplayIndex].material.SetColor("_EmisColor",Color.green);
					activeMapNeighborhsProgress[mapProgressReplayIndex] = 0;
					mapProgress[mapProgressReplayIndex] = 1;
					mapProgressReplayIndex = -1;
					
				}
				
				buttonRectT.x = buttonRectT.x+0.6f*scrnWidth - 1.2f*buttonRectT.width;
				
				// Yes restores the node the same way but keeps levelToStart, so the map screen
				// opens straight into that level's description panel and its Start button.
				if(GUI.Button(buttonRectT,"yes")&& selectionCooldown <0 && cFade.finishedFade)
				{
									
					mapSelMR[mapProgressReplayIndex].material.SetColor("_EmisColor",Color.green);
					activeMapNeighborhsProgress[mapProgressReplayIndex] = 0;
					mapProgress[mapProgressReplayIndex] = 1;
					mapProgressReplayIndex = -1;
					
					selectionCooldown = 0.3f;
					pSound(guiSelectSound);
					
					gameStatusScreen = (int)gameStatusScreens.show_map;
					nextStatusScreen = (int)gameStatusScreens.show_map;
				}
				
			
				
				
			}else if(gameStatusScreen == (int)gameStatusScreens.show_settings) // settings screen
			{
				// difficulty
				Rect buttonRectT = mainMenuRect;
				 
				// Settings rows are 14% of the menu height; each Box label is drawn above its row
				// of controls.
				buttonRectT.height *= 0.14f;
		
				GUI.Box(buttonRectT,"Difficulty: ","plain_middle_up_text");
				
				buttonRectT.y += 0.4f*buttonRectT.height;
				
				Rect buttonRectToggle = buttonRectT;
				buttonRectToggle.width *=0.333f;
                
				bool eP = easy;
				bool nP = normal;
				bool hP = hard;
				
				// Radio behaviour: a toggle that reports on makes its flag the only true one,
				// while clicking the active toggle reports off and changes nothing, so exactly one
				// stays selected.
				if(GUI.Toggle(buttonRectToggle,easy,"easy"))
				{
					easy = true;
					normal = false;
					hard=false;
				}
				
				buttonRectToggle.x += buttonRectToggle.width;
				if(GUI.Toggle(buttonRectToggle,normal,"normal"))
				{
					easy = false;
					normal = true;
					hard=false;
				}
				
				buttonRectToggle.x += buttonRectToggle.width;
				
				if(GUI.Toggle(buttonRectToggle,hard,"hard"))
				{
					easy = false;
					normal = false;
					hard=true;
				}

				// Compares with the values captured before the toggles so a click sound plays only
				// on a change.
				if(eP != easy || nP!= normal || hP!=hard)
				{
					pSound(guiSelectSound);
				}
				
				// sounds/music
				
				buttonRectT.y += 1.2f*buttonRectT.height+ 0.02f*mainMenuRect.height;
				
				Rect labelRect = buttonRectT;
				labelRect.y -= 0.25f*buttonRectT.height;
				labelRect.x -= 0.5f*buttonRectT.width + 0.034f*buttonRectT.width;
				
				GUI.Box(labelRect,"Sounds: ","plain_middle_up_text");
				
				Rect buttonRectSwitch = buttonRectT;
				buttonRectSwitch.y += 0.15f*buttonRectT.height;
				buttonRectSwitch.width *= 0.34f;
				buttonRectSwitch.x = buttonRectT.x - 0.5f*buttonRectT.width- 0.1f*buttonRectSwitch.width + buttonRectSwitch.width;
				
				bool sP = soundsOn;
				bool mP = musicOn;
				
				// An off/on pair bound to one bool through negation: each click on either toggle
				// flips soundsOn, and the two always show opposite states.
				soundsOn = !GUI.Toggle(buttonRectSwitch,!soundsOn,"off");
				buttonRectSwitch.x +=buttonRectSwitch.width;
				soundsOn = GUI.Toggle(buttonRectSwitch,soundsOn,"on");
				
				if(sP != soundsOn)
				{
					pSound(guiSelectSound);
				}
				
				labelRect.x = buttonRectSwitch.x; 
				
				buttonRectSwitch.y =labelRect.y + 0.4f*labelRect.height;
				buttonRectSwitch.x = buttonRectT.x + 0.5f*buttonRectT.width+ 0.1f*buttonRectSwitch.width;
				
				GUI.Box(labelRect,"Music: ","plain_middle_up_text");
				
				musicOn = !GUI.Toggle(buttonRectSwitch,!musicOn,"off");
				buttonRectSwitch.x +=buttonRectSwitch.width;
				musicOn = GUI.Toggle(buttonRectSwitch,musicOn,"on");
				
				if(mP != musicOn)
				{
					pSound(guiSelectSound);
					
					// Music reacts at once: Stop when turned off, replay the track from the start
					// when turned on.
					if(musicOn==false)
					{
						ambientMusicAS.Stop();
					}else{
						ambientMusicAS.PlayOneShot(ambientMusicC);
					}
				}
				//gfx
				buttonRectT.y += 1.4f*buttonRectT.height + 0.02f*mainMenuRect.height;
				
				labelRect.y = buttonRectT.y - 0.06f* mainMenuRect.height;
				labelRect.x = buttonRectT.x - 0.5f*buttonRectT.width;
				
				GUI.Box(labelRect,"Graphics: ","plain_middle_up_text");
				
				bool gp = gfxQuality;
				
				
				Rect buttonRectGfx = buttonRectT;
				buttonRectGfx.x = buttonRectT.x - 0.5f*buttonRectT.width- 0.1f*buttonRectSwitch.width + buttonRectSwitch.width;
				buttonRectGfx.height = buttonRectSwitch.height;
				buttonRectGfx.width *= 0.333f;
				
				// Same off/on pairing for graphics, with true meaning quality.
				gfxQuality = !GUI.Toggle(buttonRectGfx,!gfxQuality,"speed");
				buttonRectGfx.x +=buttonRectGfx.width;
				gfxQuality = GUI.Toggle(buttonRectGfx,gfxQuality,"quality");
				
				if(gp != gfxQuality)
				{
					pSound(guiSelectSound);
				}
				
				// drag speed
				buttonRectT.y += 1.2f*buttonRectT.height+ 0.02f*mainMenuRect.height;
				
				GUI.Box(buttonRectT,"View pan speed: "+panSensitivity.ToString("#0.0"),"plain_middle_up_text");
				
				buttonRectGfx.width = 1.25f*buttonRectT.width;
				
				
				
				buttonRectGfx.x = buttonRectT.x - 0.5f*buttonRectGfx.width + 0.5f*buttonRectT.width; 
				
				buttonRectGfx.y += 1.75f*buttonRectGfx.height;
				
				buttonRectGfx.height *= 0.5f;
				// The slider range matches the clamp applied in Start.
				panSensitivity = GUI.HorizontalSlider(buttonRectGfx,panSensitivity,0.5f,5f);
				
				// confirm
				buttonRectT.y += 1.2f*buttonRectT.height+ 0.02f*mainMenuRect.height;
				
				if(GUI.Button(buttonRectT, "confirm","menu_horiz")&& cFade.finishedFade && selectionCooldown <0)
				{
					selectionCooldown = 0.3f;
					pSound(guiConfirmSound);
					nextStatusScreen = (int)gameStatusScreens.main_menu;
					
					cFade.StartFade(new Color(0f,0f,0f,1f),stdFadeTime);
					
					
					// Confirm and Escape both persist the settings through saveGameSettings and
					// return to the main menu.
					saveGameSettings();
				}
				
				
				if(Input.GetKey(KeyCode.Escape) && selectionCooldown <0&& cFade.finishedFade)
				{
					pSound(guiConfirmSound);
					nextStatusScreen = (int)gameStatusScreens.main_menu;
					
					cFade.StartFade(new Color(0f,0f,0f,1f),stdFadeTime);

					selectionCooldown = 0.3f;
					
					deselectMap();
					
					saveGameSettings();
				}
				
				
			}else if(gameStatusScreen == (int)gameStatusScreens.completed_game) // end of game screen
			{
				
				// get texts to display
				string displayEndGame = "Congratulations! \n\nYou've wiped out hostile ships, and conquered "+conqueredStats.ToString("#.0")+"% of the galaxy.";
				
				// background screens
				if(gameDifficulty < 0)
				{
					// The end screen is reached only when Start sees exit code 21; the background
					// and the difficulty line follow the sign of gameDifficulty.
					GUI.DrawTexture(backgroundsRect,finishedEasyBackgroundScreen);
					displayEndGame+="\n\nYou've completed the game on easy difficulty.";
				}else if(gameDifficulty == 0)
				{
					GUI.DrawTexture(backgroundsRect,finishedNormalBackgroundScreen);
					displayEndGame+="\n\nYou've completed the game on normal difficulty.";
				}else if(gameDifficulty > 0)
				{
					GUI.DrawTexture(backgroundsRect,finishedHardBackgroundScreen);
					displayEndGame+="\n\nYou've completed the game on hard difficulty.";
				}
				
				displayEndGame+="\n\n\n\nYour final score is: "+finalGameScoreStr;
				

				
				// The text box is the description panel at 60% height, centred vertically, with
				// confirm in its bottom-right corner and the text inset by 10% on each side.
				Rect centerBoxRect = baseMapDescriptionRect;
				centerBoxRect.height *= 0.6f;
				centerBoxRect.y = 0.5f*fullScrnRect.height - 0.5f*centerBoxRect.height;
				GUI.DrawTexture(centerBoxRect,gameFinishedBackgroundScreen);
				
				Rect continueRect = buttonRect;
				continueRect.x = centerBoxRect.x + centerBoxRect.width - 1.25f*continueRect.width;
				continueRect.y = centerBoxRect.y + centerBoxRect.height - 1.25f*continueRect.height;
				
				centerBoxRect.x += 0.1f*centerBoxRect.width;
				centerBoxRect.y += 0.1f*centerBoxRect.height;
				centerBoxRect.width *= 0.8f;
				centerBoxRect.height *= 0.8f;
				
				GUI.Box(centerBoxRect,displayEndGame,"plain_text");
				
				if(Input.GetKey(KeyCode.Escape) || GUI.Button(continueRect, "confirm"))
				{
					if(selectionCooldown <0 && cFade.finishedFade)
					{
						
						
						selectionCooldown = 0.3f;
						
				
						pSound(guiConfirmSound);
						// Flags the score for baking when the hall is left, so the player can
						// first type a name in it.
						bakeHall = true;
						nextStatusScreen = (int)gameStatusScreens.enter_hall_of_fame;
					
						cFade.StartFade(new Color(0f,0f,0f,1f),stdFadeTime);
						
						
					}
				}
				
				
				
			}else if(gameStatusScreen == (int)gameStatusScreens.enter_hall_of_fame) // hall of fame
			{
				// Reached from the end screen or from the main menu; on a menu visit
				// finalGameScore is 0, so with positive stored scores the plain three-row listing
				// in the last branch is drawn.
				GUI.DrawTexture(backgroundsRect,finishedNormalBackgroundScreen);
				

				Rect titleRect = mainMenuRect;
				titleRect.width *= 1.3f;
		
				titleRect.height *= 0.15f;
				titleRect.x = 0.5f*scrnWidth - 0.5f*titleRect.width;
			
				GUI.Box(titleRect,string.Empty,"log_label");
				GUI.Box(titleRect,"Hall of fame:","plain_bold");
				
				
				Rect playerNameRect = titleRect;
				playerNameRect.width *= 0.65f;
				
				playerNameRect.y += 1.2f*titleRect.height;
				
				Rect playerScoreRect = playerNameRect;
				playerScoreRect.width = 0.35f*titleRect.width;
				playerScoreRect.x += playerNameRect.width;
				
				
				// The new score blinks: it is drawn while sin(15t) > -0.3, a cycle of about 0.42 s
				// in which it is hidden roughly 40% of the time.
				float scoreHighlightfactor = Mathf.Sin(15f*Time.realtimeSinceStartup);
				
				
				// Exactly three rows: the new score takes the rank it beats, with a name field in
				// that row, and the entries below move down one, matching how bakeScoreIntoHall
				// reorders them.
				if(finalGameScore > bestPlayerScore0)
				{
					playerNameStr = GUI.TextField(playerNameRect,playerNameStr);
					
					if(scoreHighlightfactor > -0.3) // lame flickering animation
					{
						GUI.Box(playerScoreRect,finalGameScoreStr,"score_hall");
					}
					
					playerScoreRect.y += playerScoreRect.height;
					playerNameRect.y += playerNameRect.height;
			
					
	
					GUI.Box(playerNameRect,bestPlayerName0,"score_hall");
					GUI.Box(playerScoreRect,getParsedValue(bestPlayerScore0),"score_hall");
					
					playerScoreRect.y += playerScoreRect.height;
					playerNameRect.y += playerNameRect.height;
		
					
					GUI.Box(playerNameRect,bestPlayerName1,"score_hall");
					GUI.Box(playerScoreRect,getParsedValue(bestPlayerScore1),"score_hall");
					
				}else if(finalGameScore > bestPlayerScore1)
				{
					GUI.Box(playerNameRect,bestPlayerName0,"score_hall");
					GUI.Box(playerScoreRect,getParsedValue(bestPlayerScore0),"score_hall");
					
					playerScoreRect.y += playerScoreRect.height;
					playerNameRect.y += playerNameRect.height;
		
			
		
					playerNameStr = GUI.TextField(playerNameRect,playerNameStr);
					
					if(scoreHighlightfactor > -0.3) // lame flickering animation
					{
						GUI.Box(playerScoreRect,finalGameScoreStr,"score_hall");
					}
					
					playerScoreRect.y += playerScoreRect.height;
					playerNameRect.y += playerNameRect.height;
		
					
					GUI.Box(playerNameRect,bestPlayerName1,"score_hall");
					GUI.Box(playerScoreRect,getParsedValue(bestPlayerScore1),"score_hall");
					
				}else if(finalGameScore > bestPlayerScore2)
				{
					GUI.Box(playerNameRect,bestPlayerName0,"score_hall");
					GUI.Box(playerScoreRect,getParsedValue(bestPlayerScore0),"score_hall");
					
					playerScoreRect.y += playerScoreRect.height;
					playerNameRect.y += playerNameRect.height;
		
					
					GUI.Box(playerNameRect,bestPlayerName1,"score_hall");
					GUI.Box(playerScoreRect,getParsedValue(bestPlayerScore1),"score_hall");
					
					playerScoreRect.y += playerScoreRect.height;
					playerNameRect.y += playerNameRect.height;					
					playerNameStr = GUI.TextField(playerNameRect,playerNameStr);
					if(scoreHighlightfactor > -0.3) // lame flickering animation
					{
						GUI.Box(playerScoreRect,finalGameScoreStr,"score_hall");
					}
					
				}else{
					GUI.Box(playerNameRect,bestPlayerName0,"score_hall");
					GUI.Box(playerScoreRect,getParsedValue(bestPlayerScore0),"score_hall");
					
					playerScoreRect.y += playerScoreRect.height;
					playerNameRect.y += playerNameRect.height;
					
					GUI.Box(playerNameRect,bestPlayerName1,"score_hall");
					GUI.Box(playerScoreRect,getParsedValue(bestPlayerScore1),"score_hall");
					
					playerScoreRect.y += playerScoreRect.height;
					playerNameRect.y += playerNameRect.height;
					
					GUI.Box(playerNameRect,bestPlayerName2,"score_hall");
					GUI.Box(playerScoreRect,getParsedValue(bestPlayerScore2),"score_hall");
				}
				
				// Names are capped at 25 characters before they can be stored.
				if(playerNameStr.Length > 25)
				{
					playerNameStr = playerNameStr.Substring(0,25);
				}
					
				Rect backRect = buttonRect;
				backRect.x = 0.3f*backRect.width;
				backRect.y = scrnHeight - 1.3f*backRect.height;
				
				if(Input.GetKey(KeyCode.Escape) || GUI.Button(backRect, "Back"))
				{
					
					if(selectionCooldown <0 && cFade.finishedFade)
					{
						selectionCooldown = 0.3f;
						pSound(guiConfirmSound);
						nextStatusScreen = (int)gameStatusScreens.main_menu;
					
					
						cFade.StartFade(new Color(0f,0f,0f,1f),stdFadeTime);
						
					}
					
				}

			}else if(gameStatusScreen == (int)gameStatusScreens.show_credits) // credits
			{
				
				// Credits text over the end-screen box image, with a Back button in the
				// bottom-left corner.
				GUI.DrawTexture(baseCreditsRect,gameFinishedBackgroundScreen);
				
				Rect textRect = baseCreditsRect;
				
				string creditsStr = "Code / Graphics / Animation / Design\nDev Team\nMusic:\nComposer One (composer-one.example)\nTidal Circuit by Composer Two at composer-two.example\nComposer Three - Planets Defense\nSounds: freesound.org:\nuser01, user02, user03, user04, user05\nuser06, user07, user08, user09, user10\nuser04, user11, user12, user13, user14\nuser15, user16\n\nver 1.09\nCopyright@Example Studio";
				 
				GUI.Box(textRect,creditsStr,"plain_bold");
				
				Rect backRect = buttonRect;
				backRect.x = 0.3f*backRect.width;
				backRect.y = scrnHeight - 1.3f*backRect.height;
				
				if(Input.GetKey(KeyCode.Escape) || GUI.Button(backRect, "Back"))
				{
					if(selectionCooldown <0 && cFade.finishedFade)
					{
						selectionCooldown = 0.3f;
						pSound(guiConfirmSound);
						nextStatusScreen = (int)gameStatusScreens.main_menu;
					
					
						cFade.StartFade(new Color(0f,0f,0f,1f),stdFadeTime);
						
					}
					
				}

			}
			
			
		}
	}
	
	/// <summary>
	/// Reads ship0 to ship15 and building0 to building10 from PlayerPrefs, any positive value
	/// counting as discovered, and maps them onto researchDone: entries 0 to 8 take ships 0 to 8,
	/// and later entries take buildings from 0 upward.
	/// </summary>
	void setupResearchIcons()
	{
		
		// make bools array
		int totalShipNumbers = 16;
		int totalBuildingNumbers = 11;
		bool[] builingOwnedP = new bool[totalBuildingNumbers];
		for (int i = 0;i<builingOwnedP.Length;i++)
		{
			builingOwnedP[i] = false;
		}
		
		bool[] shipsOwnedP = new bool[totalShipNumbers];
		for (int i = 0;i<shipsOwnedP.Length;i++)
		{
			shipsOwnedP[i] = false;
		}
		
		
		// check prefs, and modify bools
		string buildingName="";
		for (int i = 0;i<totalBuildingNumbers;i++)
		{
			buildingName = "building"+i;
			
			if(PlayerPrefs.GetInt(buildingName) > 0)
			{
				builingOwnedP[i] = true;
			}
		}
		
		string shipName="";
		for (int i = 0;i<totalShipNumbers;i++)
		{
			shipName = "ship"+i;
			
			if(PlayerPrefs.GetInt(shipName) > 0)
			{
				shipsOwnedP[i] = true;
			}
		}
		
		
		// set desc textures
		for (int i = 0;i<researchDone.Length;i++)
		{
			if(i < 9)
			{
				researchDone[i] = shipsOwnedP[i];
				
			}else{
				researchDone[i] = builingOwnedP[i-9];
			}
		}
		
	}
	
	/// <summary>
	/// Loads each upgrade's owned flag from shop_i; only a stored 1 counts as owned.
	/// </summary>
	void setupShopIcons()
	{
		string rName = "shop_";
		
		for (int i = 0;i<shopUpgrades.Length;i++)
		{	
			rName = "shop_"+i;
			if(PlayerPrefs.GetInt(rName)==1)
			{
				shopUpgrades[i] = true;
			}else{
				shopUpgrades[i] = false;
			}
		}
	}
	
	/// <summary>
	/// Schedules one burst per won node within 0 to 2 s and per code-2 node within 2.5 to 5 s, so
	/// the wins light up first; Update spawns each when its timer crosses zero. Nothing is
	/// scheduled if the fxLevelUp prefab failed to load.
	/// </summary>
	void addFxMapProgression()
	{
		if(fxLevelUp)
		{
			for (int i = 0;i<mapProgress.Length;i++)
			{
				if((mapProgress[i] == 1) ) // win
				{
					mapFxTriggers[i] = Random.Range(0f, 2.0f);
					
				}else if((mapProgress[i] == 2) ) // lose
				{
					mapFxTriggers[i] = Random.Range(2.5f, 5.0f);
				}
			}
		}
	}
	
	/// <summary>
	/// Shows the shop summary and places its icons: the background spans the width and half the
	/// aspect ratio in height, and each upgrade position, given as screen fractions with y from the
	/// top, is converted into GUITexture viewport coordinates inside it. Owned upgrades fade in
	/// within 0.5 to 1 s, others within 1 to 2 s, and the star row is laid along the top.
	/// </summary>
	void addFxShopProgression()
	{
		
		shopSummaryTex.transform.position = new Vector3(0.5f,0.5f,0f);
		shopSummaryTex.transform.localScale = new Vector3(1f,0.5f*scrnWidth/scrnHeight,0f);
		shopSummaryTex.enabled=true;
		
		Vector3 worldPos = Vector3.zero;
		
		worldPos.z = 100f;
		
		Vector3 initialPos = worldPos;
		
		initialPos.z = 1000f;
		
		
		float scale = 0.22f;
		Vector3 upgradesScale = new Vector3(scale,scale*(scrnWidth/scrnHeight),1f);
		
		
		// upgrades
		for (int i = 0;i<shopUpgrades.Length;i++)
		{
			worldPos.x = shopUpgradesPos[i].x;
			// Maps a fraction p measured from the top into the aspect-stretched frame centred on
			// 0.5, equal to 0.5 + aspect*(0.5-p); for 16:9 and p=0.25 this gives about 0.944.
			worldPos.y = (1f-shopUpgradesPos[i].y)*(scrnWidth/scrnHeight) - 0.5f*((scrnWidth/scrnHeight)-1);
			
			// Halves the distance from the centre to fit the half-height shop background: 0.944
			// becomes about 0.722.
			worldPos.y = worldPos.y - 0.5f*(worldPos.y-0.5f);
			
			
			shopUpgradesGlowTex[i].transform.position = worldPos;
			shopUpgradesGlowTex[i].transform.localScale = upgradesScale;
			
			initialPos = worldPos;
			initialPos.z = 100f;
			
			shopUpgradesIconTex[i].transform.position = initialPos;
			shopUpgradesIconTex[i].transform.localScale = 0.5f*upgradesScale;
			
			if(shopUpgrades[i])
			{
				shopFxTriggers[i] = Random.Range(0.5f, 1);
			}else{
				shopFxTriggers[i] = Random.Range(1f, 2);
			}
			
			shopUpgradesGlowTex[i].enabled=shopUpgrades[i];
			shopUpgradesIconTex[i].enabled=true;
		}
		
		// availibale stars
		Vector3 starFxPos = Vector3.zero;
		
		// Stars start near the top-left at y≈0.934, x≈0.033 and step about 0.0997 to the right, so
		// ten of them end near x=0.93.
		starFxPos.y = 1f- 0.3f*upgradesScale.x;
		starFxPos.x = 0.15f*upgradesScale.x;
		
		for (int i = 0;i<starShopTex.Length;i++)
		{
					
			starShopTex[i].transform.position = starFxPos;
			starShopTex[i].transform.localScale = 0.3f*upgradesScale;
			
			
			starFxPos.x += 1f/(maxAvailabileStars + 0.15f*upgradesScale.x);
			
			starShopTex[i].enabled = true;
		}
		
		starFxTimer = 2; 
	}
	
	/// <summary>
	/// Repaints the star row with availabileStars active icons and restarts the 2 s brightening
	/// effect.
	/// </summary>
	void updateAvailabileStars()
	{
		for (int i = 0;i<starShopTex.Length;i++)
		{
					
			if(i < availabileStars)
			{
				starShopTex[i].texture = iconBonusActive;
				
			}else{
				starShopTex[i].texture = iconBonusInactive;
			}
		}
		
		starFxTimer = 2;
	}
	
	/// <summary>
	/// Assigns each upgrade's icon, lights the glow of owned ones and reschedules the fade-in, 0.5
	/// to 1 s for owned and 1 to 2 s for the rest; shopIconsTex needs an entry for every icon slot.
	/// </summary>
	void updateShopUpgrades()
	{
		for (int i = 0;i<shopUpgradesIconTex.Length;i++)
		{
			shopUpgradesIconTex[i].texture = shopIconsTex[i];
			shopUpgradesGlowTex[i].enabled=shopUpgrades[i];			
		}
		for (int i = 0;i<shopUpgrades.Length;i++)
		{
			
			if(shopUpgrades[i])
			{
				shopFxTriggers[i] = Random.Range(0.5f, 1);
			}else{
				shopFxTriggers[i] = Random.Range(1f, 2);
			}
		}
	}
	
	/// <summary>
	/// Disables the research GUITextures and resets every icon to the locked texture; called after
	/// progress is wiped.
	/// </summary>
	void updateResearch()
	{
		
		researchSummaryTex.enabled=false;

		for (int i = 0;i<researchDone.Length;i++)
		{
			researchDoneTex[i].enabled=researchDone[i];
			researchIconTex[i].enabled=researchDone[i];
			researchIconTex[i].texture = researchLockedTex;
		}
	}
	
	/// <summary>
	/// Research counterpart of addFxShopProgression: a full-height background, positions converted
	/// with the same 0.5 + aspect*(0.5-p) mapping but without the halving, and discovered items
	/// fading in within 0.5 to 2 s before locked ones at 2.5 to 4 s.
	/// </summary>
	void addFxResearchProgression()
	{
		researchSummaryTex.transform.position = new Vector3(0.5f,0.5f,0f);
		researchSummaryTex.transform.localScale = new Vector3(1f,scrnWidth/scrnHeight,0f);
		researchSummaryTex.enabled=true;
		
		Vector3 worldPos = Vector3.zero;
		
		worldPos.z = 100f;
		
		Vector3 initialPos = worldPos;
		
		initialPos.z = 1000f;
		
		float scale = 0.22f;
		Vector3 researchScale = new Vector3(scale,scale*(scrnWidth/scrnHeight),1f);
		
		for (int i = 0;i<researchDone.Length;i++)
		{
			worldPos.x = researchDonePos[i].x;
			worldPos.y = (1f-researchDonePos[i].y)*(scrnWidth/scrnHeight) - 0.5f*((scrnWidth/scrnHeight)-1);
			
			researchDoneTex[i].transform.position = worldPos;
			researchDoneTex[i].transform.localScale = researchScale;
			
			initialPos = worldPos;
			initialPos.z = 100f;
			
			researchIconTex[i].transform.position = initialPos;
			researchIconTex[i].transform.localScale = 0.5f*researchScale;
			
			if(researchDone[i])
			{
				researchFxTriggers[i] = Random.Range(0.5f, 2);
			}else{
				researchFxTriggers[i] = Random.Range(2.5f, 4);
			}
			
			researchDoneTex[i].enabled=researchDone[i];
			researchIconTex[i].enabled=true;
		}
		
	}
	
	void hideResearchProgression()
	{
		researchSummaryTex.enabled=false;

		for (int i = 0;i<researchDone.Length;i++)
		{
			researchDoneTex[i].enabled=false;
			researchIconTex[i].enabled=false;
		}
	}
	
	void hideShopProgression()
	{
		shopSummaryTex.enabled=false;

		for (int i = 0;i<shopUpgrades.Length;i++)
		{
			shopUpgradesGlowTex[i].enabled=false;
			shopUpgradesIconTex[i].enabled=false;
		}
		for (int i = 0;i<starShopTex.Length;i++)
		{
			starShopTex[i].enabled=false;
		}

	}
	
	/// <summary>
	/// Inserts finalGameScore into the three-slot leaderboard, moving lower entries down: with 200,
	/// 120 and 60 stored, a score of 150 leaves 200, 150, 120 and drops the old 60. It then
	/// persists the hall, marks it discovered, zeroes the score and wipes game progress so the next
	/// game starts fresh.
	/// </summary>
	void bakeScoreIntoHall()
	{
		
		if(finalGameScore > bestPlayerScore0)
		{
			bestPlayerScore2 = bestPlayerScore1;
			bestPlayerScore1 = bestPlayerScore0;
			bestPlayerScore0 = finalGameScore;
			
			bestPlayerName2 = bestPlayerName1;
			bestPlayerName1 = bestPlayerName0;
			bestPlayerName0 = playerNameStr;
			
		}else if(finalGameScore > bestPlayerScore1)
		{
			bestPlayerScore2 = bestPlayerScore1;
			bestPlayerScore1= finalGameScore;
		
			bestPlayerName2 = bestPlayerName1;
			bestPlayerName1 = playerNameStr;
			
		}else if(finalGameScore > bestPlayerScore2)
		{
			bestPlayerScore2 = finalGameScore;
		
			bestPlayerName2 = playerNameStr;
		}
		
		
		
		PlayerPrefs.SetFloat("bestPlayerScore0",bestPlayerScore0);
		PlayerPrefs.SetFloat("bestPlayerScore1",bestPlayerScore1);
		PlayerPrefs.SetFloat("bestPlayerScore2",bestPlayerScore2);
		
		PlayerPrefs.SetString("bestPlayerName0",bestPlayerName0);
		PlayerPrefs.SetString("bestPlayerName1",bestPlayerName1);
		PlayerPrefs.SetString("bestPlayerName2",bestPlayerName2);
		
		PlayerPrefs.SetInt("hallOfFameDiscovered", 1);
		hallOfFameDiscovered = 1;
		
		PlayerPrefs.Save();
		
		// Zeroing keeps the same score from ranking again on later visits to the hall.
		finalGameScore = 0;
		
		clearGameProgress();
		setEnemyGameProgress();
		setupSelectableNeighbours(true);

		
	}
	
	/// <summary>
	/// Formats a number with a unit suffix: above a billion as G with two decimals, above a million
	/// as M with two, above 999.99 as k with one decimal, otherwise as an integer. 2,500,000 gives
	/// 2.50M, 1500 gives 1.5k, 42.4 gives 42 and 0 gives 0.
	/// </summary>
	public string getParsedValue(float val)
	{
		if(val > 1000000000)
		{
		
			return (val/1000000000f).ToString("#.00")+"G";
			
		}else	if(val >1000000)
		{
		
			return (val/1000000f).ToString("#.00")+"M";
		}else if(val >999.99f)
		{
			return (val/1000f).ToString("#.0")+"k";
		}
		
		return val.ToString("#0");
	
	}
	
	/// <summary>
	/// Writes the settings to PlayerPrefs with the same inverted 0-means-on convention Start reads;
	/// gameDifficulty keeps its previous value if no flag is set.
	/// </summary>
	void saveGameSettings()
	{
		if(easy)
		{
			gameDifficulty = -1;
		}else if(normal)
		{
			gameDifficulty = 0;
		}else if(hard)
		{
			gameDifficulty = 1;
		}
		
		
		
		
		PlayerPrefs.SetInt("gameDifficulty",gameDifficulty);
		
		
		
		if(soundsOn)
		{
			PlayerPrefs.SetInt("soundsOn",0);
		}else {
			PlayerPrefs.SetInt("soundsOn",1);
		}
		
		if(musicOn)
		{
			PlayerPrefs.SetInt("musicOn",0);
		}else {
			PlayerPrefs.SetInt("musicOn",1);
		}
		
		if(gfxQuality)
		{
			PlayerPrefs.SetInt("gfxQuality",0);
		}else {
			PlayerPrefs.SetInt("gfxQuality",1);
		}
		
		PlayerPrefs.SetFloat("panSensitivity",panSensitivity);
			
			
	}
	
	
	/// <summary>
	/// Per-frame animation and input: music fade, menu and intro overlay tints, map bursts, summary
	/// fades, shop taps, the cooldown countdown and the pulsing of selectable map nodes.
	/// </summary>
	void Update()
	{
		if(musicOn)
		{
			if(startFadeOutAmbient)
			{
				fadeOutAmbient-=Time.deltaTime;
				ambientMusicAS.volume=Mathf.Clamp(fadeOutAmbient,0,1);
			}
		}
		
		if(menuBackgroundScreenOverlay.enabled)
		{
			Color c = Color.grey;
			// Pulses the menu overlay with real time: 0.7*(sin t + 0.7) ranges from -0.21 to 1.19
			// before clamping, so it is fully hidden while sin t is below -0.7 and fully shown
			// near the top of each cycle.
			float myc = Mathf.Clamp( 0.7f*(Mathf.Sin(Time.realtimeSinceStartup)+0.7f),0f,1f);
			
			c.r = myc;
			c.g = myc;
			c.b = myc;
			c.a = myc;
			
	
		    menuBackgroundScreenOverlay.color = c;
		}
		
		
		if(gameStartingScreenTimer > 0)
		{
			gameStartingScreenTimer -= Time.deltaTime;
			Color c = Color.gray;
			// The intro overlay stays transparent for the first second of the 5 s timer, then
			// rises to fully visible: 0.5 at 2 s left, 1 at zero.
			float myc = Mathf.Clamp(1.0f - 0.25f*gameStartingScreenTimer,0f,1f);
			c.r= myc;
			c.g = myc;
			c.b = myc;
			c.a = myc;
			
			startScreenOverlay.color = c;
		}
		
		// map
		for (int i = 0;i<mapFxTriggers.Length;i++)
		{
			// Each positive trigger counts down; the frame it crosses zero spawns one burst over
			// that node, so each scheduling fires once.
			if(mapFxTriggers[i] > 0)
			{
				mapFxTriggers[i] -= Time.deltaTime;
				if(mapFxTriggers[i] <=0) // create fx
				{
					// The spawn point is the node's bounds centre offset by a tenth of the camera
					// position.
					Vector3 worldP = mapSelMR[i].bounds.center + 0.1f*cam.transform.position;
					GameObject explFx = (GameObject) Instantiate(fxLevelUp,worldP,gameObject.transform.rotation);
	
					ParticleSystem pe = explFx.GetComponent<ParticleSystem>();
					if(pe)
					{
						pe.startSize = 50f;
						
						// Code-2 nodes get red particles; others keep the prefab's colour.
						if(mapProgress[i] == 2)
						{
							pe.startColor = Color.red; 	
						}
					}
				}
			}
		}
		
		// REASEARCH
		if(gameStatusScreen == (int)gameStatusScreens.research_summary)
		{
			for (int i = 0;i<researchFxTriggers.Length;i++)
			{
				if(researchFxTriggers[i] > 0)
				{
					researchFxTriggers[i] -= Time.deltaTime;
					
					Color c = Color.gray;
					
					// Alpha is 1 minus the remaining time: a trigger of 1.5 stays invisible for
					// half a second and is fully opaque when it reaches zero.
					c.a = Mathf.Clamp(1-researchFxTriggers[i],0f,1f);
					researchDoneTex[i].color = c;
					researchIconTex[i].color = c;
				}
			}
		}else if(gameStatusScreen == (int)gameStatusScreens.shop_summary)
		{
			for (int i = 0;i<shopFxTriggers.Length;i++)
			{
				
				if(shopFxTriggers[i] > 0)
				{
					shopFxTriggers[i] -= Time.deltaTime;
					
					Color c = Color.gray;
					c.a = Mathf.Clamp(1-shopFxTriggers[i],0f,1f);
					
					shopUpgradesGlowTex[i].color = c;
					shopUpgradesIconTex[i].color = c;
				}
				
			}
			
			if(starFxTimer > 0)
			{
				starFxTimer -= Time.deltaTime;
				Color c = Color.gray;
				for (int i = 0;i<starShopTex.Length;i++)
				{
					if(i < availabileStars)
					{
						
						// Active stars brighten from 0 at 2 s left to 0.5 at 1 s left and hold
						// there.
						c.r = Mathf.Clamp(1-0.5f*starFxTimer,0f,0.5f);
						c.g = Mathf.Clamp(1-0.5f*starFxTimer,0f,0.5f);
						c.b = Mathf.Clamp(1-0.5f*starFxTimer,0f,0.5f);
						
						
					}
					starShopTex[i].color = c;
				}
			}
			// Upgrade taps are read here only with no dialog open and the cooldown expired.
			if(displayConfirmation == 0)
			{
				if(selectionCooldown < 0)
				{
					if(Input.GetMouseButtonDown(0) || Input.touchCount == 1)
					{
						Vector3 eventScrPos = Vector3.zero;
								
						// Mobile builds read the first touch, others the mouse; y is flipped to a
						// top-left origin to compare with the shopUpgradesPos fractions.
						if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
						{
							eventScrPos = (Vector3)Input.touches[0].position;
							eventScrPos.y = scrnHeight-eventScrPos.y;
							
						}else{
							eventScrPos = Input.mousePosition;
							eventScrPos.y = scrnHeight-eventScrPos.y;
						}
						
				
					
						for (int i = 0;i<shopUpgrades.Length;i++)
						{
							// A tap selects an upgrade when it lies within 8% of the screen width
							// of its position on both axes; the first match wins.
							if(Mathf.Abs(shopUpgradesPos[i].x*scrnWidth-eventScrPos.x) < scrnWidth*0.08f)
							{	
								if(Mathf.Abs(shopUpgradesPos[i].y*scrnHeight-eventScrPos.y) < scrnWidth *0.08f)
								{
									
	 
										
									buyingIndex = i;
									
									
									// An owned upgrade opens the already-upgraded dialog; an
									// unowned one gets its glow lit at full grey as a preview with
									// its fade timer stopped, then the buy dialog opens.
									if(shopUpgrades[i])
									{
										displayConfirmation = 2;
									}else{
										
										shopUpgradesGlowTex[buyingIndex].enabled = true;
										shopFxTriggers[buyingIndex] = -1;
										shopUpgradesGlowTex[i].color = Color.grey;
										displayConfirmation = 1;
									}
									 
									pSound(guiSelectSound);
									selectionCooldown = 0.2f;
									break;
						
								}
							}
						}
						
					
					}
				}
			}	
		}
		
		// Stops once at or below zero; handlers test for a negative value.
		if(selectionCooldown>0)
		{
			selectionCooldown-=Time.deltaTime;
		}
		
		// Selectable nodes pulse both on the map and under the replay prompt.
		if(gameStatusScreen == (int)gameStatusScreens.show_map || gameStatusScreen == (int)gameStatusScreens.are_you_sure_to_replay_level) // level selection
		{
			for (int i = 0;i<activeMapNeighborhsProgress.Length;i++)
			{
				if(activeMapNeighborhsProgress[i] == 1)
				{
				
					// Pulses at 6 rad/s, about 1.05 s per cycle, from 60% of the base colour up to
					// white; a grey code-0 node goes from 0.3 to 1 per channel.
					float animFactor = 0.5f*(1 + Mathf.Sin(6f*Time.time));
						
					Color c = Color.gray;
					Color targetColor = Color.gray;
					
					if(mapProgress[i]==2)
					{
						c = Color.red;
					}
					
					if(mapProgress[i]==1)
					{
						c = Color.green;
					}
					
					// The selected node is blue scaled by 1.4 with no pulse, a steady (0, 0,
					// 0.84).
					if(mapProgress[i]==3)
					{
						c = Color.blue;
						c *= 1.4f;
						animFactor = 0;
					}
					
					targetColor.r =Mathf.Lerp(0.6f*c.r,1f,animFactor);
					targetColor.g = Mathf.Lerp(0.6f*c.g,1f,animFactor);
					targetColor.b = Mathf.Lerp(0.6f*c.b,1f,animFactor);
					
					mapSelMR[i].material.SetColor("_EmisColor",targetColor);
				}
				
				
			}
		}
	}
	
	/// <summary>
	/// Wipes all saved campaign data: per-level resources for 25 levels, discovered buildings and
	/// ships, upgrades, stars, score, the achiv_0 key and every galaxy_map key, then reseeds enemy
	/// nodes and saves. Sets firstTimeRun so setupSelectableNeighbours offers only the first node.
	/// The GUITextures from setupResearchGUITextures must already exist because the refresh calls
	/// update them.
	/// </summary>
	void clearGameProgress()
	{
		firstTimeRun = true;
		savedProgressFound = false;
		
		for (int i = 0;i<25;i++)
		{
			PlayerPrefs.SetFloat(i+"_res0",0);
			PlayerPrefs.SetFloat(i+"_res1",0);
			PlayerPrefs.SetFloat(i+"_res2",0);
			PlayerPrefs.SetFloat(i+"_res3",0);
		
		}
		
		PlayerPrefs.SetInt("levels_finished",0);
	
		string buildingName;
		for (int i = 0;i<discoverBuildingsTex.Length;i++)
		{
			buildingName = "building"+i;
			PlayerPrefs.SetInt(buildingName,0);
		}
		string shipName;
		for (int i = 0;i<discoverShipsTex.Length;i++)
		{
			shipName = "ship"+i;
			PlayerPrefs.SetInt(shipName,0);
		}
		
		for (int i = 0;i<shopUpgrades.Length;i++)
		{
			PlayerPrefs.SetInt("shop_"+i,0);
		}
		
		availabileStars = 0;
		PlayerPrefs.SetInt("starNum",0);
		
		setupResearchIcons();
		setupShopIcons();
		updateAvailabileStars();
		updateShopUpgrades();
		hideShopProgression();
		updateResearch();
		hideResearchProgression();
		
		PlayerPrefs.SetInt("exitedFromLevel", 0);	
		PlayerPrefs.SetFloat("score", 0);	
		
		string mapKey;
		for (int i = 0;i<mapProgress.Length;i++)
		{
			mapKey = "galaxy_map";
			mapKey+= (1+i).ToString();
			
			PlayerPrefs.SetInt(mapKey,0);
			mapProgress[i] = 0;
		}
		
		PlayerPrefs.SetFloat("res_0",0);
		PlayerPrefs.SetFloat("res_1",0);
		PlayerPrefs.SetFloat("res_2",0);
		PlayerPrefs.SetFloat("res_3",0);
		 
		
		PlayerPrefs.SetInt("achiv_0", 0);	
		
		setEnemyGameProgress();
		
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Marks a fixed set of nodes as code 2 in PlayerPrefs according to how many are won: below 2
	/// wins nodes 6, 7, 8 and 21; below 3 also 22 and 9; below 4 also 20 and 5. The blocks are
	/// cumulative, so with 0 wins all three run; from 4 wins the last branch writes 4 to 9, 20 to
	/// 22 and 25. These writes overwrite whatever those keys held, and the closing call reloads
	/// mapProgress from them.
	/// </summary>
	void setEnemyGameProgress()
	{
		int playerProgress = checkPlayerSavedProgress(); // variation in ai should be handled for each level separatly, by testing diff difficulties.
		
		// 6,7,8,21 - base set
		
		if(playerProgress < 2)
		{
			PlayerPrefs.SetInt("galaxy_map6",2);
			PlayerPrefs.SetInt("galaxy_map7",2);
			PlayerPrefs.SetInt("galaxy_map8",2);
			PlayerPrefs.SetInt("galaxy_map21",2);
			
			PlayerPrefs.Save();
		}
		
		if(playerProgress < 3)
		{
			PlayerPrefs.SetInt("galaxy_map6",2);
			PlayerPrefs.SetInt("galaxy_map7",2);
			PlayerPrefs.SetInt("galaxy_map8",2);
			PlayerPrefs.SetInt("galaxy_map21",2);
			
			PlayerPrefs.SetInt("galaxy_map22",2);
			PlayerPrefs.SetInt("galaxy_map9",2);

			PlayerPrefs.Save();
		}
		
		if(playerProgress < 4)
		{
			PlayerPrefs.SetInt("galaxy_map6",2);
			PlayerPrefs.SetInt("galaxy_map7",2);
			PlayerPrefs.SetInt("galaxy_map8",2);
			PlayerPrefs.SetInt("galaxy_map21",2);
			
			PlayerPrefs.SetInt("galaxy_map22",2);
			PlayerPrefs.SetInt("galaxy_map9",2);
			
			
			PlayerPrefs.SetInt("galaxy_map20",2);
			PlayerPrefs.SetInt("galaxy_map5",2);
	
			
			PlayerPrefs.Save();
		}else{
			
			
			PlayerPrefs.SetInt("galaxy_map4",2);
			PlayerPrefs.SetInt("galaxy_map5",2);
			PlayerPrefs.SetInt("galaxy_map6",2);
			PlayerPrefs.SetInt("galaxy_map7",2);
			PlayerPrefs.SetInt("galaxy_map8",2);
			PlayerPrefs.SetInt("galaxy_map9",2);
			PlayerPrefs.SetInt("galaxy_map21",2);
			PlayerPrefs.SetInt("galaxy_map22",2);
			
			PlayerPrefs.SetInt("galaxy_map20",2);
			
			
			PlayerPrefs.SetInt("galaxy_map25",2);
			
			PlayerPrefs.Save();
			
			
			
		}
		checkPlayerSavedProgress();
		
	}
	
	/// <summary>
	/// Reloads mapProgress from galaxy_map1 onward and returns how many nodes are won (code 1).
	/// Callers rely on the reload as well as the count, and it overwrites any in-memory selection
	/// code.
	/// </summary>
	int checkPlayerSavedProgress()
	{
		string mapKey;
		int totalWon = 0;
		for (int i = 0;i<mapProgress.Length;i++)
		{
			mapKey = "galaxy_map";
			mapKey+= (1+i).ToString();
			
			mapProgress[i] = PlayerPrefs.GetInt(mapKey);
			
			if(mapProgress[i] == 1)
			{
				totalWon++;
			}
		}
		
		return totalWon;
	}
	
	
	/// <summary>
	/// Marks every node won in memory only and every building and ship discovered in PlayerPrefs,
	/// and sets fullProgress so selectMap allows any level.
	/// </summary>
	void setupFullProgress()
	{
		string mapKey;
		for (int i = 0;i<mapProgress.Length;i++)
		{
			mapKey = "galaxy_map";
			mapKey+= (1+i).ToString();
			
			mapProgress[i] = 1;
		}
		fullProgress = true;
		
		string buildingName;
		for (int i = 0;i<discoverBuildingsTex.Length;i++)
		{
			buildingName = "building"+i;
			PlayerPrefs.SetInt(buildingName,1);
		}
		string shipName;
		for (int i = 0;i<discoverShipsTex.Length;i++)
		{
			shipName = "ship"+i;
			PlayerPrefs.SetInt(shipName,1);
		}
		
		savedProgressFound = true;
		firstTimeRun = false;
	}
	
	/// <summary>
	/// Rebuilds activeMapNeighborhsProgress: all -1, then either only the first node while
	/// firstTimeRun is set, or every neighbour of a won node that is not itself won.
	/// mapChunksNeighborhood holds 1-based node numbers, so a won node listing 2 and 4 makes
	/// indices 1 and 3 selectable and enables their selection renderers.
	/// </summary>
	void setupSelectableNeighbours(bool clearOnly)
	{
		
		for (int i = 0;i< activeMapNeighborhsProgress.Length;i++)
		{
			activeMapNeighborhsProgress[i] = -1; 
		}
		
		if(firstTimeRun)
		{
			mapProgress[0] = 0;
			activeMapNeighborhsProgress[0] = 1;
			
			
		}else{ // we need to know neighborhoods of each conquered node.
			
			for (int i = 0;i<mapProgress.Length;i++)
			{
				if(mapProgress[i] == 1)
				{
					mapNeighborhood mapNeighborhoodScript = mapMR[i].gameObject.GetComponent<mapNeighborhood>();
					
					
					
					for (int j = 0;j<mapNeighborhoodScript.mapChunksNeighborhood.Length;j++)
					{
						
						if(mapProgress[mapNeighborhoodScript.mapChunksNeighborhood[j] -1] != 1)
						{
							activeMapNeighborhsProgress[mapNeighborhoodScript.mapChunksNeighborhood[j]-1] = 1;
							
							mapSelMR[mapNeighborhoodScript.mapChunksNeighborhood[j]-1].enabled = true;
							
						}
						
					}
				}
			}
			
			
		}
		
		

	}
	
	/// <summary>
	/// Shows or hides the map: base renderers follow the flag, as do the selection copies of won
	/// (green) and code-2 (red) nodes; when showing, code-0 nodes appear only if selectable, and
	/// when hiding every selection renderer is disabled.
	/// </summary>
	void showMap(bool show)
	{

		for (int i = 0;i<mapMR.Length;i++)
		{
			
			mapMR[i].enabled = show;
			
			
		}
		for (int i = 0;i<mapSelMR.Length;i++)
			{
				if(mapProgress[i] == 2)
				{
					mapSelMR[i].material.SetColor("_EmisColor",Color.red);
					mapSelMR[i].enabled = show;
				}
			}
		
		for (int i = 0;i<mapSelMR.Length;i++)
			{
				if(mapProgress[i] == 1)
				{
					mapSelMR[i].material.SetColor("_EmisColor",Color.green);
					mapSelMR[i].enabled = show;
				}
			}
		
		if(show)
		{
		for (int i = 0;i<mapSelMR.Length;i++)
			{
				if(mapProgress[i] == 0)
				{
					if(show)
					{
						if(activeMapNeighborhsProgress[i] == 1)
						{
							mapSelMR[i].enabled =true;
						}else{
							mapSelMR[i].enabled =false;
						}
					}else{
						mapSelMR[i].enabled =false;
					}
				}
			}
		}else{
			
			for (int i = 0;i<mapSelMR.Length;i++)
			{
				mapSelMR[i].enabled =false;
			}
		}
	}
	
	/// <summary>
	/// Handles a hit on a map node and is ignored while a level is already selected. A selectable
	/// node that is not won, or any node under fullProgress, becomes the selected level; a won node
	/// opens the replay prompt; anything else plays the error sound.
	/// </summary>
	void selectMap(int iId)
	{
		if(levelToStart==-1)
		{
			deselectMap();
			
			int levelID = -1;
			for (int i = 0;i<mapSelMR.Length;i++)
			{
				if(mapSelMR[i].gameObject.GetInstanceID()== iId)
				{
					isMapSelected = true;
					levelID = i;
					
					break;
				}
			}
						
			// Example: node index 4, not won and with activeMapNeighborhsProgress[4] == 1, sets
			// levelToStart to 5 and its code to 3.
			bool canStartLevel = (mapProgress[levelID] != 1 && activeMapNeighborhsProgress[levelID] == 1);
			bool canRevealLevel = (mapProgress[levelID] == 1);
		
			if(fullProgress)
			{
				canStartLevel = true;
			}
			
			if(isMapSelected)
			{
				
				if(canStartLevel) // level description
					{
						
						levelToStart = levelID+1;
						mapProgress[levelID] = 3;
						setMapPages(levelID);
						
						selectionCooldown = 0.3f;
						pSound(guiSelectSound);
						
					}else if(canRevealLevel && gameStatusScreen != (int)gameStatusScreens.are_you_sure_to_replay_level) // level re-run information.
					{
						
				

						gameStatusScreen = (int)gameStatusScreens.are_you_sure_to_replay_level;
						
						nextStatusScreen = (int)gameStatusScreens.are_you_sure_to_replay_level;
						selectionCooldown = 0.3f;
						pSound(guiSelectSound);
						
						
						levelToStart = levelID+1;
						mapProgressReplayIndex = levelID;
						
						// Marks the won node selectable so Update pulses it blue under the prompt;
						// the prompt's answers put it back.
						activeMapNeighborhsProgress[levelID] = 1;
						mapProgress[levelID] = 3;
						setMapPages(levelID); // for default values setup
						
					}else{
						pSound(guiErrorSound);
						deselectMap();
					}
			}
		}
		
	}
	
	/// <summary>
	/// Loads the page name, description and texture for currentPageSelected plus the difficulty
	/// fraction from the node's mapNeighborhood. Names are optional, a null or too-short array
	/// giving an empty title, while the description and texture arrays need an entry for every
	/// page.
	/// </summary>
	void setMapPages(int ind)
	{
		mapNeighborhood currentMapNeighborhoodScript = mapMR[ind].gameObject.GetComponent<mapNeighborhood>();
		
		if(currentMapNeighborhoodScript.currentLevelPageName!=null && currentMapNeighborhoodScript.currentLevelPageName.Length > currentPageSelected)
		{
			currentLevelPageName = currentMapNeighborhoodScript.currentLevelPageName[currentPageSelected];
		}else{
			currentLevelPageName = string.Empty;
		}
		// Difficulty is divided by 65, so a levelDifficulty of 65 fills the bar completely.
		localMapDifficulty = currentMapNeighborhoodScript.levelDifficulty/65f;
		currentPageLevelDescription = currentMapNeighborhoodScript.currentLevelPageDescription[currentPageSelected];
		currentPageLevelTexture = currentMapNeighborhoodScript.currentLevelPageTexture[currentPageSelected];
		
	}
	
	
	/// <summary>
	/// Undoes a selection: the node's code is re-read from PlayerPrefs, replacing the in-memory 3,
	/// selectable nodes are rebuilt and levelToStart returns to -1.
	/// </summary>
	void deselectMap()
	{
		if(levelToStart>-1)
		{
		   string levelKey = "galaxy_map"+levelToStart;
		   mapProgress[levelToStart -1] = PlayerPrefs.GetInt(levelKey);
		   setupSelectableNeighbours(false);
		   levelToStart = -1;
		}
		isMapSelected = false;
	}
	
	/// <summary>
	/// Casts a ray from the tap into the scene and hands the hit object's instance id to selectMap,
	/// which matches it against the selection copies that Start gave colliders.
	/// </summary>
	void checkMapHit(Vector3 scrnPos)
	{	
		if(selectionCooldown<=0 && !overGUI)
		{
			ray = cam.ScreenPointToRay(scrnPos);
			if (Physics.Raycast(ray, out hit)) 
			{
				selectMap(hit.collider.gameObject.GetInstanceID());
				selectionCooldown = 0.3f; // needed to avoid two taps at the same time in the same area
			}
		}
	}
}
