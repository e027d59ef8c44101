/*
 * Runs a whole bubble-shooter game from one MonoBehaviour: it builds every menu, map, HUD and
 * popup in code at Start, then toggles five view roots to move between title screen, stage map,
 * play field, pause and result. Each stage fills a 21×21 hexagonal lattice of cells on a spinning
 * wheel around a caged item at the centre cell, using a half-layout string that is mirrored.
 * Update turns touch or mouse input into an aim angle and a shot. FixedUpdate moves the shot,
 * bounces it off the walls, attaches it to the nearest empty cell, pops same-colour groups of
 * three or more, drops cells no longer linked to the centre and spins the wheel. Popping the
 * centre cell starts the cage escape animation and then the result popup, which stores stars and
 * the unlocked stage through SecurityPlayerPrefs and reports leaderboards and achievements. Most
 * methods share state through fields and through object names looked up with GameObject.Find, so
 * names and activation order matter.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

/// <summary>
/// All gameplay, UI construction and persistence live in this component. Objects such as the ready
/// queue ("BubbleReady:0", "BubbleReady:1", …), the incoming bubbles ("BubbleRandom:0" to "2") and
/// the HUD labels are found again by name with GameObject.Find. Find only returns active objects,
/// so any method that looks one up must run while its view root is active, and two live objects
/// must not share one of these names.
/// </summary>
public class Game : MonoBehaviour {

	#region DLL
	/// <summary>
	/// Both entry points are resolved from "__Internal", the statically linked player binary that
	/// iOS native plugins use.
	/// </summary>
	[DllImport ("__Internal", EntryPoint="_ShowAlertView")]
	public static extern void	_ShowAlertView (string title, string message, string buttonOKText);
	
	[DllImport ("__Internal", EntryPoint="_ShowConfirmView")]
	public static extern void	_ShowConfirmView (string title, string message, string buttonNoText, string buttonYesText);
	#endregion
	
	#region CONSTANTS
	private const string PROJECT_NAME	= "Bubble Spinner";
	private const string COMMON_FONT	= "Fonts/Orbitron-Black";
	private const string NUMBER_FONT	= "Fonts/Orbitron-Black";
	
	private const string APPLE_ID 		= "YOUR_APPLE_APP_ID";
	private const string APP_ID 		= "com.midalio.bubblespinner";
	
	private const string PROJECT_ID 	= "bubblespinner";
	
	private const string BANNER_INFO_URL_IOS 	= "http://promotion.midalio.example/cube_promotion/home/getBannerData?app_title=" + PROJECT_ID + "&platform=ios";
	private const string BANNER_INFO_URL_ANDROID= "http://promotion.midalio.example/cube_promotion/home/getBannerData?app_title=" + PROJECT_ID + "&platform=android";
	
	/// <summary>
	/// wwwBannerInfo appends "&amp;platform=" and "&amp;lang=" parameters to this address at run
	/// time.
	/// </summary>
	private const string CROSS_URL		= "http://cross.zensavik.example/cross/?title=" + PROJECT_ID;
	
	/// <summary>
	/// Both review addresses are built by compile-time concatenation with an id constant; onReview
	/// opens only the Android one.
	/// </summary>
	private const string REVIEW_URL_IOS		= "http://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id="			+ APPLE_ID + "&pageNumber=0&sortOrdering=2&type=Purple+Software&mt=8";
	private const string REVIEW_URL_ANDROID	= "https://play.google.com/store/apps/details?id="										+ APP_ID;
	#endregion

	#region APPLICATION_SETTING
	/// <summary>
	/// Screen size in pixels, read once in Awake and used only to pick the camera size from the
	/// aspect ratio.
	/// </summary>
	private int S_WIDTH;
	private int S_HEIGHT;
	
	/// <summary>
	/// Visible world width and height, computed in Awake from the camera corners. HUD boxes,
	/// buttons and full-screen overlays are placed at offsets from ±W_WIDTH/2 and ±W_HEIGHT/2, so
	/// they follow the screen edges whatever the aspect ratio.
	/// </summary>
	private float W_WIDTH;
	private float W_HEIGHT;
	
	/// <summary>
	/// Touch state for Update. isTouch is true from the first frame a finger or the mouse button is
	/// down until release. touchPosX and touchPosY keep the last sampled screen position, which
	/// onTouchEnd reuses because no position is available once the touch has ended.
	/// </summary>
	private bool		isTouch = false;
	private float		touchPosX	= 0.0f;
	private float		touchPosY	= 0.0f;
	private float		touchPosX0	= 0.0f;
	private float		touchWorldX0;
	private float		touchWorldX;
	private bool		isMovingX;
	#endregion
	
	#region SOUND
	/// <summary>
	/// Clips are assigned in the Inspector. All effects go through playSound, so muting depends
	/// only on isSound. bird1 to bird5 are chosen by cage colour when the cage is freed.
	/// </summary>
	public AudioClip mainBGMSound;
	public AudioClip playBGMSound;
	public AudioClip bird1Sound;
	public AudioClip bird2Sound;
	public AudioClip bird3Sound;
	public AudioClip bird4Sound;
	public AudioClip bird5Sound;
	public AudioClip bubbleBurst1Sound;
	public AudioClip bubbleBurst2Sound;
	public AudioClip bubbleStickSound;
	public AudioClip bubbleWallSound;
	public AudioClip clickSound;
	public AudioClip combo1Sound;
	public AudioClip combo2Sound;
	public AudioClip combo3Sound;
	public AudioClip combo4Sound;
	public AudioClip combo5Sound;
	public AudioClip stageFailSound;
	public AudioClip stageStartSound;
	public AudioClip stageWinSound;
	/// <summary>
	/// Both sources are added in Awake. bgmSource loops the menu or play music, and audioSource
	/// plays one-shot effects that can overlap each other.
	/// </summary>
	private AudioSource audioSource;
	private AudioSource bgmSource;
	#endregion
	
	#region GAME_SETTING
	/// <summary>
	/// One encoded image per theme. initMapView reads it as raw bytes at index themeID-1, so there
	/// must be an entry for every theme from 1 to 8.
	/// </summary>
	public TextAsset[] mapAsset;
	/// <summary>
	/// View roots found by name in Start. Main, map and game are full screens; result and pause are
	/// overlays shown on top of the game view.
	/// </summary>
	private GameObject gameView;
	private GameObject resultView;
	private GameObject pauseView;
	private GameObject mapView;
	private GameObject mainView;
	
	/// <summary>
	/// Lattice indexed [i+10, j+10] for i and j from -10 to 10, where i is the horizontal index and
	/// j the row. Every cell keeps a GameObject for the whole stage. A Bubble.color of 0 means the
	/// cell is empty: its image is made transparent rather than destroyed, so indices stay stable.
	/// The centre [10,10] carries the cage colour.
	/// </summary>
	private	GameObject[,] bubbleObjects;
	
	/// <summary>
	/// Play-field panel. G_WIDTH and G_HEIGHT (750 by 1000, set in Awake) are its local size.
	/// FixedUpdate bounces shots when the 20-unit bubble radius reaches x = ±375 or y = ±500.
	/// </summary>
	private GameObject gamePanel;
	private	int G_WIDTH;
	private int G_HEIGHT;
	
	/// <summary>
	/// Parent of all 441 lattice cells, so rotating it in FixedUpdate turns the whole layout.
	/// NewGame destroys and recreates it for each stage.
	/// </summary>
	private	GameObject wheelPanel;
	/// <summary>
	/// The rotating aim arrow. The 20 guideObjects are its children, so they turn with it.
	/// </summary>
	private	GameObject shooterObject;
	private	GameObject[] guideObjects;
	private GameObject changeButton;
	/// <summary>
	/// Cage sprite at the wheel centre. It is parented to gamePanel rather than wheelPanel, so it
	/// does not rotate. Its Bubble.animationStep drives both the idle blink and the escape
	/// animation.
	/// </summary>
	private	GameObject cageObject;
	private GameObject mapObject;
	
	/// <summary>
	/// Shooter centre in gamePanel space: (0, -1000/2 + 100) = (0, -400). The ready-queue slots are
	/// laid out from this point.
	/// </summary>
	private	Vector3 shooterPosition;
	private	Vector3	wheelPosition;
	/// <summary>
	/// Aim direction in radians from the positive x axis. The touch handlers clamp it to 10° to
	/// 170°, and onTouchEnd turns it into the shot velocity.
	/// </summary>
	private	float shooterAngle;
	
	/// <summary>
	/// Persisted as strings through SecurityPlayerPrefs under keys with the same names.
	/// </summary>
	private	bool isSound;
	private	bool isNoAD;
	private bool isReview;
	
	/// <summary>
	/// Play-state flags. NewGame sets isPlayingReady, and the next Update turns it into isPlaying.
	/// isMoving is true while a shot flies, isAdding while the three incoming bubbles fly, and
	/// isEnding while the cage escape animation runs. Aiming and shooting are refused while
	/// isMoving or isAdding is set.
	/// </summary>
	private bool isPlaying = false;
	private	bool isPlayingReady;
	private bool isMoving;
	private bool isEnding;
	private bool isAdding;
	
	/// <summary>
	/// True when the screen height is more than 1.7 times the width. It selects the HUD placement
	/// and whether ad banners are shown.
	/// </summary>
	private	bool isHDScreen = false;
	private bool isBest = false;
	private int	best;
	private int	score;
	private int	playCountAll;
	private int	playCount;
	/// <summary>
	/// Seconds of play in the current stage. FixedUpdate advances it except while the cage is
	/// escaping.
	/// </summary>
	private float t = 0.0f;
	private int	matchCount;
	/// <summary>
	/// stageID is the highest unlocked stage and is persisted; it runs from 1 to 217, where 217
	/// means all 216 stages are cleared. currentStageID is the stage being played, which may be any
	/// earlier one.
	/// </summary>
	private int stageID;
	private int currentStageID;
	/// <summary>
	/// Number of bubble colours in play; colours run from 1 to stageColorCount.
	/// </summary>
	private int stageColorCount;
	private int stageShapeType;
	private String stageDesc;
	/// <summary>
	/// Map page shown. Each theme holds 27 stages, so stage s belongs to theme (s-1)/27+1.
	/// </summary>
	private int themeID;
	private int currentThemeID;
	private int cageColor;
	/// <summary>
	/// Shots left in the ready queue before a refill. Only misses and shots that bounce out
	/// decrement it. Once it falls below 2, CreateNewBubble resets it to 5 and sends in three extra
	/// bubbles.
	/// </summary>
	private int bubbleReadyCount;
	/// <summary>
	/// Per-colour count of coloured lattice cells, indexed by color-1, so colours must stay within
	/// 1 to 7.
	/// </summary>
	private int[] currentColorCount;
	/// <summary>
	/// currentBubbleCount counts the coloured lattice cells now, and bubbleCount holds that count
	/// at stage start. Both include the centre cell carrying the cage colour. The cleared
	/// percentage is computed from their difference.
	/// </summary>
	private int currentBubbleCount;
	private int	bubbleCount;
	/// <summary>
	/// Sum of stored stars over cleared stages. The TotalStarCount coroutine sets it, and
	/// showResult raises it when a stage's star count improves.
	/// </summary>
	private int totalStarCount;
	
	/// <summary>
	/// aniList holds the falling bubble copies animated in FixedUpdate; cloudList holds the map's
	/// drifting clouds.
	/// </summary>
	private ArrayList	aniList;
	private ArrayList	cloudList;
	
	/// <summary>
	/// bannerLink is the link a banner click opens. isBanner records whether the banner popup is on
	/// screen; Update ignores game input while it covers the main view.
	/// </summary>
	private string bannerLink;
	private	bool isBanner = false;
	
	private Color titleColor = new Color(232.0f/255.0f, 244.0f/255.0f, 188.0f/255.0f);
	private Color subTitleColor = new Color(252.0f/255.0f, 217.0f/255.0f, 154.0f/255.0f);
	private Color smallTitleColor = new Color(109.0f/255.0f, 242.0f/255.0f, 248.0f/255.0f);
	#endregion
	
	#region OTHER_SETTING
	/// <summary>
	/// Achievement index k is reported when the last stage of theme k+1 is cleared at the frontier,
	/// so eight entries cover the eight themes.
	/// </summary>
	private string[] achievementID = new string[] {
		"ACHIEVEMENT_ID_1",
		"ACHIEVEMENT_ID_2",
		"ACHIEVEMENT_ID_3",
		"ACHIEVEMENT_ID_4",
		"ACHIEVEMENT_ID_5",
		"ACHIEVEMENT_ID_6",
		"ACHIEVEMENT_ID_7",
		"ACHIEVEMENT_ID_8",
	};
	#endregion

	/// <summary>
	/// Runs before Start. It measures the screen and camera, loads the settings, creates the audio
	/// sources and signs in to Google Play Games.
	/// </summary>
	private void Awake() {
		this.S_WIDTH = UnityEngine.Screen.width;
		this.S_HEIGHT = UnityEngine.Screen.height;
		
		// Update, which reads input, runs per rendered frame at up to 60 per second; the
		// simulation runs in FixedUpdate.
		Application.targetFrameRate = 60;
		if (S_HEIGHT > 1000) {
			Time.fixedDeltaTime = 0.005f;
		} else {
			Time.fixedDeltaTime = 0.005f;
		}
		// The final fixed step is 0.01 s, so FixedUpdate runs 100 times per second and its speeds
		// are applied in 0.01-second steps.
		Time.fixedDeltaTime = 0.01f;
		
		// The orthographic size is half the visible world height. Example: 1080×1920 has a ratio
		// of 1.78, so the size is 667 and 1334 world units are visible vertically. A 3:2 screen
		// (1.5) gets 562.5, and any squarer screen gets 500, exactly the 1000-unit play-field
		// height.
		if ((float) this.S_HEIGHT / this.S_WIDTH > 1.7f) {
			Camera.main.orthographicSize = 667f;
			this.isHDScreen = true;
		} else if ((float) this.S_HEIGHT / this.S_WIDTH > 1.4f) {
			Camera.main.orthographicSize = 562.5f;
			this.isHDScreen = false;
		} else {
			Camera.main.orthographicSize = 500f;
			this.isHDScreen = false;
		}
		
		// World width and height are measured between viewport corners. For 1080×1920 with size
		// 667 this gives W_HEIGHT 1334 and W_WIDTH about 750.
		Camera cam = Camera.main;
		Vector3 p0 = cam.ViewportToWorldPoint(new Vector3(0, 0, 10));
		Vector3 pX = cam.ViewportToWorldPoint(new Vector3(1, 0, 10));
		Vector3 pY = cam.ViewportToWorldPoint(new Vector3(1, 1, 10));
		this.W_WIDTH = (pX - p0).magnitude;
		this.W_HEIGHT = (pY - pX).magnitude;
		
		this.G_WIDTH = 750;
		this.G_HEIGHT = 1000;
		
		// Booleans are stored as the strings bool.ToString produces ("True"/"False") and parsed
		// back. A stored string that bool.Parse does not accept throws.
		this.isSound = bool.Parse(SecurityPlayerPrefs.GetString("isSound", true.ToString()));
		this.isNoAD = bool.Parse(SecurityPlayerPrefs.GetString("isNoAD", false.ToString()));
		this.isReview = bool.Parse(SecurityPlayerPrefs.GetString("isReview", false.ToString()));
		
		// Music starts here only if sound is on; onChangeSoundSetting starts or stops this same
		// source later.
		this.bgmSource = this.gameObject.AddComponent<AudioSource>();
		this.bgmSource.clip = mainBGMSound;
		this.bgmSource.loop = true;
		this.bgmSource.volume = 0.3f;
		if (this.isSound) {
			this.bgmSource.Play();
		}
		
		this.audioSource = this.gameObject.AddComponent<AudioSource>();
		this.audioSource.playOnAwake = false;
		
		// Activate makes Play Games the Social platform before authenticating. The callback
		// HandleAuthenticated does nothing, so the leaderboard and achievement buttons check
		// authentication themselves.
		PlayGamesPlatform.Activate();
        Social.localUser.Authenticate(HandleAuthenticated);
	}
	
	/// <summary>
	/// Builds all UI once, loads progress, and starts the optional banner fetch and the star count.
	/// </summary>
	private void Start () {
		// All views are looked up before any is deactivated, because GameObject.Find does not
		// return inactive objects.
		this.gameView 		= GameObject.Find("GameView");
		this.resultView 	= GameObject.Find("ResultView");
		this.pauseView 		= GameObject.Find("PauseView");
		this.mapView 		= GameObject.Find("MapView");
		this.mainView 		= GameObject.Find("MainView");
		
		this.gameView.SetActive(false);
		this.resultView.SetActive(false);
		this.pauseView.SetActive(false);
		this.mapView.SetActive(false);
		this.mainView.SetActive(true);
		
		this.aniList = new ArrayList();
		// 21×21 covers lattice indices -10 to 10 in both directions.
		this.bubbleObjects = new GameObject[21, 21];
		
		this.cloudList = new ArrayList();
		
		this.bubbleReadyCount = 5;
		this.bubbleCount = 0;
		this.currentBubbleCount = 0;
		this.currentColorCount = new int[7];
		
		this.score = 0;
		this.best = SecurityPlayerPrefs.GetInt("BestScore:All", 0);
		this.playCountAll = SecurityPlayerPrefs.GetInt("PlayCount:All", 0);
		
		// The theme is derived before clamping. Stage 28 gives theme 2, and 217 (everything
		// cleared) gives 9, which the check below lowers to 8.
		this.stageID = SecurityPlayerPrefs.GetInt("stageID", 1);
		this.themeID = (this.stageID-1) / 27 + 1;
		if (stageID > 216) {
			stageID = 217;
		}
		if (stageID < 1) {
			stageID = 1;
		}
		if (themeID > 8) {
			themeID = 8;
		}
		if (themeID < 1) {
			themeID = 1;
		}
		
		this.isPlaying = false;
		this.isMoving = false;
		this.isAdding = false;

        // Random background colour, one of four, chosen once per launch.
        Camera.main.backgroundColor = GetBGColor();
		// initGameView creates the HUD labels that setStage, setCleared and setBubbles find by
		// name later.
		this.initGameView();
		this.initResultView();
		this.initPauseView();
		this.initMapView();
		this.initMainView();
		
		// The banner fetch is skipped on the very first launch (OpenCount 0) and runs on every
		// later Start. The counter is stored incremented each time.
		int openCount = SecurityPlayerPrefs.GetInt("OpenCount", 0);
		
		if (openCount > 0) {
			StartCoroutine(this.wwwBannerInfo());
		}
		
		SecurityPlayerPrefs.SetInt("OpenCount", openCount + 1);
		
		// Stars are summed in a coroutine one frame later; see TotalStarCount.
		StartCoroutine(this.TotalStarCount());
	}
	
	private void HandleAuthenticated(bool success) {
	}
	
	/// <summary>
	/// Ends a stage. isClear true comes from FixedUpdate after the cage escape animation; false
	/// comes from CheckReadyBubble when the wheel holds 30 % more cells than at start. Clearing
	/// isPlaying stops FixedUpdate gameplay and Update input. The popup copies the HUD texts for
	/// cleared, bubbles and time instead of recomputing them.
	/// </summary>
	private void showResult(bool isClear) {
		this.isPlaying = false;
		this.isEnding = false;
		
		// An interstitial is requested only once stageID exceeds 5. Banner ads show only on
		// screens where isHDScreen is false.
		if (this.stageID > 5) {
			GoogleMobileAdsScript gmas = this.gameObject.GetComponent<GoogleMobileAdsScript>();
			gmas.RequestInterstitial();
		}

		if (!this.isHDScreen) {
			GoogleMobileAdsScript gmas = this.gameObject.GetComponent<GoogleMobileAdsScript>();
			gmas.ShowBanner();
		}
		
		if (isClear) {
			this.playSound(stageWinSound);
			resultView.SetActive(true);
			GameObject.Find("resultBg").GetComponent<Image>().sprite			= Resources.Load<Sprite> ("Images/Game/play_end_pop_bg1");
			GameObject.Find("resultStageLabel").GetComponent<Text>().text		= "" + currentStageID;
			// resultNextButton and the stars are reached through transform.FindChild because an
			// earlier result may have deactivated them, and GameObject.Find would then not see
			// them. Next is offered only below stage 216.
			resultView.transform.FindChild("resultNextButton").gameObject.SetActive(this.currentStageID < 216);
			GameObject.Find("resultClearedValueLabel").GetComponent<Text>().text = GameObject.Find("clearedLabel").GetComponent<Text>().text;
			GameObject.Find("resultBubblesValueLabel").GetComponent<Text>().text = GameObject.Find("bubblesLabel").GetComponent<Text>().text;
			GameObject.Find("resultTimeValueLabel").GetComponent<Text>().text	= GameObject.Find("timeLabel").GetComponent<Text>().text;
			
			// Win layout: three rows at y -87, -130 and -173. The fail branch moves the rows down
			// one slot and parks the time row at -1000, outside the popup.
			GameObject.Find("resultClearedLabel").transform.localPosition			= new Vector3(-80.0f, -87.0f, 0);
			GameObject.Find("resultClearedValueLabel").transform.localPosition		= new Vector3(70.0f, -87.0f, 0);
			GameObject.Find("resultBubblesLabel").transform.localPosition			= new Vector3(-80.0f, -130.0f, 0);
			GameObject.Find("resultBubblesValueLabel").transform.localPosition		= new Vector3(70.0f, -130.0f, 0);
			GameObject.Find("resultTimeLabel").transform.localPosition				= new Vector3(-80.0f, -173.0f, 0);
			GameObject.Find("resultTimeValueLabel").transform.localPosition			= new Vector3(70.0f, -173.0f, 0);
			
			// The +1 accounts for the centre cell, which still carries the cage colour when the
			// stage is won. Example: 40 cells at start with only the centre left gives (40-1+1)/40
			// = 100 %.
			int	result = Mathf.RoundToInt((float) (bubbleCount - currentBubbleCount + 1) / bubbleCount * 100.0f);
			if (result < 0) {
				GameObject.Find("resultClearedValueLabel").GetComponent<Text>().color = Color.red;
			} else if (result >= 100) {
				GameObject.Find("resultClearedValueLabel").GetComponent<Text>().color = new Color(100.0f/255.0f, 200.0f/255.0f, 0);
			} else {
				GameObject.Find("resultClearedValueLabel").GetComponent<Text>().color = Color.gray;
			}
			
			bool isBest = false;
			// Stars: one for any clear, two from 70 %, three from 100 %. The stored value is only
			// ever raised, and totalStarCount grows by the difference; stored 1 and a new 3 adds
			// 2. The local isBest here hides the field of the same name.
			int	eggStar = SecurityPlayerPrefs.GetInt("stageStar:" + currentStageID, 0);
			
			resultView.transform.FindChild("resultStar1").gameObject.SetActive(true);
			
			if (result >= 100) {
				resultView.transform.FindChild("resultStar2").gameObject.SetActive(true);
				resultView.transform.FindChild("resultStar3").gameObject.SetActive(true);
				if (eggStar < 3) {
					SecurityPlayerPrefs.SetInt("stageStar:" + currentStageID, 3);
					totalStarCount += (3-eggStar);
					isBest = true;
				}
			} else if (result >= 70) {
				resultView.transform.FindChild("resultStar2").gameObject.SetActive(true);
				resultView.transform.FindChild("resultStar3").gameObject.SetActive(false);
				if (eggStar < 2) {
					SecurityPlayerPrefs.SetInt("stageStar:" + currentStageID, 2);
					totalStarCount += (2-eggStar);
					isBest = true;
				}
			} else {
				resultView.transform.FindChild("resultStar2").gameObject.SetActive(false);
				resultView.transform.FindChild("resultStar3").gameObject.SetActive(false);
				if (eggStar < 1) {
					SecurityPlayerPrefs.SetInt("stageStar:" + currentStageID, 1);
					totalStarCount += (1-eggStar);
					isBest = true;
				}
			}
			// Progress advances only when the frontier stage is cleared. Replaying an earlier
			// stage can raise its stars, but reports no stage score and leaves stageID unchanged.
			if (this.currentStageID == this.stageID) {
				Social.ReportScore(this.stageID, "LEADERBOARD_STAGE_ID", (bool success) => {
					if (success) {
						Debug.Log("ReporotScore: Success");
					} else {
						Debug.Log("ReporotScore: Fail");
					}
				});
				
				if (isBest) {
					Social.ReportScore(this.totalStarCount, "LEADERBOARD_STAR_ID", (bool success) => {
						if (success) {
							Debug.Log("ReporotScore: Success");
						} else {
							Debug.Log("ReporotScore: Fail");
						}
					});
				}
				
				// After the last stage of a theme (27, 54, …, 216), every achievement up to that
				// theme is reported at 100 %. For example, stageID 54 reports indices 0 and 1.
				if (this.stageID % 27 == 0) {
					for (int i = 0; i < this.stageID/27; i ++) {
						PlayGamesPlatform.Instance.ReportProgress(achievementID[i], 100.0f, (bool success) => {
							
						});
					}
				}
				
				// Increment, then persist. Clearing stage 216 stores 217, which Start keeps as the
				// all-cleared value.
				this.stageID ++;
				
				SecurityPlayerPrefs.SetInt("stageID", this.stageID);
			}
			
			if (!this.isReview && UnityEngine.Random.Range(0, 100) < 5) {
			}
		} else {	//fail
			// Failure shows the second popup background and hides Next and all three stars. Stars
			// and progress are left unchanged.
			this.playSound(stageFailSound);
			resultView.SetActive(true);
			GameObject.Find("resultBg").GetComponent<Image>().sprite			= Resources.Load<Sprite> ("Images/Game/play_end_pop_bg2");
			GameObject.Find("resultStageLabel").GetComponent<Text>().text		= "" + currentStageID;
			resultView.transform.FindChild("resultNextButton").gameObject.SetActive(false);
			
			int	result = Mathf.RoundToInt((float) (bubbleCount - currentBubbleCount + 1) / bubbleCount * 100.0f);
			
			GameObject.Find("resultClearedValueLabel").GetComponent<Text>().text	= GameObject.Find("clearedLabel").GetComponent<Text>().text;
			GameObject.Find("resultBubblesValueLabel").GetComponent<Text>().text	= GameObject.Find("bubblesLabel").GetComponent<Text>().text;
			GameObject.Find("resultTimeValueLabel").GetComponent<Text>().text		= GameObject.Find("timeLabel").GetComponent<Text>().text;
			
			GameObject.Find("resultClearedLabel").transform.localPosition			= new Vector3(-80.0f, -130.0f, 0);
			GameObject.Find("resultClearedValueLabel").transform.localPosition		= new Vector3(70.0f, -130.0f, 0);
			GameObject.Find("resultBubblesLabel").transform.localPosition			= new Vector3(-80.0f, -173.0f, 0);
			GameObject.Find("resultBubblesValueLabel").transform.localPosition		= new Vector3(70.0f, -173.0f, 0);
			GameObject.Find("resultTimeLabel").transform.localPosition				= new Vector3(-80.0f, -1000.0f, 0);
			GameObject.Find("resultTimeValueLabel").transform.localPosition			= new Vector3(70.0f, -1000.0f, 0);

			if (result < 0) {
				GameObject.Find("resultClearedValueLabel").GetComponent<Text>().color = Color.red;
			} else if (result >= 100) {
				GameObject.Find("resultClearedValueLabel").GetComponent<Text>().color = new Color(100.0f/255.0f, 200.0f/255.0f, 0);
			} else {
				GameObject.Find("resultClearedValueLabel").GetComponent<Text>().color = Color.gray;
			}

			resultView.transform.FindChild("resultStar1").gameObject.SetActive(false);
			resultView.transform.FindChild("resultStar2").gameObject.SetActive(false);
			resultView.transform.FindChild("resultStar3").gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Builds the play screen once: background, top and bottom decor, shooter, aim guides, the
	/// change and pause buttons, and four HUD boxes. NewGame only swaps theme sprites and rebuilds
	/// the wheel, so everything built here is reused across stages.
	/// </summary>
	private void initGameView() {
		this.isNoAD = true;
		
		// gamePanel is the parent of the wheel, shooter, ready queue and flying bubbles, so their
		// local positions share its 750×1000 coordinate system.
		gamePanel = new GameObject("gamePanel");
		Image image	= gamePanel.AddComponent<Image>();
		image.sprite = Resources.Load<Sprite> ("Images/Game/game_bg_" + themeID);
		image.SetNativeSize();
		
		gamePanel.transform.SetParent (gameView.transform, false);
		if (isNoAD) {
			gamePanel.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		} else {
			gamePanel.transform.localPosition = new Vector3(0.0f, W_HEIGHT * 0.088f / 2.0f, 0.0f);
		}
		
		RectTransform rt = gamePanel.GetComponent<RectTransform>();
		rt.pivot = new Vector2(0.5f, 0.5f);
		
		GameObject topObject = new GameObject("topObject");
		image	= topObject.AddComponent<Image>();
		image.sprite = Resources.Load<Sprite> ("Images/Game/game_bg_" + themeID + "_top");
		image.SetNativeSize();
		
		topObject.transform.SetParent (gameView.transform, false);
		// The top and bottom decor sit 583 units (1000/2 + 83) above and below the panel centre.
		topObject.transform.localPosition = gamePanel.transform.localPosition + new Vector3(0.0f, this.G_HEIGHT / 2 + 83 , 0.0f);
		
		GameObject bottomObject = new GameObject("bottomObject");
		image	= bottomObject.AddComponent<Image>();
		image.sprite = Resources.Load<Sprite> ("Images/Game/game_bg_" + themeID + "_bottom");
		image.SetNativeSize();
		
		bottomObject.transform.SetParent (gameView.transform, false);
		bottomObject.transform.localPosition = gamePanel.transform.localPosition + new Vector3(0.0f, -this.G_HEIGHT / 2 - 83 , 0.0f);
		
		shooterPosition = new Vector3(0.0f, -this.G_HEIGHT / 2 + 100, 0.0f);
		
		GameObject shooterObject2 = new GameObject("shooterObject2");
		image	= shooterObject2.AddComponent<Image>();
		image.sprite = Resources.Load<Sprite> ("Images/Game/shotpoint2");
		image.SetNativeSize();
		
		shooterObject2.transform.SetParent (gamePanel.transform, false);
		shooterObject2.transform.localPosition = shooterPosition;
		
		shooterObject = new GameObject("shooterObject");
		image	= shooterObject.AddComponent<Image>();
		image.sprite = Resources.Load<Sprite> ("Images/Game/shotpoint1");
		//nativeSize	
		image.SetNativeSize();
		
		rt = shooterObject.GetComponent<RectTransform>();
		// The pivot is 35 % up the arrow sprite, so the arrow rotates about that point, which sits
		// on the shooter position.
		rt.pivot = new Vector2(0.5f, 0.35f);
		
		shooterObject.transform.SetParent (gamePanel.transform, false);
		shooterObject.transform.localPosition = shooterPosition;
		
		GameObject shooterObject3 = new GameObject("shooterObject3");
		image	= shooterObject3.AddComponent<Image>();
		image.sprite = Resources.Load<Sprite> ("Images/Game/shotpoint3");
		image.SetNativeSize();
		
		shooterObject3.transform.SetParent (gamePanel.transform, false);
		shooterObject3.transform.localPosition = shooterPosition;
		
		// Twenty guide dots along the arrow's local up axis at 70, 90, …, 450 units. Their sprites
		// cycle guide1 to guide7 through i%7+1. They start fully transparent; the touch handlers
		// show them and onTouchEnd hides them.
		guideObjects = new GameObject[20];
		for (int i = 0; i < 20; i ++) {
			guideObjects[i] = new GameObject("guideObject:" + i);
			image	= guideObjects[i].AddComponent<Image>();
			image.sprite = Resources.Load<Sprite> ("Images/Game/guide" + (i%7 + 1));
			//nativeSize	
			image.SetNativeSize();
			image.color = new Color(1, 1, 1, 0.0f);
			guideObjects[i].transform.SetParent(shooterObject.transform, false);
			guideObjects[i].transform.localPosition = new Vector3(0.0f, 70.0f + 20.0f * i, 0.0f);
		}
		
		changeButton = new GameObject("changeButton");
		Button button = changeButton.AddComponent<Button>();
		image	= changeButton.AddComponent<Image>();
		image.sprite = Resources.Load<Sprite> ("Images/Game/bt_change2");
		//nativeSize	
		image.SetNativeSize();
		
		button.image = image;
		// localPosition is set before SetParent(…, false), which keeps local values, so the button
		// sits at (-78, -416) relative to gameView. isButtonPosition tests touches against this
		// button's world position.
		changeButton.transform.localPosition = shooterPosition + new Vector3(-78.0f, -16.0f, 0.0f);
		changeButton.transform.SetParent(gameView.transform, false);
		button.onClick.AddListener(onBubbleChange);
		
		GameObject stageObject 	= new GameObject("stageObject");
		image 					= stageObject.AddComponent<Image>();
		image.sprite 			= Resources.Load<Sprite> ("Images/Game/score_bg");
		//nativeSize	
		image.SetNativeSize();
		stageObject.transform.SetParent(gameView.transform, false);
		// HUD boxes sit 160 units in from the side edges and 80 below the top. With W_WIDTH 750
		// and W_HEIGHT 1334, the stage box is at (-215, 587).
		stageObject.transform.localPosition = new Vector3(-W_WIDTH/2 + 160.0f, W_HEIGHT/2 - 80.0f, 0);
		
		GameObject stageLabel	 	= new GameObject("stageLabel");
		Text label 					= stageLabel.AddComponent<Text>();
		label.text 					= "" + currentStageID;
		label.fontSize 				= 60;
		label.font 					= Resources.Load<Font>(NUMBER_FONT);
		label.alignment 			= TextAnchor.MiddleCenter;
		rt							= label.GetComponent<RectTransform>();
		rt.offsetMax				= new Vector2(100, 50);
		rt.offsetMin				= new Vector2(-100, -50);
		stageLabel.transform.localPosition = new Vector3(0.0f, -25, 0.0f);
		stageLabel.transform.SetParent(stageObject.transform, false);
		
		GameObject stageText 	= new GameObject("stageText");
		label 					= stageText.AddComponent<Text>();
		label.text 				= "STAGE";
		label.fontSize 			= 30;
		label.font 				= Resources.Load<Font>(NUMBER_FONT);
		label.alignment 		= TextAnchor.MiddleCenter;
		rt						= label.GetComponent<RectTransform>();
		rt.offsetMax			= new Vector2(100, 50);
		rt.offsetMin			= new Vector2(-100, -50);
		stageText.transform.localPosition	= new Vector3(0.0f, 25, 0.0f);
		stageText.transform.SetParent(stageObject.transform, false);
		
		GameObject clearedObject 	= new GameObject("clearedObject");
		image 				= clearedObject.AddComponent<Image>();
		image.sprite 		= Resources.Load<Sprite> ("Images/Game/score_bg");
		//nativeSize	
		image.SetNativeSize();
		clearedObject.transform.SetParent(gameView.transform, false);
		clearedObject.transform.localPosition = new Vector3(W_WIDTH/2 - 160.0f, W_HEIGHT/2 - 80.0f, 0);
		
		// setCleared, setBubbles, setTime and showResult find clearedLabel, bubblesLabel and
		// timeLabel by name, so each name must stay unique in the scene.
		GameObject clearedLabel = new GameObject("clearedLabel");
		label 				= clearedLabel.AddComponent<Text>();
		label.text 			= "0%";
		label.fontSize 		= 50;
		label.font 			= Resources.Load<Font>(NUMBER_FONT);
		label.alignment 	= TextAnchor.MiddleCenter;
		rt					= label.GetComponent<RectTransform>();
		rt.offsetMax		= new Vector2(100, 50);
		rt.offsetMin		= new Vector2(-100, -50);
		clearedLabel.transform.localPosition	= new Vector3(0.0f, -25, 0.0f);
		clearedLabel.transform.SetParent(clearedObject.transform, false);
		
		GameObject clearedText 		= new GameObject("clearedText");
		label 					= clearedText.AddComponent<Text>();
		label.text 				= "CLEARED";
		label.fontSize 			= 30;
		label.font 				= Resources.Load<Font>(NUMBER_FONT);
		label.alignment 		= TextAnchor.MiddleCenter;
		rt						= label.GetComponent<RectTransform>();
		rt.offsetMax			= new Vector2(100, 50);
		rt.offsetMin			= new Vector2(-100, -50);
		clearedText.transform.localPosition	= new Vector3(0.0f, 25, 0.0f);
		clearedText.transform.SetParent(clearedObject.transform, false);
		
		GameObject bubblesObject 	= new GameObject("bubblesObject");
		image 						= bubblesObject.AddComponent<Image>();
		image.sprite 				= Resources.Load<Sprite> ("Images/Game/score_bg");
		//nativeSize	
		image.SetNativeSize();
		bubblesObject.transform.SetParent(gameView.transform, false);
		if (isHDScreen) {
			bubblesObject.transform.localPosition	= new Vector3(-W_WIDTH/2 + 160.0f, -W_HEIGHT/2 + 50.0f + W_HEIGHT * 0.088f, 0);
		} else {
			bubblesObject.transform.localPosition	= new Vector3(-W_WIDTH/2 + 160.0f, -W_HEIGHT/2 + 80.0f, 0);
		}
		
		GameObject bubblesLabel 	= new GameObject("bubblesLabel");
		label 						= bubblesLabel.AddComponent<Text>();
		label.text 					= "0/0";
		label.fontSize 				= 45;
		label.font 					= Resources.Load<Font>(NUMBER_FONT);
		label.alignment 			= TextAnchor.MiddleCenter;
		rt							= label.GetComponent<RectTransform>();
		rt.offsetMax				= new Vector2(100, 50);
		rt.offsetMin				= new Vector2(-100, -50);
		bubblesLabel.transform.localPosition	= new Vector3(0.0f, -25, 0.0f);
		bubblesLabel.transform.SetParent(bubblesObject.transform, false);
		
		GameObject bubblesText 		= new GameObject("bubblesText");
		label 						= bubblesText.AddComponent<Text>();
		label.text 					= "BUBBLES";
		label.fontSize 				= 30;
		label.font 					= Resources.Load<Font>(NUMBER_FONT);
		label.alignment 			= TextAnchor.MiddleCenter;
		rt							= label.GetComponent<RectTransform>();
		rt.offsetMax				= new Vector2(100, 50);
		rt.offsetMin				= new Vector2(-100, -50);
		bubblesText.transform.localPosition	= new Vector3(0.0f, 25, 0.0f);
		bubblesText.transform.SetParent(bubblesObject.transform, false);
		
		// On screens that are not tall, the bubbles box is pushed 500 units further down, below
		// the visible area. It still exists, so setBubbles and showResult still find its label.
		if (!isHDScreen) {
			bubblesObject.transform.localPosition		+= new Vector3(0.0f, -500.0f, 0);
		}
		
		GameObject timeObject 	= new GameObject("timeObject");
		image 					= timeObject.AddComponent<Image>();
		image.sprite 			= Resources.Load<Sprite> ("Images/Game/score_bg");
		//nativeSize	
		image.SetNativeSize();
		timeObject.transform.SetParent(gameView.transform, false);
		if (isHDScreen) {
			timeObject.transform.localPosition		= new Vector3(W_WIDTH/2 - 160.0f, -W_HEIGHT/2 + 50.0f + W_HEIGHT * 0.088f, 0);
		} else {
			timeObject.transform.localPosition		= new Vector3(W_WIDTH/2 - 160.0f, -W_HEIGHT/2 + 80.0f, 0);
		}
		
		GameObject timeLabel 			= new GameObject("timeLabel");
		label 						= timeLabel.AddComponent<Text>();
		label.text 					= "0s";
		label.fontSize 				= 45;
		label.font 					= Resources.Load<Font>(NUMBER_FONT);
		label.alignment 			= TextAnchor.MiddleCenter;
		rt							= label.GetComponent<RectTransform>();
		rt.offsetMax				= new Vector2(100, 50);
		rt.offsetMin				= new Vector2(-100, -50);
		timeLabel.transform.localPosition		= new Vector3(0.0f, -25, 0.0f);
		timeLabel.transform.SetParent(timeObject.transform, false);
		
		GameObject timeText 			= new GameObject("timeText");
		label 						= timeText.AddComponent<Text>();
		label.text 					= "TIME";
		label.fontSize 				= 30;
		label.font 					= Resources.Load<Font>(NUMBER_FONT);
		label.alignment 			= TextAnchor.MiddleCenter;
		rt							= label.GetComponent<RectTransform>();
		rt.offsetMax				= new Vector2(100, 50);
		rt.offsetMin				= new Vector2(-100, -50);
		timeText.transform.localPosition		= new Vector3(0.0f, 25, 0.0f);
		timeText.transform.SetParent(timeObject.transform, false);
		
		GameObject pauseButton = new GameObject("pauseButton");
		button 	= pauseButton.AddComponent<Button>();
		image	= pauseButton.AddComponent<Image>();
		image.sprite = Resources.Load<Sprite> ("Images/Game/pause");
		//nativeSize	
		image.SetNativeSize();
		
		button.image = image;
		pauseButton.transform.localPosition = new Vector3(0.0f, W_HEIGHT/2 - 80.0f, 0.0f);
		pauseButton.transform.SetParent(gameView.transform, false);
		button.onClick.AddListener(onPause);
	}
	
	/// <summary>
	/// Returns one half of a wheel layout as "a,b|a,b|…". initWheelBubble reads the first number as
	/// the row index j and the second as the horizontal index i, then adds the mirror image across
	/// the vertical axis. The argument is (currentStageID-1)%54, so stages 1, 55, 109 and 163 share
	/// one layout and differ only in colour count. Empty entries, such as those from "||" or a
	/// trailing "|", split into fewer than two fields and the caller skips them. A type with no
	/// case returns an empty string and places no bubbles.
	/// </summary>
	private string getPatternData(int patternType) {
		string data = string.Empty;
		
		switch (patternType) {
		case 0:
			data = "3,0|3,1|2,0|2,1|2,2|1,0|1,1|1,2|0,0|0,1|0,2|0,3|-1,0|-1,1|-1,2|-2,0|-2,1|-2,2|-3,0|-3,1";
			break;
		case 16:
			data = "4,0|4,1|4,2|3,0|3,1|3,2|2,0|2,1|2,2|2,3|1,0|1,1|1,2|1,3|0,0|0,1|0,2|0,3|0,4|-1,0|-1,1|-1,2|-1,3|-2,0|-2,1|-2,2|-2,3|-3,0|-3,1|-3,2|-4,0|-4,1|-4,2";
			break;
		case 24:
			data = "5,0|5,1|5,2|4,0|4,1|4,2|4,3|3,0|3,1|3,2|3,3|2,0|2,1|2,2|2,3|2,4|1,0|1,1|1,2|1,3|1,4|0,0|0,1|0,2|0,3|0,4|0,5|-1,0|-1,1|-1,2|-1,3|-1,4|-2,0|-2,1|-2,2|-2,3|-2,4|-3,0|-3,1|-3,2|-3,3|-4,0|-4,1|-4,2|-4,3|-5,0|-5,1|-5,2";
			break;
		case 37:
			data = "6,0|6,1|6,2|6,3|5,0|5,1|5,2|5,3|4,0|4,1|4,2|4,3|4,4|3,0|3,1|3,2|3,3|3,4|2,0|2,1|2,2|2,3|2,4|2,5|1,0|1,1|1,2|1,3|1,4|1,5|0,0|0,1|0,2|0,3|0,4|0,5|0,6|-1,0|-1,1|-1,2|-1,3|-1,4|-1,5|-2,0|-2,1|-2,2|-2,3|-2,4|-2,5|-3,0|-3,1|-3,2|-3,3|-3,4|-4,0|-4,1|-4,2|-4,3|-4,4|-5,0|-5,1|-5,2|-5,3|-6,0|-6,1|-6,2|-6,3";
			break;
		case 53:
			data = "7,0|7,1|7,2|7,3|6,0|6,1|6,2|6,3|6,4|5,0|5,1|5,2|5,3|5,4|4,0|4,1|4,2|4,3|4,4|4,5|3,0|3,1|3,2|3,3|3,4|3,5|2,0|2,1|2,2|2,3|2,4|2,5|2,6|1,0|1,1|1,2|1,3|1,4|1,5|1,6|0,0|0,1|0,2|0,3|0,4|0,5|0,6|0,7|-1,0|-1,1|-1,2|-1,3|-1,4|-1,5|-1,6|-2,0|-2,1|-2,2|-2,3|-2,4|-2,5|-2,6|-3,0|-3,1|-3,2|-3,3|-3,4|-3,5|-4,0|-4,1|-4,2|-4,3|-4,4|-4,5|-5,0|-5,1|-5,2|-5,3|-5,4|-6,0|-6,1|-6,2|-6,3|-6,4|-7,0|-7,1|-7,2|-7,3";
			break;
			
		case 4:
			data = "3,0|3,1|2,1|2,2|1,0|1,2|0,0|0,1|0,2|0,3|-1,0|-1,2|-2,1|-2,2|-3,0|-3,1";
			break;
		case 18:
			data = "4,0|4,1|4,2|3,1|3,2|2,1|2,3|1,0|1,3|0,0|0,1|0,2|0,3|0,4|-1,0|-1,3|-2,1|-2,3|-3,1|-3,2|-4,0|-4,1|-4,2";
			break;
		case 28:
			data = "5,0|5,1|5,2|4,2|4,3|3,1|3,3|2,1|2,4|1,0|1,4|0,0|0,1|0,2|0,3|0,4|0,5|-1,0|-1,4|-2,1|-2,4|-3,1|-3,3|-4,2|-4,3|-5,0|-5,1|-5,2";
			break;
		case 34:
			data = "6,0|6,1|6,2|6,3|5,2|5,3|4,2|4,4|3,1|3,4|2,1|2,5|1,0|1,5|0,0|0,1|0,2|0,3|0,4|0,5|0,6|-1,0|-1,5|-2,1|-2,5|-3,1|-3,4|-4,2|-4,4|-5,2|-5,3|-6,0|-6,1|-6,2|-6,3";
			break;
		case 51:
			data = "7,0|7,1|7,2|7,3|6,3|6,4|5,2|5,4|4,2|4,5|3,1|3,5|2,1|2,6|1,0|1,6|0,0|0,1|0,2|0,3|0,4|0,5|0,6|0,7|-1,0|-1,6|-2,1|-2,6|-3,1|-3,5|-4,2|-4,5|-5,2|-5,4|-6,3|-6,4|-7,0|-7,1|-7,2|-7,3";
			break;
			
		case 5:
			data = "4,0|3,0|2,0|2,1|1,0|1,1|0,0|0,1|0,2|-1,0|-1,1|-2,0|-2,1|-3,0|-4,0";
			break;
		case 25:
			data = "6,0|5,0|4,0|4,1|3,0|3,1|2,0|2,1|2,2|1,0|1,1|1,2|0,0|0,1|0,2|0,3|-1,0|-1,1|-1,2|-2,0|-2,1|-2,2|-3,0|-3,1|-4,0|-4,1|-5,0|-6,0";
			break;
		case 49:
			data = "8,0|7,0|6,0|6,1|5,0|5,1|4,0|4,1|4,2|3,0|3,1|3,2|2,0|2,1|2,2|2,3|1,0|1,1|1,2|1,3|0,0|0,1|0,2|0,3|0,4|-1,0|-1,1|-1,2|-1,3|-2,0|-2,1|-2,2|-2,3|-3,0|-3,1|-3,2|-4,0|-4,1|-4,2|-5,0|-5,1|-6,0|-6,1|-7,0|-8,0";
			break;
		case 11:
			data = "6,0|5,0||4,1|3,0|3,1|2,1|2,2|1,0|1,2|0,0|0,1|0,2|0,3|-1,0|-1,2|-2,1|-2,2|-3,0|-3,1|-4,1|-5,0|-6,0";
			break;
		case 30:
			data = "8,0|7,0|6,1|5,1|4,0|4,1|4,2|3,1|3,2|2,1|2,3|1,0|1,3|0,0|0,1|0,2|0,3|0,4|-1,0|-1,3|-2,1|-2,3|-3,1|-3,2|-4,0|-4,1|-4,2|-5,1|-6,1|-7,0|-8,0";
			break;
		case 41:
			data = "8,0|7,0|6,0|6,1|5,0|5,1|4,1|4,2|3,1|3,2|2,2|2,3|1,0|1,1|1,2|1,3|0,0|0,1|0,2|0,3|0,4|-1,0|-1,1|-1,2|-1,3|-2,2|-2,3|-3,1|-3,2|-4,1|-4,2|-5,0|-5,1|-6,0|-6,1|-7,0|-8,0";
			break;
			
		case 1:
			data = "4,0|3,0|2,0|2,1|1,0|1,1|0,0|0,1|0,2|-1,0|-1,1|-1,2|-2,0|-2,1|-2,2|-2,3";
			break;
		case 23:
			data = "6,0|5,0|4,0|4,1|3,0|3,1|2,0|2,1|2,2|1,0|1,1|1,2|0,0|0,1|0,2|0,3|-1,0|-1,1|-1,2|-1,3|-2,0|-2,1|-2,2|-2,3|-2,4|-3,0|-3,1|-3,2|-3,3|-3,4";
			break;
		case 42:
			data = "8,0|7,0|6,0|6,1|5,0|5,1|4,0|4,1|4,2|3,0|3,1|3,2|2,0|2,1|2,2|2,3|1,0|1,1|1,2|1,3|0,0|0,1|0,2|0,3|0,4|-1,0|-1,1|-1,2|-1,3|-1,4|-2,0|-2,1|-2,2|-2,3|-2,4|-2,5|-3,0|-3,1|-3,2|-3,3|-3,4|-3,5|-4,0|-4,1|-4,2|-4,3|-4,4|-4,5|-4,6";
			break;
		case 12:
			data = "6,0|5,0|4,1|3,0|3,1|2,1|2,2|1,0|1,2|0,0|0,1|0,2|0,3|-1,0|-1,2|-1,3|-2,1|-2,2|-2,4|-3,0|-3,1|-3,2|-3,3|-3,4";
			break;
		case 48:
			data = "8,0|7,0|6,1|5,1|4,0|4,1|4,2|3,1|3,2|2,1|2,3|1,0|1,3|0,0|0,1|0,2|0,3|0,4|-1,0|-1,3|-1,4|-2,1|-2,3|-2,5|-3,1|-3,2|-3,5|-4,0|-4,1|-4,2|-4,3|-4,4|-4,5|-4,6";
			break;
			
		case 6:
			data = "4,0|3,0|2,0|2,1|2,2|2,3|1,0|1,1|1,2|0,0|0,1|0,2|-1,0|-1,1|-1,2|-2,0|-2,1|-2,2|-2,3|-3,0|-4,0";
			break;
		case 26:
			data = "6,0|5,0|4,0|4,1|3,0|3,1|3,2|3,3|3,4|2,0|2,1|2,2|2,3|2,4|1,0|1,1|1,2|1,3|0,0|0,1|0,2|0,3|-1,0|-1,1|-1,2|-1,3|-2,0|-2,1|-2,2|-2,3|-2,4|-3,0|-3,1|-3,2|-3,3|-3,4|-4,0|-4,1|-5,0|-6,0";
			break;
		case 44:
			data = "8,0|7,0|6,0|6,1|5,0|5,1|4,0|4,1|4,2|4,3|4,4|4,5|4,6|3,0|3,1|3,2|3,3|3,4|3,5|2,0|2,1|2,2|2,3|2,4|2,5|1,0|1,1|1,2|1,3|1,4|0,0|0,1|0,2|0,3|0,4|-1,0|-1,1|-1,2|-1,3|-1,4|-2,0|-2,1|-2,2|-2,3|-2,4|-2,5|-3,0|-3,1|-3,2|-3,3|-3,4|-3,5|-4,0|-4,1|-4,2|-4,3|-4,4|-4,5|-4,6|-5,0|-5,1|-6,0|-6,1|-7,0|-8,0";
			break;
		case 10:
			data = "6,0|5,0|4,1|3,0|3,1|3,2|3,3|3,4|2,1|2,2|2,4|1,0|1,2|1,3|0,0|0,1|0,2|0,3|-1,0|-1,2|-1,3|-2,1|-2,2|-2,4|-3,0|-3,1|-3,2|-3,3|-3,4|-4,1|-5,0|-6,0";
			break;
		case 39:
			data = "8,0|7,0|6,1|5,1|4,0|4,1|4,2|4,3|4,4|4,5|4,6|3,1|3,2|3,5|2,1|2,3|2,5|1,0|1,3|1,4|0,0|0,1|0,2|0,3|0,4|-1,0|-1,3|-1,4|-2,1|-2,3|-2,5|-3,1|-3,2|-3,5|-4,0|-4,1|-4,2|-4,3|-4,4|-4,5|-4,6|-5,1|-6,1|-7,0|-8,0";
			break;
			
		case 2:
			data = "3,1|3,2|3,3|2,1|2,2|2,3|2,4|1,0|1,1|1,2|1,3|1,4|0,0|0,1|0,2|0,3|0,4|-1,0|-1,1|-1,2|-1,3|-2,0|-2,1|-2,2|-3,0|-3,1|-4,0";
			break;
		case 21:
			data = "4,3|3,1|3,2|3,3|3,4|2,1|2,2|2,3|2,4|2,5|1,0|1,1|1,2|1,3|1,4|1,5|0,0|0,1|0,2|0,3|0,4|0,5|-1,0|-1,1|-1,2|-1,3|-1,4|-2,0|-2,1|-2,2|-2,3|-3,0|-3,1|-3,2|-4,0|-4,1|-4,2|-5,0|-6,0";
			break;
		case 36:
			data = "4,3|4,4|3,1|3,2|3,3|3,4|3,5|2,1|2,2|2,3|2,4|2,5|2,6|1,0|1,1|1,2|1,3|1,4|1,5|1,6|0,0|0,1|0,2|0,3|0,4|0,5|0,6|-1,0|-1,1|-1,2|-1,3|-1,4|-1,5|-2,0|-2,1|-2,2|-2,3|-2,4|-3,0|-3,1|-3,2|-3,3|-4,0|-4,1|-4,2|-4,3|-5,0|-5,1|-6,0|-6,1|-7,0|-8,0";
			break;
		case 13:
			data = "3,0|3,1|3,2|2,0|2,1|2,2|1,0|1,1|1,2|0,0|0,1|0,2|-1,0|-1,1|-1,2|-2,0|-2,1|-2,2|-3,0|-3,1|-3,2";
			break;
		case 19:
			data = "4,0|4,1|4,2|4,3|3,0|3,1|3,2|3,3|2,0|2,1|2,2|2,3|1,0|1,1|1,2|1,3|0,0|0,1|0,2|0,3|-1,0|-1,1|-1,2|-1,3|-2,0|-2,1|-2,2|-2,3|-3,0|-3,1|-3,2|-3,3|-4,0|-4,1|-4,2|-4,3|";
			break;
		case 29:
			data = "5,0|5,1|5,2|5,3|5,4|4,0|4,1|4,2|4,3|4,4|3,0|3,1|3,2|3,3|3,4|2,0|2,1|2,2|2,3|2,4|1,0|1,1|1,2|1,3|1,4|0,0|0,1|0,2|0,3|0,4|-1,0|-1,1|-1,2|-1,3|-1,4|-2,0|-2,1|-2,2|-2,3|-2,4|-3,0|-3,1|-3,2|-3,3|-3,4|-4,0|-4,1|-4,2|-4,3|-4,4|-5,0|-5,1|-5,2|-5,3|-5,4";
			break;
		case 45:
			data = "6,0|6,1|6,2|6,3|6,4|6,5|5,0|5,1|5,2|5,3|5,4|5,5|4,0|4,1|4,2|4,3|4,4|4,5|3,0|3,1|3,2|3,3|3,4|3,5|2,0|2,1|2,2|2,3|2,4|2,5|1,0|1,1|1,2|1,3|1,4|1,5|0,0|0,1|0,2|0,3|0,4|0,5|-1,0|-1,1|-1,2|-1,3|-1,4|-1,5|-2,0|-2,1|-2,2|-2,3|-2,4|-2,5|-3,0|-3,1|-3,2|-3,3|-3,4|-3,5|-4,0|-4,1|-4,2|-4,3|-4,4|-4,5|-5,0|-5,1|-5,2|-5,3|-5,4|-5,5|-6,0|-6,1|-6,2|-6,3|-6,4|-6,5";
			break;
			
		case 3:
			data = "4,0|3,0|2,1|1,1|0,0|0,1|0,2|-1,2|-2,3";
			break;
		case 33:
			data = "6,0|5,0|4,0|4,1|3,0|3,1|2,1|2,2|1,0|1,1|1,2|0,0|0,1|0,2|0,3|-1,0|-1,1|-1,2|-1,3|-2,3|-2,4|-3,3|-3,4";
			break;
		case 40:
			data = "8,0|7,0|6,0|6,1|5,0|5,1|4,1|4,2|3,1|3,2|2,2|2,3|1,0|1,1|1,2|1,3|0,0|0,1|0,2|0,3|0,4|-1,0|-1,1|-1,2|-1,3|-1,4|-2,4|-2,5|-3,4|-3,5|-4,5|-4,6";
			break;
		case 9:
			data = "3,1|2,1|1,0|0,0|0,1|0,2|0,3|-1,0|-2,1|-3,1";
			break;
		case 17:
			data = "4,2|3,1|2,0|2,1|1,0|1,1|0,0|0,1|0,2|0,3|0,4|-1,0|-1,1|-2,0|-2,1|-3,1|-4,2";
			break;
		case 27:
			data = "5,2|4,2|3,1|2,0|2,1|1,0|1,1|0,0|0,1|0,2|0,3|0,4|0,5|-1,0|-1,1|-2,0|-2,1|-3,1|-4,2|-5,2|";
			break;
		case 35:
			data = "6,3|5,2|4,2|3,0|3,1|2,0|2,1|2,2|1,0|1,1|1,2|0,0|0,1|0,2|0,3|0,4|0,5|0,6|-1,0|-1,1|-1,2|-2,0|-2,1|-2,-2|-3,0|-3,1|-4,2|-5,2|-6,3";
			break;
		case 52:
			data = "7,3|6,3|5,2|4,2|3,0|3,1|2,0|2,1|2,2|1,0|1,1|1,2|0,0|0,1|0,2|0,3|0,4|0,5|0,6|0,7|-1,0|-1,1|-1,2|-2,0|-2,1|-2,-2|-3,0|-3,1|-4,2|-5,2|-6,3|-7,3";
			break;
			
		case 7:
			data = "3,1|3,2|2,1|2,2|1,0|1,1|0,0|0,1|-1,0|-1,1|-2,1|-2,2|-3,1|-3,2";
			break;
		case 20:
			data = "4,2|4,3|3,1|3,2|2,1|2,2|1,0|1,1|0,0|0,1|-1,0|-1,1|-2,1|-2,2|-3,1|-3,2|-4,2|-4,3|";
			break;
		case 31:
			data = "5,1|5,2|5,3|4,1|4,2|4,3|3,0|3,1|3,2|2,0|2,1|2,2|1,0|1,1|0,0|0,1|-1,0|-1,1|-2,0|-2,1|-2,2|-3,0|-3,1|-3,2|-4,1|-4,2|-4,3|-5,1|-5,2|-5,3";
			break;
		case 38:
			data = "6,2|6,3|6,4|5,1|5,2|5,3|4,1|4,2|4,3|3,0|3,1|3,2|2,0|2,1|2,2|1,0|1,1|0,0|0,1|-1,0|-1,1|-2,0|-2,1|-2,2|-3,0|-3,1|-3,2|-4,1|-4,2|-4,3|-5,1|-5,2|-5,3|-6,2|-6,3|-6,4|";
			break;
		case 43:
			data = "7,2|7,3|7,4|6,2|6,3|6,4|5,1|5,2|5,3|4,1|4,2|4,3|3,0|3,1|3,2|2,0|2,1|2,2|1,0|1,1|0,0|0,1|-1,0|-1,1|-2,0|-2,1|-2,2|-3,0|-3,1|-3,2|-4,1|-4,2|-4,3|-5,1|-5,2|-5,3|-6,2|-6,3|-6,4|-7,2|-7,3|-7,4";
			break;
		case 14:
			data = "2,0|2,4|2,5|1,0|1,3|1,4|0,0|0,1|0,3|0,4|-1,0|-1,1|-1,2|-1,3|-2,1|-2,2|-2,3|-3,1|-3,2|-4,2";
			break;
		case 22:
			data = "2,0|2,5|2,6|1,0|1,4|1,5|0,0|0,1|0,4|0,5|-1,0|-1,1|-1,3|-1,4|-2,1|-2,2|-2,3|-2,4|-3,1|-3,2|-3,3|-4,2|-4,3|-5,2";
			break;
		case 46:
			data = "4,0|4,6|4,7|4,8|3,0|3,5|3,6|3,7|2,0|2,1|2,5|2,6|2,7|1,0|1,1|1,4|1,5|1,6|0,0|0,1|0,2|0,4|0,5|0,6|-1,0|-1,1|-1,2|-1,3|-1,4|-1,5|-2,1|-2,2|-2,3|-2,4|-2,5|-3,1|-3,2|-3,3|-3,4|-4,2|-4,3|-4,4|-5,2|-5,3|-6,3";
			break;
			
		case 8:
			data = "2,1|2,2|2,3|1,0|1,3|0,0|0,4|-1,0|-1,3|-2,1|-2,2|-2,3";
			break;
		case 47:
			data = "3,0|3,1|3,2|3,3|2,0|2,1|2,2|2,3|2,4|1,0|1,3|1,4|0,0|0,4|0,5|-1,0|-1,3|-1,4|-2,0|-2,1|-2,2|-2,3|-2,4|-3,0|-3,1|-3,2|-3,3";
			break;
			
		case 15:
			data = "3,1|3,2|3,3|3,4|2,1|2,5|1,0|1,5|0,0|0,6|-1,0|-1,5|-2,1|-2,5|-3,1|-3,2|-3,3|-3,4";
			break;
		case 32:
			data = "4,1|4,2|4,3|4,4|4,5|3,0|3,1|3,2|3,3|3,4|3,5|2,0|2,1|2,5|2,6|1,0|1,5|1,6|0,0|0,6|0,7|-1,0|-1,5|-1,6|-2,0|-2,1|-2,5|-2,6|-3,0|-3,1|-3,2|-3,3|-3,4|-3,5|-4,1|-4,2|-4,3|-4,4|-4,5|";
			break;
		case 50:
			data = "4,1|4,2|4,3|4,4|4,5|3,0|3,1|3,2|3,3|3,4|3,5|2,0|2,1|2,2|2,3|2,4|2,5|2,6|1,0|1,1|1,4|1,5|1,6|0,0|0,1|0,5|0,6|0,7|-1,0|-1,1|-1,4|-1,5|-1,6|-2,0|-2,1|-2,2|-2,3|-2,4|-2,5|-2,6|-3,0|-3,1|-3,2|-3,3|-3,4|-3,5|-4,1|-4,2|-4,3|-4,4|-4,5|";
			break;
		}
		
		return data;
	}
	
	/// <summary>
	/// Creates all 441 cells under wheelPanel, empty and transparent. It then colours the pattern
	/// cells and their mirrors, gives the centre the cage colour, and counts the result into
	/// currentBubbleCount, currentColorCount and bubbleCount. NewGame must set stageColorCount and
	/// cageColor before calling it.
	/// </summary>
	private void initWheelBubble() {
		for (int i = -10; i <= 10; i ++) {
			for (int j = -10; j <= 10; j ++) {
				//Hexagonal Lattice Fundamentals
				GameObject bubbleObject = new GameObject("Bubble:" + i + ":" + j);
				bubbleObjects[i + 10, j + 10] = bubbleObject;
				
				Image image = bubbleObject.AddComponent<Image>();
				bubbleObject.transform.SetParent(wheelPanel.transform, false);
				
				// Hexagonal layout with 40-unit spacing: the row height is 20·√3 ≈ 34.64, and odd
				// rows are shifted right by 20. Example: i 2 on row 1 lies at (100, 34.64). For
				// negative odd j, j%2 is -1 in C#, which also takes the else branch.
				if (j%2 == 0) {
					bubbleObject.transform.localPosition = new Vector3(40.0f * i, 20.0f * Mathf.Sqrt(3f) * j, 0.0f);
				} else {
					bubbleObject.transform.localPosition = new Vector3(20.0f + 40.0f * i, 20.0f * Mathf.Sqrt(3f) * j, 0.0f);
				}
				
				Bubble bubble = bubbleObject.AddComponent<Bubble>();
				bubble.color = 0;
                image.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			}
		}
		
		string patternData = getPatternData((currentStageID - 1) % 54);
		string[] patternDatas = patternData.Split('|');
		for (int i = 0; i < patternDatas.Length; i ++) {
			string[] data = patternDatas[i].Split(',');
			if (data.Length < 2) {
				continue;
			}
			// The pair is swapped: the entry "3,0" names the cell "Bubble:0:3", i.e. i 0 on row j
			// 3.
			int row = int.Parse(data[1]);
			int col = int.Parse(data[0]);
			
			// The pattern never sets the centre; it receives the cage colour after the loop.
			if (row == 0 && col == 0) {
				continue;
			}
			
			int color;
			int color2;
			
			// These three cells and their mirrors are exactly the six hex neighbours of the
			// centre. 85 % of the time their colours exclude cageColor.
			if ((row == 1 && col == 0) || (row == 0 && col == 1) || (row == 0 && col == -1)) {
				if (UnityEngine.Random.Range(0, 100) < 85) {
					color = UnityEngine.Random.Range(1, this.stageColorCount);
					color2 = UnityEngine.Random.Range(1, this.stageColorCount);
					// Range(1, n) returns 1 to n-1, and values at or above cageColor shift up by
					// one, which yields every colour except cageColor. Example: with 4 colours and
					// cage colour 2, the values 1, 2, 3 map to 1, 3, 4.
					if (color >= this.cageColor) {
						color += 1;
					}
					if (color2 >= this.cageColor) {
						color2 += 1;
					}
				} else {
					// Integer Range excludes its upper bound, so the +1 makes every colour from 1
					// to stageColorCount possible.
					color = UnityEngine.Random.Range(1, this.stageColorCount + 1);
					color2 = UnityEngine.Random.Range(1, this.stageColorCount + 1);
				}
			} else {
				color = UnityEngine.Random.Range(1, this.stageColorCount + 1);
				color2 = UnityEngine.Random.Range(1, this.stageColorCount + 1);
			}
			
			// The cell is found by name, so wheelPanel must be active. Every path into NewGame
			// runs with gameView active.
			GameObject bubbleObject 	= GameObject.Find("Bubble:" + row + ":" + col);
			Image image 				= bubbleObject.GetComponent<Image>();
			image.color					= new Color(1.0f, 1.0f, 1.0f, 1.0f);
			image.sprite 				= Resources.Load<Sprite> ("Images/Bubble/bb_" + color);
			image.SetNativeSize();
			Bubble bubble 				= bubbleObject.GetComponent<Bubble>();
			bubble.color = color;
			
			// Mirror across the vertical axis on the same row. Even rows map i to -i; odd rows map
			// i to -i-1 because of their 20-unit shift. Example: i 2 on row 1 (x 100) mirrors to i
			// -3 (x 20 - 120 = -100).
			int col2 = (col%2 == 0) ? -row : -row - 1;
			int row2 = col;
			
			GameObject bubbleObject2 	= GameObject.Find("Bubble:" + col2 + ":" + row2);
			Image image2  				= bubbleObject2.GetComponent<Image>();
			image2.color				= new Color(1.0f, 1.0f, 1.0f, 1.0f);
			image2.sprite 				= Resources.Load<Sprite> ("Images/Bubble/bb_" + color2);
			image2.SetNativeSize();
			Bubble bubble2 				= bubbleObject2.GetComponent<Bubble>();
			bubble2.color = color2;
		}
		
		// The centre cell's image stays transparent because cageObject draws the cage. Its colour
		// still makes it count as a bubble, take part in matches and anchor the connectivity
		// check.
		GameObject cageBubbleObject	= GameObject.Find("Bubble:" + 0 + ":" + 0);
		Bubble cage					= cageBubbleObject.GetComponent<Bubble>();
		cage.color					= cageColor;
		
		// Recount from scratch. bubbleCount keeps this starting value as the 100 % baseline.
		currentBubbleCount = 0;
		for (int i = 0; i < 7; i ++) {
			currentColorCount[i] = 0;
		}
		for (int i = -10; i <= 10; i ++) {
			for (int j = -10; j <= 10; j ++) {
				GameObject bubbleObject 	= bubbleObjects[i + 10, j + 10];
				Bubble bubble				= bubbleObject.GetComponent<Bubble>();
				if (bubble.color > 0) {
					currentBubbleCount++;
					currentColorCount[bubble.color-1]++;
				}
			}
		}
		bubbleCount = currentBubbleCount;
	}
	
	/// <summary>
	/// Restarts the cage's animation counter, so the escape animation in FixedUpdate begins at its
	/// first phase.
	/// </summary>
	private void StartCageAnimation() {
		Bubble bubble = cageObject.GetComponent<Bubble>();
		bubble.animationStep = 1;
	}
	
	/// <summary>
	/// Makes a detached copy of a popped or dropped bubble for the falling animation; the lattice
	/// cell itself is only emptied. The start velocity is random within ±2, plus 0.15 % of the shot
	/// velocity; a straight-up 1400 shot adds 2.1 upward. FixedUpdate fades and moves the copy
	/// through aniList.
	/// </summary>
	private void CreateAnimatedBubble(int color, Vector3 position, Vector3 movingBubbleV) {
		GameObject newBubbleObject = new GameObject("AnimatedBubble");
		Image image 				= newBubbleObject.AddComponent<Image>();
		image.sprite 				= Resources.Load<Sprite> ("Images/Bubble/bb_" + color);
		image.SetNativeSize();
		
		newBubbleObject.transform.SetParent(gamePanel.transform, false);
		newBubbleObject.transform.localPosition = position;
		Bubble bubble = newBubbleObject.AddComponent<Bubble>();
		bubble.animationStep = 1;
		bubble.color = color;
		bubble.v				= new Vector3(
			UnityEngine.Random.Range(-2.0f, 2.0f) + movingBubbleV.x * 0.0015f, 
			UnityEngine.Random.Range(-2.0f, 2.0f) + movingBubbleV.y * 0.0015f, 
			0.0f
		);
		this.aniList.Add(newBubbleObject);
	}
	
	/// <summary>
	/// Sends three random bubbles toward the wheel. Type 0 launches two from the upper and lower
	/// left and one from the right; type 1 mirrors that. Each velocity is twice the negated offset,
	/// so a bubble would reach the wheel centre in 0.5 s. FixedUpdate moves them by name
	/// ("BubbleRandom:i") and attaches them on contact. isAdding blocks shooting until all three
	/// have landed.
	/// </summary>
	private void CreateBubbleAdd() {
		int type = UnityEngine.Random.Range(0, 2);
		for (int i = 0; i < 3; i ++) {
			int color = UnityEngine.Random.Range(1, this.stageColorCount + 1);
			GameObject newBubbleObject = new GameObject("BubbleRandom:" + i);
			Image image 				= newBubbleObject.AddComponent<Image>();
			image.sprite 				= Resources.Load<Sprite> ("Images/Bubble/bb_" + color);
			image.SetNativeSize();
			newBubbleObject.transform.SetParent(gamePanel.transform, false);
			Bubble bubble 				= newBubbleObject.AddComponent<Bubble>();
			bubble.color = color;
			
			if (type == 0) {
				if (i == 0) {
					newBubbleObject.transform.localPosition	= this.wheelPosition + new Vector3(-400.0f, 300.0f, 0);
					bubble.v				= new Vector3(400, -300, 0) * 2.0f;
				} else if (i == 1) {
					newBubbleObject.transform.localPosition	= this.wheelPosition + new Vector3(-400.0f, -300.0f, 0);
					bubble.v				= new Vector3(400, 300, 0) * 2.0f;
				} else {
					newBubbleObject.transform.localPosition	= this.wheelPosition + new Vector3(500.0f, 0.0f, 0);
					bubble.v				= new Vector3(-500, 0, 0) * 2.0f;
				}
			} else {
				if (i == 0) {
					newBubbleObject.transform.localPosition	= this.wheelPosition + new Vector3(400.0f, 300.0f, 0);
					bubble.v				= new Vector3(-400, -300, 0) * 2.0f;
				} else if (i == 1) {
					newBubbleObject.transform.localPosition	= this.wheelPosition + new Vector3(400.0f, -300.0f, 0);
					bubble.v				= new Vector3(-400, 300, 0) * 2.0f;
				} else {
					newBubbleObject.transform.localPosition	= this.wheelPosition + new Vector3(-500.0f, 0.0f, 0);
					bubble.v				= new Vector3(500, 0, 0) * 2.0f;
				}
			}
		}
		
		this.isAdding = true;
	}
	
	/// <summary>
	/// Keeps the ready queue filled. Slot i is named "BubbleReady:i": slot 0 sits at the shooter
	/// and slot i at shooterPosition + (-100-50i, -30). When slot 0 has just been removed, the loop
	/// renames slot 1 to 0, then slot 2 to 1, and so on. A new bubble is created only where no
	/// higher slot exists. A popping shot leaves bubbleReadyCount unchanged, so a new bubble
	/// appears at the back; a miss lowers it, so the queue shrinks by one.
	/// </summary>
	private void CreateNewBubble () {
		// Refill: when a miss leaves one shot, the count returns to 5. The old slot 1 moves to the
		// front, four new slots are created behind it, and three bubbles fly at the wheel.
		if (bubbleReadyCount < 2) {
			bubbleReadyCount = 5;
			CreateBubbleAdd();
		}
		
		for (int i = 0; i < bubbleReadyCount; i ++) {
			int color = UnityEngine.Random.Range(1, this.stageColorCount + 1);
			// Scale shrinks toward the back of the queue: slots 0 and 1 are full size, slot 2 is
			// 6/7 and slot 4 is 4/7.
			float	scale = Mathf.Min((8 - i) / 7.0f, 1.0f);
			
			GameObject oldBubbleObject = GameObject.Find("BubbleReady:" + i);
			if (oldBubbleObject == null) {
				GameObject newBubbleObject	= GameObject.Find("BubbleReady:" + (i + 1));
				if (newBubbleObject != null) {
					newBubbleObject.name = "BubbleReady:" + i;
					newBubbleObject.transform.localPosition	= (i == 0) ? shooterPosition : shooterPosition + new Vector3((-100 - 50 * i), -30.0f, 0.0f);
					newBubbleObject.transform.localScale	= new Vector3(scale, scale, 1);
				} else {
					GameObject bubbleObject		= new GameObject("BubbleReady:" + i);
					Image image					= bubbleObject.AddComponent<Image>();
					image.sprite				= Resources.Load<Sprite> ("Images/Bubble/bb_" + color);
					image.SetNativeSize();
					bubbleObject.transform.localPosition	= (i == 0) ? shooterPosition : shooterPosition + new Vector3((-100 - 50 * i), -30.0f, 0.0f);
					bubbleObject.transform.localScale	= new Vector3(scale, scale, 1);
					bubbleObject.transform.SetParent(gamePanel.transform, false);
					Bubble bubble 				= bubbleObject.AddComponent<Bubble>();
					bubble.color = color;
				}
				
			}
		}
		
		CheckReadyBubble();
	}
	
	/// <summary>
	/// Clouds drift right at 30 to 100 units per second. The first clouds are scattered over the
	/// map; later ones enter at x -600. Integer Range(1, 5) picks cloud_1 to cloud_4.
	/// </summary>
	private void CreateNewCloud(bool isInit) {
		GameObject cloudObject	= new GameObject("Cloud");
		
		Cloud cloud 			= cloudObject.AddComponent<Cloud>();
		cloud.v					= new Vector3(UnityEngine.Random.Range(30, 100), 0, 0);
		
		Image image 			= cloudObject.AddComponent<Image>();
		image.sprite 			= Resources.Load<Sprite> ("Images/Map/cloud_" + UnityEngine.Random.Range(1, 5));
		image.SetNativeSize();
		// Clouds do not receive raycasts, so they never block clicks on the stage eggs beneath
		// them.
		image.raycastTarget		= false;
		
		cloudObject.transform.SetParent(mapObject.transform, false);
		if (isInit) {
			cloudObject.transform.localPosition = new Vector3(UnityEngine.Random.Range(-500, 500), UnityEngine.Random.Range(-1200, 1200), 0);
		} else {
			cloudObject.transform.localPosition = new Vector3(-600, UnityEngine.Random.Range(-1200, 1200), 0);
		}

		this.cloudList.Add(cloudObject);
	}
	
	/// <summary>
	/// Resets the play screen for currentStageID. It removes the previous wheel, cage and front
	/// queue slots, reloads the theme sprites, builds a new wheel and cage, fills the queue and
	/// sets isPlayingReady. Its GameObject.Find calls need gameView to be active.
	/// </summary>
	private void NewGame() {
		// DestroyImmediate is used rather than Destroy. Destroy waits until the end of the frame,
		// so later Find calls in this same call, and new objects with the same names, would still
		// meet the old ones.
		GameObject bubbleObject = GameObject.Find("BubbleReady:0");
		if (bubbleObject != null) {
			DestroyImmediate(bubbleObject);
		}
		GameObject bubbleObject1 = GameObject.Find("BubbleReady:1");
		if (bubbleObject1 != null) {
			DestroyImmediate(bubbleObject1);
		}
		if (wheelPanel != null) {
			DestroyImmediate(wheelPanel);
		}
		if (cageObject != null) {
			DestroyImmediate(cageObject);
		}
		GameObject oldCageBackImage = GameObject.Find("cageBackImage");
		if (oldCageBackImage != null) {
			DestroyImmediate(oldCageBackImage);
		}
		
		// The theme follows the stage being played; stage 30 uses theme 2 art.
		this.themeID = (this.currentStageID-1) / 27 + 1;
		SecurityPlayerPrefs.SetInt("currentStageID", currentStageID);
		
		this.t = 0;
		this.setTime();
		this.bubbleReadyCount = 5;
		
		this.setStage();
		// Stages 1 to 5 use 3 colours. From stage 6, 4 + (id-1)/54 gives 4 up to stage 54, 5 from
		// 55, 6 from 109 and 7 from 163, the most currentColorCount can hold.
		if (this.currentStageID <= 1) {
			this.stageColorCount = 3;
		} else if (this.currentStageID <= 5) {
			this.stageColorCount = 3;
		} else {
			this.stageColorCount = 4 + (this.currentStageID-1) / 54;
		}
		
		this.playSound(this.stageStartSound);
		
		Sprite sprite = Resources.Load<Sprite> ("Images/Game/game_bg_" + themeID);
		this.gamePanel.GetComponent<Image>().sprite	= sprite;
		sprite = Resources.Load<Sprite> ("Images/Game/game_bg_" + themeID + "_top");
		GameObject.Find("topObject").GetComponent<Image>().sprite = sprite;
		sprite = Resources.Load<Sprite> ("Images/Game/game_bg_" + themeID + "_bottom");
		GameObject.Find("bottomObject").GetComponent<Image>().sprite = sprite;
		
		wheelPosition = new Vector3(0.0f, 80.0f, 0.0f);
		wheelPanel = new GameObject("wheelPanel");
		wheelPanel.transform.SetParent(gamePanel.transform, false);
		wheelPanel.transform.localPosition = wheelPosition;
		Wheel wheel 			= wheelPanel.AddComponent<Wheel>();
		// Random start angle, and a spin of 100 to 120 degrees per second in a random direction.
		// FixedUpdate then slows it with angular drag.
		wheel.angle				= UnityEngine.Random.Range(-180.0f, 180.0f);
		wheel.angularVelocity	= ((UnityEngine.Random.Range(0, 2) == 0) ? 1 : -1) * UnityEngine.Random.Range(100.0f, 120.0f);
		
		int color = UnityEngine.Random.Range(1, this.stageColorCount + 1);
		
		// Sibling order sets draw order in the UI. The cage backdrop and the cage are added after
		// wheelPanel, so they are drawn on top of the lattice.
		GameObject cageBackImage = new GameObject("cageBackImage");
		Image image 				= cageBackImage.AddComponent<Image>();
		image.sprite 				= Resources.Load<Sprite> ("Images/Game/cage");
		image.SetNativeSize();
		cageBackImage.transform.SetParent(gamePanel.transform, false);
		cageBackImage.transform.localPosition = wheelPosition;
		
		cageObject = new GameObject("cageObject");
		image 				= cageObject.AddComponent<Image>();
		image.sprite 				= Resources.Load<Sprite> ("Images/Bubble/bb_item" + color);
		image.SetNativeSize();
		cageObject.transform.SetParent(gamePanel.transform, false);
		cageObject.transform.localPosition = wheelPosition;
		cageObject.transform.localScale	= new Vector3(1.0f, 1.0f, 1);
		Bubble cageBubble 			= cageObject.AddComponent<Bubble>();
		cageBubble.color			= color;
		
		this.cageColor = color;
		
		// Order matters: initWheelBubble fills the counts that CreateNewBubble's final
		// CheckReadyBubble reads.
		this.initWheelBubble();
		this.CreateNewBubble();
		
		if (!this.isHDScreen) {
			GoogleMobileAdsScript gmas = this.gameObject.GetComponent<GoogleMobileAdsScript>();
    	    gmas.HideBanner();
		}
		
		// The next Update only turns this into isPlaying and reads no input on that frame.
		this.isPlayingReady = true;
		this.isPlaying = false;
		this.isMoving = false;
		this.isEnding = false;
		this.isAdding = false;
	}
	
	/// <summary>
	/// Builds the title screen: intro art, a start button leading to the map, and four buttons 140
	/// units apart near the bottom for leaderboard, achievements, review and sound.
	/// </summary>
	private void initMainView() {
		GameObject Intro 			= new GameObject("Intro");
		Image image 				= Intro.AddComponent<Image>();
		image.sprite 				= Resources.Load<Sprite> ("Images/Main/intro");
		image.SetNativeSize();
		
		Intro.transform.SetParent(mainView.transform, false);
		Intro.transform.localPosition = Vector3.zero;
		
		GameObject startButton 			= new GameObject("startButton");
		Button button 					= startButton.AddComponent<Button>();
		image 							= startButton.AddComponent<Image>();
		image.sprite 					= Resources.Load<Sprite> ("Images/Main/intro_start");
		image.SetNativeSize();
		button.image					= image;
		
		startButton.transform.localPosition = new Vector3(0, 0, 0);
		startButton.transform.SetParent(mainView.transform, false);
		button.onClick.AddListener(onMap);
		
		GameObject leaderBoardButton 	= new GameObject("leaderBoardButton");
		button 							= leaderBoardButton.AddComponent<Button>();
		image 							= leaderBoardButton.AddComponent<Image>();
		image.sprite 					= Resources.Load<Sprite> ("Images/Main/bt_graph");
		image.SetNativeSize();
		button.image					= image;
		
		leaderBoardButton.transform.localPosition = new Vector3(-210, -W_HEIGHT/2 + 80.0f + W_HEIGHT * 0.088f, 0);
		leaderBoardButton.transform.SetParent(mainView.transform, false);
		button.onClick.AddListener(onLeaderBoard);
		
		GameObject achievementButton 	= new GameObject("achievementButton");
		button 							= achievementButton.AddComponent<Button>();
		image 							= achievementButton.AddComponent<Image>();
		image.sprite 					= Resources.Load<Sprite> ("Images/Main/bt_rank");
		image.SetNativeSize();
		button.image					= image;
		
		achievementButton.transform.localPosition = new Vector3(-70, -W_HEIGHT/2 + 80.0f + W_HEIGHT * 0.088f, 0);
		achievementButton.transform.SetParent(mainView.transform, false);
		button.onClick.AddListener(onAchievement);
		
		GameObject reviewButton 		= new GameObject("reviewButton");
		button 							= reviewButton.AddComponent<Button>();
		image 							= reviewButton.AddComponent<Image>();
		image.sprite 					= Resources.Load<Sprite> ("Images/Main/bt_star");
		image.SetNativeSize();
		button.image					= image;
		
		reviewButton.transform.localPosition = new Vector3(70, -W_HEIGHT/2 + 80.0f + W_HEIGHT * 0.088f, 0);
		reviewButton.transform.SetParent(mainView.transform, false);
		button.onClick.AddListener(onReview);
		
		GameObject soundButton 			= new GameObject("soundButton");
		button 							= soundButton.AddComponent<Button>();
		image 							= soundButton.AddComponent<Image>();
		if (this.isSound) {
			image.sprite 					= Resources.Load<Sprite> ("Images/Main/bt_sound_on_1");
		} else {
			image.sprite 					= Resources.Load<Sprite> ("Images/Main/bt_sound_off_1");
		}
		image.SetNativeSize();
		button.image					= image;
		
		soundButton.transform.localPosition = new Vector3(210, -W_HEIGHT/2 + 80.0f + W_HEIGHT * 0.088f, 0);
		soundButton.transform.SetParent(mainView.transform, false);
		button.onClick.AddListener(onChangeSoundSetting);
	}
	
	/// <summary>
	/// Builds the map page for themeID: a masked, vertical ScrollRect holding the theme image, 27
	/// egg buttons with stars and numbers, a star total, and back, previous and next buttons. It
	/// runs at Start and again from refreshMapView whenever the theme or progress changes.
	/// </summary>
	private void initMapView() {
		GameObject mapScrollView = new GameObject("MapScrollView");
		mapScrollView.AddComponent<Mask>().showMaskGraphic = false;
		mapScrollView.AddComponent<Image>().color	  = Color.white;
		mapScrollView.GetComponent<RectTransform>().offsetMax 	  = new Vector2(W_WIDTH/2, W_HEIGHT/2);
		mapScrollView.GetComponent<RectTransform>().offsetMin 	  = new Vector2(-W_WIDTH/2, -W_HEIGHT/2);
		
		mapScrollView.transform.SetParent(mapView.transform, false);
		mapScrollView.transform.localPosition = new Vector3(0, 0, 0);
		
		mapObject = new GameObject("Map");
		
		Image image 				= mapObject.AddComponent<Image>();
		// LoadImage replaces the 2×2 size, resizing the texture to the decoded image.
		Texture2D myTexture 		= new Texture2D(2, 2);
		myTexture.LoadImage(mapAsset[this.themeID-1].bytes);
		image.sprite 				= Sprite.Create(myTexture, new Rect(0, 0, myTexture.width, myTexture.height), new Vector3(0.5f, 0.5f));
		
		mapObject.GetComponent<RectTransform>().offsetMin 	  = new Vector2(-400, -1286);
		mapObject.GetComponent<RectTransform>().offsetMax 	  = new Vector2(400, 1286);
		
		mapObject.transform.SetParent(mapScrollView.transform, false);
		// Sets the map's centre to half its height minus half the viewport height. This lines up
		// the map's bottom with the viewport's bottom, where the theme's first stage sits.
		mapObject.transform.localPosition = new Vector3(0, (mapObject.GetComponent<RectTransform>().rect.size.y / 2) - (mapScrollView.GetComponent<RectTransform>().rect.size.y / 2), 0);
		
		// Vertical scrolling only. The mask's own image ends up shown in black behind the map.
		mapScrollView.AddComponent<ScrollRect>().content = mapObject.GetComponent<RectTransform>();
		mapScrollView.GetComponent<ScrollRect>().horizontal = false;
		mapScrollView.GetComponent<Image>().color	  = Color.black;
		mapScrollView.GetComponent<Mask>().showMaskGraphic = true;
		
		int starCount = 0;
		Button button;
		Text label;
		RectTransform rt;
		
		for (int i = 0; i < 27; i ++) {
			GameObject eggObject 			= new GameObject("eggButton:" + i);
			button 					= eggObject.AddComponent<Button>();
			image 							= eggObject.AddComponent<Image>();
			// Global stage number of this egg; theme 2, i 0 gives 28. The sprites mark cleared
			// stages, the current frontier and locked stages. onNewGame ignores locked ones.
			int eggID						= (this.themeID-1) * 27 + i + 1;
			if (eggID < this.stageID) {
				image.sprite 					= Resources.Load<Sprite> ("Images/Map/stage_egg2");
			} else if (eggID == this.stageID) {
				image.sprite 					= Resources.Load<Sprite> ("Images/Map/stage_egg4");
			} else {
				image.sprite 					= Resources.Load<Sprite> ("Images/Map/stage_egg1");
			}
			image.SetNativeSize();
			button.image					= image;
			eggObject.transform.localPosition = getEggPosition(i);
			eggObject.transform.SetParent(mapObject.transform, false);
			// eggID is declared inside the loop body, so each lambda captures its own copy and
			// each egg starts its own stage.
			button.onClick.AddListener(() => { onNewGame(eggID); });
			
			int	eggStar = SecurityPlayerPrefs.GetInt("stageStar:" + eggID, 0);
			
			GameObject eggStar1 			= new GameObject("eggStar1:" + i);
			Image imageStar1 				= eggStar1.AddComponent<Image>();
			imageStar1.sprite 				= Resources.Load<Sprite> ("Images/Map/stage_star");
			imageStar1.SetNativeSize();
			eggStar1.transform.SetParent(eggObject.transform, false);
			eggStar1.transform.localPosition = new Vector3(-30.0f, -29, 0);
			
			GameObject eggStar2 			= new GameObject("eggStar2:" + i);
			Image imageStar2 				= eggStar2.AddComponent<Image>();
			imageStar2.sprite 				= Resources.Load<Sprite> ("Images/Map/stage_star");
			imageStar2.SetNativeSize();
			eggStar2.transform.SetParent(eggObject.transform, false);
			eggStar2.transform.localPosition = new Vector3(-8.0f, -32, 0);
			
			GameObject eggStar3 			= new GameObject("eggStar3:" + i);
			Image imageStar3 				= eggStar3.AddComponent<Image>();
			imageStar3.sprite 				= Resources.Load<Sprite> ("Images/Map/stage_star");
			imageStar3.SetNativeSize();
			eggStar3.transform.SetParent(eggObject.transform, false);
			eggStar3.transform.localPosition = new Vector3(14.0f, -29, 0);
			
			// Cleared stages always show at least one star, even if none is stored, and that
			// minimum also counts toward the theme total. All other eggs hide the first star.
			if (eggID < this.stageID) {
				eggStar1.SetActive(true);
				if (eggStar < 1) {
					eggStar = 1;
				}
			} else {
				eggStar1.SetActive(false);
			}
			if (eggStar >= 3) {
				eggStar2.SetActive(true);
				eggStar3.SetActive(true);
			} else if (eggStar >= 2) {
				eggStar2.SetActive(true);
				eggStar3.SetActive(false);
			} else {
				eggStar2.SetActive(false);
				eggStar3.SetActive(false);
			}
			
			// starLabel totals the displayed stars of this theme only, not totalStarCount.
			starCount += eggStar;
			
			GameObject eggLabel				= new GameObject("eggLabel:" + i);
			label 						= eggLabel.AddComponent<Text>();
			label.text 						= "" + eggID;
			label.fontSize 					= 25;
			label.font 						= Resources.Load<Font>(NUMBER_FONT);
			label.alignment 				= TextAnchor.MiddleCenter;
			label.color						= Color.black;
			rt 				= label.GetComponent<RectTransform>();
			rt.offsetMax					= new Vector2(50, 20);
			rt.offsetMin					= new Vector2(-50, -20);
			eggLabel.transform.localPosition = new Vector3(-8.0f, 4, 0);
			eggLabel.transform.SetParent(eggObject.transform, false);
		}
		
		GameObject starLabel			= new GameObject("starLabel");
		label 						= starLabel.AddComponent<Text>();
		label.text 						= "" + starCount;
		label.fontSize 					= 25;
		label.font 						= Resources.Load<Font>(NUMBER_FONT);
		label.alignment 				= TextAnchor.MiddleCenter;
		rt 				= label.GetComponent<RectTransform>();
		rt.offsetMax					= new Vector2(50, 20);
		rt.offsetMin					= new Vector2(-50, -20);
		starLabel.transform.localPosition = new Vector3(50, 1121, 0);
		starLabel.transform.SetParent(mapObject.transform, false);
		
		GameObject backButton		 	= new GameObject("backButton");
		button 					= backButton.AddComponent<Button>();
		image 							= backButton.AddComponent<Image>();
		image.sprite 					= Resources.Load<Sprite> ("Images/Map/bt_back");
		image.SetNativeSize();
		button.image					= image;
		
		backButton.transform.localPosition = new Vector3(-W_WIDTH/2 + 80.0f, W_HEIGHT/2 - 80.0f, 0);
		backButton.transform.SetParent(mapScrollView.transform, false);
		button.onClick.AddListener(onBack);
		
		GameObject prevButton		 	= new GameObject("prevButton");
		button 							= prevButton.AddComponent<Button>();
		image 							= prevButton.AddComponent<Image>();
		image.sprite 					= Resources.Load<Sprite> ("Images/Map/bt_prev");
		image.SetNativeSize();
		button.image					= image;
		
		prevButton.transform.localPosition = new Vector3(-W_WIDTH/2 + 80.0f, -W_HEIGHT/2 + 80.0f + W_HEIGHT * 0.088f, 0);
		prevButton.transform.SetParent(mapScrollView.transform, false);
		button.onClick.AddListener(onPrev);
		
		GameObject nextButton		 	= new GameObject("nextButton");
		button 							= nextButton.AddComponent<Button>();
		image 							= nextButton.AddComponent<Image>();
		image.sprite 					= Resources.Load<Sprite> ("Images/Map/bt_next");
		image.SetNativeSize();
		button.image					= image;
		
		nextButton.transform.localPosition = new Vector3(W_WIDTH/2 - 80.0f, -W_HEIGHT/2 + 80.0f + W_HEIGHT * 0.088f, 0);
		nextButton.transform.SetParent(mapScrollView.transform, false);
		
		// There is no previous button on theme 1 and no next button on theme 8; onPrev and onNext
		// also clamp.
		if (this.themeID == 1) {
			prevButton.SetActive(false);
		}
		if (this.themeID == 8) {
			nextButton.SetActive(false);
		}
		button.onClick.AddListener(onNext);
		
		CreateNewCloud(true);
		CreateNewCloud(true);
		CreateNewCloud(true);
	}
	
	/// <summary>
	/// Rebuilds the map page from scratch for the current themeID while keeping the scroll
	/// position. mapView is activated first because the Find calls here skip inactive objects.
	/// </summary>
	private void refreshMapView() {
		// The old clouds are destroyed with the old scroll view, so their list entries are dropped
		// before the rebuild adds new ones.
		this.cloudList.Clear();
		mapView.SetActive(true);
		Vector3 mapPosition = GameObject.Find("Map").transform.localPosition;
		Sprite mapSprite = mapObject.GetComponent<Image>().sprite;
		// The texture and sprite made at run time in initMapView are not owned by the GameObject,
		// so they are destroyed explicitly before the view is torn down.
		Destroy(mapSprite.texture);
		Destroy(mapSprite);
		// Immediate destruction makes the Find("Map") below return the new map, not the old one.
		DestroyImmediate(GameObject.Find("MapScrollView"));
		this.initMapView();
		GameObject.Find("Map").transform.localPosition = mapPosition;
	}
	
	/// <summary>
	/// Builds the result popup once: a 40 % black overlay, background, three stars, stage number,
	/// the cleared, bubbles and time rows, and back, retry and next buttons. showResult fills in
	/// and rearranges these by name each time.
	/// </summary>
	private void initResultView() {
		GameObject blackScreenObject 	= new GameObject("BlackScreenResult");
		Image image 					= blackScreenObject.AddComponent<Image>();
		image.color						= new Color(0, 0, 0, 0.4f);
		RectTransform rt				= blackScreenObject.GetComponent<RectTransform>();
		rt.offsetMin 					= new Vector2(-W_WIDTH/2, -W_HEIGHT/2);
		rt.offsetMax 					= new Vector2(W_WIDTH/2, W_HEIGHT/2);
		blackScreenObject.transform.localPosition = new Vector3(0, 0, 0);
		blackScreenObject.transform.SetParent(resultView.transform, false);
		
		GameObject bgObject 			= new GameObject("resultBg");
		image 							= bgObject.AddComponent<Image>();
		image.sprite 					= Resources.Load<Sprite> ("Images/Game/play_end_pop_bg1");
		image.SetNativeSize();
		bgObject.transform.SetParent(resultView.transform, false);
		bgObject.transform.localPosition = Vector3.zero;
		
		GameObject resultStar1 			= new GameObject("resultStar1");
		image 							= resultStar1.AddComponent<Image>();
		image.sprite 					= Resources.Load<Sprite> ("Images/Game/star_1");
		image.SetNativeSize();
		resultStar1.transform.SetParent(resultView.transform, false);
		resultStar1.transform.localPosition = new Vector3(-132, 172, 0);
		
		GameObject resultStar2 			= new GameObject("resultStar2");
		image 							= resultStar2.AddComponent<Image>();
		image.sprite 					= Resources.Load<Sprite> ("Images/Game/star_1");
		image.SetNativeSize();
		resultStar2.transform.SetParent(resultView.transform, false);
		resultStar2.transform.localPosition = new Vector3(0.0f, 190, 0);
		
		GameObject resultStar3 			= new GameObject("resultStar3");
		image 							= resultStar3.AddComponent<Image>();
		image.sprite 					= Resources.Load<Sprite> ("Images/Game/star_1");
		image.SetNativeSize();
		resultStar3.transform.SetParent(resultView.transform, false);
		resultStar3.transform.localPosition = new Vector3(130, 172, 0);
		
		GameObject resultStageLabel 	= new GameObject("resultStageLabel");
		Text label 						= resultStageLabel.AddComponent<Text>();
		label.text						= "" + stageID;
		label.fontSize					= 40;
		label.font						= Resources.Load<Font>(NUMBER_FONT);
		label.alignment					= TextAnchor.MiddleCenter;
		rt								= label.GetComponent<RectTransform>();
		rt.offsetMax					= new Vector2(100, 50);
		rt.offsetMin					= new Vector2(-100, -50);
		resultStageLabel.transform.localPosition = new Vector3(0.0f, 275, 0);
		resultStageLabel.transform.SetParent(resultView.transform, false);
		
		GameObject resultClearedLabel 	= new GameObject("resultClearedLabel");
		label 							= resultClearedLabel.AddComponent<Text>();
		label.text						= "CLEARED";
		label.fontSize					= 20;
		label.font						= Resources.Load<Font>(NUMBER_FONT);
		label.alignment					= TextAnchor.MiddleCenter;
		label.color						= Color.gray;
		rt								= label.GetComponent<RectTransform>();
		rt.offsetMax					= new Vector2(100, 50);
		rt.offsetMin					= new Vector2(-100, -50);
		resultClearedLabel.transform.localPosition = new Vector3(-80.0f, -87, 0);
		resultClearedLabel.transform.SetParent(resultView.transform, false);
		
		GameObject resultClearedValueLabel = new GameObject("resultClearedValueLabel");
		label 							= resultClearedValueLabel.AddComponent<Text>();
		label.text						= "0%";
		label.fontSize					= 26;
		label.font						= Resources.Load<Font>(NUMBER_FONT);
		label.alignment					= TextAnchor.MiddleCenter;
		label.color						= Color.gray;
		rt								= label.GetComponent<RectTransform>();
		rt.offsetMax					= new Vector2(100, 50);
		rt.offsetMin					= new Vector2(-100, -50);
		resultClearedValueLabel.transform.localPosition = new Vector3(70.0f, -87, 0);
		resultClearedValueLabel.transform.SetParent(resultView.transform, false);
		
		GameObject resultBubblesLabel 	= new GameObject("resultBubblesLabel");
		label 							= resultBubblesLabel.AddComponent<Text>();
		label.text						= "BUBBLES";
		label.fontSize					= 20;
		label.font						= Resources.Load<Font>(NUMBER_FONT);
		label.alignment					= TextAnchor.MiddleCenter;
		label.color						= Color.gray;
		rt								= label.GetComponent<RectTransform>();
		rt.offsetMax					= new Vector2(100, 50);
		rt.offsetMin					= new Vector2(-100, -50);
		resultBubblesLabel.transform.localPosition = new Vector3(-80.0f, -130, 0);
		resultBubblesLabel.transform.SetParent(resultView.transform, false);
		
		GameObject resultBubblesValueLabel = new GameObject("resultBubblesValueLabel");
		label 							= resultBubblesValueLabel.AddComponent<Text>();
		label.text						= "0/0";
		label.fontSize					= 26;
		label.font						= Resources.Load<Font>(NUMBER_FONT);
		label.alignment					= TextAnchor.MiddleCenter;
		label.color						= Color.gray;
		rt								= label.GetComponent<RectTransform>();
		rt.offsetMax					= new Vector2(100, 50);
		rt.offsetMin					= new Vector2(-100, -50);
		resultBubblesValueLabel.transform.localPosition = new Vector3(70.0f, -130, 0);
		resultBubblesValueLabel.transform.SetParent(resultView.transform, false);
		
		GameObject resultTimeLabel 		= new GameObject("resultTimeLabel");
		label 							= resultTimeLabel.AddComponent<Text>();
		label.text						= "TIME";
		label.fontSize					= 20;
		label.font						= Resources.Load<Font>(NUMBER_FONT);
		label.alignment					= TextAnchor.MiddleCenter;
		label.color						= Color.gray;
		rt								= label.GetComponent<RectTransform>();
		rt.offsetMax					= new Vector2(100, 50);
		rt.offsetMin					= new Vector2(-100, -50);
		resultTimeLabel.transform.localPosition = new Vector3(-80.0f, -173, 0);
		resultTimeLabel.transform.SetParent(resultView.transform, false);
		
		GameObject resultTimeValueLabel = new GameObject("resultTimeValueLabel");
		label 							= resultTimeValueLabel.AddComponent<Text>();
		label.text						= "0s";
		label.fontSize					= 26;
		label.font						= Resources.Load<Font>(NUMBER_FONT);
		label.alignment					= TextAnchor.MiddleCenter;
		label.color						= Color.gray;
		rt								= label.GetComponent<RectTransform>();
		rt.offsetMax					= new Vector2(100, 50);
		rt.offsetMin					= new Vector2(-100, -50);
		resultTimeValueLabel.transform.localPosition = new Vector3(70.0f, -173, 0);
		resultTimeValueLabel.transform.SetParent(resultView.transform, false);
		
		GameObject resultBackButton 	= new GameObject("resultBackButton");
		Button button 					= resultBackButton.AddComponent<Button>();
		image 							= resultBackButton.AddComponent<Image>();
		image.sprite 					= Resources.Load<Sprite> ("Images/Map/bt_back");
		image.SetNativeSize();
		button.image					= image;
		
		resultBackButton.transform.localPosition = new Vector3(-150, -250, 0);
		resultBackButton.transform.SetParent(resultView.transform, false);
		button.onClick.AddListener(onMap);
		
		GameObject resultRetryButton 	= new GameObject("resultRetryButton");
		button 							= resultRetryButton.AddComponent<Button>();
		image 							= resultRetryButton.AddComponent<Image>();
		image.sprite 					= Resources.Load<Sprite> ("Images/Map/bt_retry");
		image.SetNativeSize();
		button.image					= image;
		
		resultRetryButton.transform.localPosition = new Vector3(0, -250, 0);
		resultRetryButton.transform.SetParent(resultView.transform, false);
		button.onClick.AddListener(onRetry);
		
		GameObject resultNextButton 	= new GameObject("resultNextButton");
		button 							= resultNextButton.AddComponent<Button>();
		image 							= resultNextButton.AddComponent<Image>();
		image.sprite 					= Resources.Load<Sprite> ("Images/Map/bt_next");
		image.SetNativeSize();
		button.image					= image;
		
		resultNextButton.transform.localPosition = new Vector3(150, -250, 0);
		resultNextButton.transform.SetParent(resultView.transform, false);
		button.onClick.AddListener(onNextStage);
	}
	
	/// <summary>
	/// Builds the pause popup: overlay, background, and resume, retry and exit buttons. The view
	/// stays inactive until onPause.
	/// </summary>
	private void initPauseView() {
		GameObject blackScreenObject 	= new GameObject("BlackScreenPause");
		Image image 					= blackScreenObject.AddComponent<Image>();
		image.color						= new Color(0, 0, 0, 0.4f);
		RectTransform rt				= blackScreenObject.GetComponent<RectTransform>();
		rt.offsetMin 					= new Vector2(-W_WIDTH/2, -W_HEIGHT/2);
		rt.offsetMax 					= new Vector2(W_WIDTH/2, W_HEIGHT/2);
		blackScreenObject.transform.localPosition = new Vector3(0, 0, 0);
		blackScreenObject.transform.SetParent(pauseView.transform, false);
		
		GameObject bgObject 			= new GameObject("pauseBg");
		image 							= bgObject.AddComponent<Image>();
		image.sprite 					= Resources.Load<Sprite> ("Images/Game/pop_bg");
		image.SetNativeSize();
		bgObject.transform.SetParent(pauseView.transform, false);
		bgObject.transform.localPosition = Vector3.zero;
		
		GameObject resumeButton 	= new GameObject("resumeButton");
		Button button 					= resumeButton.AddComponent<Button>();
		image 							= resumeButton.AddComponent<Image>();
		image.sprite 					= Resources.Load<Sprite> ("Images/Game/bt_resume");
		image.SetNativeSize();
		button.image					= image;
		
		resumeButton.transform.localPosition = new Vector3(0, 120, 0);
		resumeButton.transform.SetParent(pauseView.transform, false);
		button.onClick.AddListener(onResume);
		
		GameObject retryButton 	= new GameObject("retryButton");
		button 							= retryButton.AddComponent<Button>();
		image 							= retryButton.AddComponent<Image>();
		image.sprite 					= Resources.Load<Sprite> ("Images/Game/bt_retry");
		image.SetNativeSize();
		button.image					= image;
		
		retryButton.transform.localPosition = new Vector3(0, 0, 0);
		retryButton.transform.SetParent(pauseView.transform, false);
		button.onClick.AddListener(onRetry);
		
		GameObject exitButton 	= new GameObject("exitButton");
		button 							= exitButton.AddComponent<Button>();
		image 							= exitButton.AddComponent<Image>();
		image.sprite 					= Resources.Load<Sprite> ("Images/Game/bt_exit");
		image.SetNativeSize();
		button.image					= image;
		
		exitButton.transform.localPosition = new Vector3(0, -120, 0);
		exitButton.transform.SetParent(pauseView.transform, false);
		button.onClick.AddListener(onExit);
	}
	
	/// <summary>
	/// Hand-placed egg positions along the map path. x varies per egg. y climbs 61 units per step,
	/// and later groups push the step index ahead by 1, 2 or 3, with some eggs nudged by 30.
	/// Example: egg 0 is at (-130, -750) and egg 26 at (-80, -750 + 29·61) = (-80, 1019). Indices
	/// outside 0 to 26 fall back to a straight column.
	/// </summary>
	private	Vector3	getEggPosition(int i) {
		switch (i) {
			case 0:
				return new Vector3(-130.0f, -750 + i * 61, 0.0f);
			case 1:
				return new Vector3(150.0f, -750 + i * 61, 0.0f);
			case 2:
				return new Vector3(0.0f, -750 + i * 61, 0.0f);
			case 3:
				return new Vector3(-130.0f, -750 + i * 61, 0.0f);
			case 4:
				return new Vector3(40.0f, -750 + i * 61, 0.0f);
			case 5:
				return new Vector3(120.0f, -750 + i * 61, 0.0f);
			case 6:
				return new Vector3(-30.0f, -750 + i * 61, 0.0f);
			case 7:
				return new Vector3(-140.0f, -750 + i * 61, 0.0f);
			case 8:
				return new Vector3(0.0f, -750 + i * 61, 0.0f);
			case 9:
				return new Vector3(160.0f, -750 + i * 61, 0.0f);
			case 10:
				return new Vector3(80.0f, -750 + i * 61, 0.0f);
			case 11:
				return new Vector3(-70.0f, -720 + i * 61, 0.0f);
			case 12:
				return new Vector3(50.0f, -720 + i * 61, 0.0f);
			case 13:
				return new Vector3(180.0f, -750 + (i + 1) * 61, 0.0f);
			case 14:
				return new Vector3(80.0f, -750 + (i + 1) * 61, 0.0f);
			case 15:
				return new Vector3(-20.0f, -780 + (i + 2) * 61, 0.0f);
			case 16:
				return new Vector3(-100.0f, -750 + (i + 2) * 61, 0.0f);
			case 17:
				return new Vector3(0.0f, -750 + (i + 2) * 61, 0.0f);
			case 18:
				return new Vector3(80.0f, -750 + (i + 2) * 61, 0.0f);
			case 19:
				return new Vector3(0.0f, -720 + (i + 2) * 61, 0.0f);
			case 20:
				return new Vector3(-120.0f, -720 + (i + 2) * 61, 0.0f);
			case 21:
				return new Vector3(10.0f, -750 + (i + 3) * 61, 0.0f);
			case 22:
				return new Vector3(140.0f, -750 + (i + 3) * 61, 0.0f);
			case 23:
				return new Vector3(-10.0f, -750 + (i + 3) * 61, 0.0f);
			case 24:
				return new Vector3(-90.0f, -750 + (i + 3) * 61, 0.0f);
			case 25:
				return new Vector3(100.0f, -750 + (i + 3) * 61, 0.0f);
			case 26:
				return new Vector3(-80.0f, -750 + (i + 3) * 61, 0.0f);
			default:
				return new Vector3(0.0f, -750 + i * 67.0f, 0.0f);
		}
	}
	
	/// <summary>
	/// Waits one frame, then sums the stored stars of stages 1 to stageID-1, the cleared ones, into
	/// totalStarCount for the star leaderboard.
	/// </summary>
	private IEnumerator TotalStarCount() {
		yield return 0;
		
		int sumStar = 0;
		for(int i = 0 ; i < stageID-1 ; i++) {
			int	eggStar = SecurityPlayerPrefs.GetInt("stageStar:" + (i + 1), 0);
			sumStar += eggStar;
		}
		
		this.totalStarCount = sumStar;
	}
	
	/// <summary>
	/// Fetches cross-promotion data as "imageURL|link", with platform and language parameters. The
	/// image is cached in temporaryCachePath under the last path segment of its URL. A cached file
	/// is decoded and shown directly; otherwise wwwBannerImage downloads it. A reply with fewer
	/// than two fields, or with an empty image URL, shows nothing.
	/// </summary>
	private IEnumerator wwwBannerInfo() {
		var url = CROSS_URL + "&platform=" + (Application.platform == RuntimePlatform.IPhonePlayer ? "ios" : "android") + "&lang=" + Language();
		Debug.Log("url:" + url);
		var www = new WWW(url);
		yield return www;
		string bannerInfo = www.text;
		String[] bannerInfoArray = bannerInfo.Split('|');
		if (bannerInfoArray.Length >= 2 && bannerInfoArray[0].Length > 0) {
			string imageURL = bannerInfoArray[0];
			bannerLink = bannerInfoArray[1];
			String[] urlArray = imageURL.Split('/');
			// The cache key is only the file name, so images with the same file name share one
			// cache file.
			string fileName = urlArray[urlArray.Length-1];
			string filePath = Application.temporaryCachePath + "/" + fileName;
			if (File.Exists(filePath)) {
				byte[] fileData = File.ReadAllBytes(filePath);
				Texture2D	texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
				texture.LoadImage(fileData);
				showBanner(texture);
			} else {
				StartCoroutine(wwwBannerImage(imageURL));
			}
		}
	}
    
	/// <summary>
	/// Downloads the banner image and stops without showing anything on a request error. Otherwise
	/// it stores a re-encoded copy in the cache and shows the image. The format follows the file
	/// name's last three letters: "png" in any case gives PNG, anything else JPG.
	/// </summary>
	private IEnumerator wwwBannerImage(string imageUrl) {
		WWW www = new WWW(imageUrl);
        yield return www;
		if (www.error != null) {
			yield break;
		}
        
		Texture2D	texture = www.texture;
        
		String[] urlArray = imageUrl.Split('/');
		string fileName = urlArray[urlArray.Length-1];
		
		// Substring needs at least three characters in the file name.
		string suffix = fileName.Substring(fileName.Length - 3).ToLower();
		
		string filePath = Application.temporaryCachePath + "/" + fileName;
		byte[] bytes = suffix.Equals("png") ? texture.EncodeToPNG() : texture.EncodeToJPG();
		File.WriteAllBytes(filePath, bytes);
        
        showBanner(texture);
    }
    
    /// <summary>
    /// Shows the banner over the main view: a 30 % black overlay and a clickable image at native
    /// size, with a close button near its top-right corner. The close button's offset is clamped to
    /// 40 units inside the screen; a 600×800 banner on a 750×1334 view puts it at (290, 390). The
    /// UTC time is stored so OnApplicationPause waits four hours before fetching again.
    /// </summary>
    private void showBanner(Texture2D texture) {
        isBanner = true;
		
		GameObject blackScreenObject 	= new GameObject("BlackScreen");
		Image image 					= blackScreenObject.AddComponent<Image>();
		image.color						= new Color(0, 0, 0, 0.3f);
		RectTransform rt				= blackScreenObject.GetComponent<RectTransform>();
		rt.offsetMin 					= new Vector2(-W_WIDTH/2, -W_HEIGHT/2);
		rt.offsetMax 					= new Vector2(W_WIDTH/2, W_HEIGHT/2);
		blackScreenObject.transform.localPosition = new Vector3(0, 0, 0);
		blackScreenObject.transform.SetParent(mainView.transform, false);
		
		GameObject bannerObject 		= new GameObject("Banner");
		Button button 					= bannerObject.AddComponent<Button>();
		image 							= bannerObject.AddComponent<Image>();
		image.sprite 					= Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector3(0.5f, 0.5f));
		image.SetNativeSize();
		button.image					= image;
		
		bannerObject.transform.localPosition = new Vector3(0, 0, 0);
		bannerObject.transform.SetParent(mainView.transform, false);
		button.onClick.AddListener(onBannerClick);
		
		GameObject bannerCloseButton 	= new GameObject("BannerClose");
		button 							= bannerCloseButton.AddComponent<Button>();
		image 							= bannerCloseButton.AddComponent<Image>();
		image.sprite 					= Resources.Load<Sprite> ("Images/Main/bt_close2");
		image.SetNativeSize();
		button.image					= image;
		
		bannerCloseButton.transform.localPosition = new Vector3(Mathf.Min(texture.width / 2 - 10, W_WIDTH/2 - 40), Mathf.Min(texture.height / 2 - 10, W_HEIGHT/2 - 40), 0);
		bannerCloseButton.transform.SetParent(bannerObject.transform, false);
		button.onClick.AddListener(closeBanner);
		
		SecurityPlayerPrefs.SetString("banner", System.DateTime.UtcNow.ToString());
    }
    
    /// <summary>
    /// Removes the banner objects by name. Destroy takes effect at the end of the frame, but
    /// isBanner is cleared at once, so Update input resumes.
    /// </summary>
    private void closeBanner() {
		playSound(clickSound);
        GameObject blackScreen 	= GameObject.Find("BlackScreen");
        Destroy(blackScreen);
        GameObject banner 	= GameObject.Find("Banner");
        Destroy(banner);
        isBanner = false;
    }
    
    /// <summary>
    /// Opens the stored link and then closes the popup.
    /// </summary>
    private void onBannerClick() {
        Application.OpenURL(bannerLink);
        closeBanner();
    }
	
	/// <summary>
	/// Plays an effect at half volume; with sound off nothing plays.
	/// </summary>
	private void playSound(AudioClip clip) {
		if (this.isSound) {
			this.audioSource.PlayOneShot (clip, 0.5f);
		}
	}
	
	private void onNewGame(int eggID) {
		playSound(clickSound);
		// Locked stages beyond the frontier are ignored after the click sound.
		if (eggID > this.stageID) {
			return;
		}
		this.currentStageID = eggID;
		this.mainView.SetActive(false);
		this.mapView.SetActive(false);
		this.gameView.SetActive(true);
		
		this.bgmSource.clip = this.playBGMSound;
		this.bgmSource.volume = 0.6f;
		
		if (this.isSound) {
			this.bgmSource.Play();
		}
		
		this.NewGame();
	}
	
	/// <summary>
	/// Swaps the first two ready bubbles by exchanging their names and positions. Slot 1's position
	/// matches CreateNewBubble's formula for i 1: (-150, -30) from the shooter. The swap is
	/// disabled while a shot flies or the cage is escaping.
	/// </summary>
	private void onBubbleChange() {
		if (this.isMoving || this.isEnding) {
			return;
		}
		playSound(clickSound);
		GameObject bubbleObject0 = GameObject.Find("BubbleReady:0");
		GameObject bubbleObject1 = GameObject.Find("BubbleReady:1");
		bubbleObject0.name = "BubbleReady:1";
		bubbleObject0.transform.localPosition = this.shooterPosition + new Vector3(-150.0f, -30.0f, 0.0f);
		bubbleObject1.name = "BubbleReady:0";
		bubbleObject1.transform.localPosition = this.shooterPosition;
	}
	
	private void onBack() {
		playSound(clickSound);
		this.pauseView.SetActive(false);
		this.mapView.SetActive(false);
		this.mainView.SetActive(true);
	}
	
	/// <summary>
	/// Theme paging clamps to 1 to 8 and rebuilds the map.
	/// </summary>
	private void onPrev() {
		playSound(clickSound);
		this.themeID--;
		if (this.themeID < 1) {
			this.themeID = 1;
		}
		refreshMapView();
	}
	
	private void onNext() {
		playSound(clickSound);
		this.themeID++;
		if (this.themeID > 8) {
			this.themeID = 8;
		}
		refreshMapView();
	}
	
	/// <summary>
	/// Plays the next stage straight from the result popup. Next is shown only after a clear below
	/// stage 216.
	/// </summary>
	private void onNextStage() {
		playSound(clickSound);
		this.resultView.SetActive(false);
		this.currentStageID++;
		this.NewGame();
	}
	
	/// <summary>
	/// Clearing isPlaying freezes FixedUpdate gameplay, the timer and Update input until onResume.
	/// </summary>
	private void onPause() {
		playSound(clickSound);
		this.isPlaying = false;
		this.pauseView.SetActive(true);
	}
	
	private void onResume() {
		playSound(clickSound);
		this.isPlaying = true;
		this.pauseView.SetActive(false);
	}
	
	/// <summary>
	/// Restarts currentStageID from either popup.
	/// </summary>
	private void onRetry() {
		playSound(clickSound);
		this.resultView.SetActive(false);
		this.pauseView.SetActive(false);
		this.NewGame();
	}
	
	/// <summary>
	/// Switches back to the menu music, then goes to the map.
	/// </summary>
	private void onExit() {
		playSound(clickSound);
		this.bgmSource.clip = this.mainBGMSound;
		this.bgmSource.volume = 0.3f;
		
		if (this.isSound) {
			this.bgmSource.Play();
		}
		this.onMap();
	}
	
	/// <summary>
	/// Requests an interstitial and shows the banner ad on screens that are not tall. It then
	/// rebuilds the map so new progress and stars appear, and shows only the map view.
	/// </summary>
	private void onMap() {
		playSound(clickSound);
		
		GoogleMobileAdsScript gmas = this.gameObject.GetComponent<GoogleMobileAdsScript>();
		gmas.RequestInterstitial();
		if (!this.isHDScreen) {
			gmas.ShowBanner();
		}
		
		this.refreshMapView();
		this.resultView.SetActive(false);
		this.pauseView.SetActive(false);
		this.mapView.SetActive(true);
		this.mainView.SetActive(false);
	}
	
	private void onMain() {
		playSound(clickSound);
		this.pauseView.SetActive(false);
		this.gameView.SetActive(false);
		this.mainView.SetActive(true);
	}
	
	/// <summary>
	/// A "Review" answer is persisted so isReview stays true on later launches, then the review
	/// page opens.
	/// </summary>
	private void ResultConfirmView(string strResult) {
		if (strResult.Equals("Review")) {
			this.isReview = true;
			SecurityPlayerPrefs.SetString("isReview", this.isReview.ToString());
			onReview();
		}
	}
	
    /// <summary>
    /// The leaderboard and achievement screens open only for a signed-in user; otherwise the click
    /// only plays its sound.
    /// </summary>
    private void onLeaderBoard() {
    	playSound(clickSound);
        if (Social.localUser.authenticated) {
			PlayGamesPlatform.Instance.ShowLeaderboardUI("LEADERBOARD_STAGE_ID");
        }
    }

    private void onAchievement() {
        playSound(clickSound);
        if (Social.localUser.authenticated) {
            PlayGamesPlatform.Instance.ShowAchievementsUI();
        }
    }

    private void onReview() {
        playSound(clickSound);
		Application.OpenURL(REVIEW_URL_ANDROID);
    }
    
    /// <summary>
    /// Toggles sound, swaps the button sprite, persists the setting, and starts or stops the music.
    /// The click sound plays after the toggle, so it is heard only when sound is turned on.
    /// </summary>
    private void onChangeSoundSetting() {
        this.isSound = !this.isSound;
		GameObject soundButton 			= GameObject.Find("soundButton");
		Image image 					= soundButton.GetComponent<Image>();
		image.sprite 					= Resources.Load<Sprite> ("Images/Main/bt_sound_" + (this.isSound ? "on" : "off") + "_1");
        SecurityPlayerPrefs.SetString("isSound", this.isSound.ToString());
        
        if (this.isSound) {
        	this.bgmSource.Play();
        } else {
        	this.bgmSource.Stop();
        }
        playSound(clickSound);
    }
    
	private void setStage() {
		GameObject stageLabel 		= GameObject.Find("stageLabel");
		Text label 						= stageLabel.GetComponent<Text>();
		label.text 						= "" + currentStageID;
	}
	
	/// <summary>
	/// Cleared percentage for the HUD. While ending, the +1 discounts the centre cell as in
	/// showResult. Example: 40 cells at start and 30 now gives 25 %. More cells than at start gives
	/// a negative value shown in red; 100 % or more is shown in yellow.
	/// </summary>
	private void setCleared() {
		int result;
		if (this.isEnding) {
			result = Mathf.RoundToInt((float) (bubbleCount - currentBubbleCount + 1) / bubbleCount * 100.0f);
		} else {
			result = Mathf.RoundToInt((float) (bubbleCount - currentBubbleCount) / bubbleCount * 100.0f);
		}
		GameObject clearedLabel 		= GameObject.Find("clearedLabel");
		Text label 						= clearedLabel.GetComponent<Text>();
		label.text 						= "" + result + "%";
		if (result < 0) {
			label.color 						= Color.red;
		} else if (result >= 100) {
			label.color 						= Color.yellow;
		} else {
			label.color 						= Color.white;
		}
	}
	
	/// <summary>
	/// Shows the remaining cell count over the starting count. While ending, the centre cell is
	/// subtracted, so a cleared wheel reads 0.
	/// </summary>
	private void setBubbles() {
		GameObject bubblesLabel 	= GameObject.Find("bubblesLabel");
		Text label 						= bubblesLabel.GetComponent<Text>();
		if (this.isEnding) {
			label.text 						= "" + (currentBubbleCount - 1) + "/" + bubbleCount;
		} else {
			label.text 						= "" + currentBubbleCount + "/" + bubbleCount;
		}
	}
	
	/// <summary>
	/// Example: t 125.7 shows "2m 5s", and t 42.3 shows "42s".
	/// </summary>
	private void setTime() {
		GameObject timeLabel 		= GameObject.Find("timeLabel");
		Text label 						= timeLabel.GetComponent<Text>();
		if (t >= 60.0f) {
			label.text	 					= Mathf.FloorToInt(t) / 60 + "m " + (Mathf.FloorToInt(t) % 60) + "s";
		} else {
			label.text						= Mathf.FloorToInt(t) + "s";
		}
	}
	
	private void setStar() {
		GameObject starLabel 		= GameObject.Find("starLabel");
		Text label 						= starLabel.GetComponent<Text>();
		label.text 						= "" + score;
	}

    /// <summary>
    /// Returns one of four dark background colours with equal chance; Range(0, 4) gives 0 to 3.
    /// </summary>
    private Color GetBGColor()
    {
        int bgColorSeed = UnityEngine.Random.Range(0, 4);
        if (bgColorSeed == 0)
        {
            return new Color(53.0f / 255.0f, 37.0f / 255.0f, 63.0f / 255.0f);
        } else if (bgColorSeed == 1)
        {
            return new Color(45.0f / 255.0f, 61.0f / 255.0f, 77.0f / 255.0f);
        } else if (bgColorSeed == 2) {
            return new Color(53.0f / 255.0f, 53.0f / 255.0f, 53.0f / 255.0f);
        }
        else
        {
            return new Color(53.0f / 255.0f, 41.0f / 255.0f, 41.0f / 255.0f);
        }
    }
	
	/// <summary>
	/// Fixed-step simulation. It moves the map clouds, then, while playing, advances the timer,
	/// spins the wheel, lands incoming and shot bubbles, resolves matches and drops, runs the cage
	/// animations and fades the falling bubbles.
	/// </summary>
	private void FixedUpdate () {
        // Inside FixedUpdate, Time.deltaTime returns the fixed step, 0.01 s, so per-second speeds
        // here are scaled by 0.01.
        float dTime = Time.deltaTime;
		// Clouds move whenever the map is shown, even when no stage is being played.
		if (this.mapView.activeInHierarchy) {
			for (int i = 0; i < this.cloudList.Count; i ++) {
				GameObject cloudObject	= (GameObject) this.cloudList[i];
				
				if (cloudObject.transform.position.x > 600) {
					this.cloudList.Remove(cloudObject);
					Destroy(cloudObject);
					CreateNewCloud(false);
				} else {
					Cloud cloud 			= cloudObject.GetComponent<Cloud>();
					cloudObject.transform.position += cloud.v * dTime;
				}
			}
		}
		
		// Everything below is gameplay. It stops while paused, while a result is shown, and before
		// the first Update after NewGame.
		if (!this.isPlaying) {
			return;
		}
		
		if (!isEnding) {
			t += dTime;
		}
		// Refreshes the time label only when a whole-second boundary is crossed, e.g. from 4.995
		// to 5.005.
		if (Mathf.FloorToInt(t) > Mathf.FloorToInt(t - dTime)) {
			this.setTime();
		}
		
		Wheel wheel 			= wheelPanel.GetComponent<Wheel>();
		
		// Drag is scaled to a 60-per-second rate: each 0.01 s step multiplies the speed by 1 -
		// 0.6·angularDrag. Speeds under 0.5 degrees per second snap to zero, so the wheel comes to
		// a full stop.
		wheel.angularVelocity *= (1.0f - wheel.angularDrag * dTime * 60.0f);
		if (Mathf.Abs (wheel.angularVelocity) < 0.5f) {
			wheel.angularVelocity = 0.0f;
		}
		wheel.angle += wheel.angularVelocity * dTime;
		wheelPanel.transform.localRotation = Quaternion.Euler(0, 0, wheel.angle);
		
		// Incoming bubbles attach like shots. When one comes within 28 world units of a coloured
		// cell, less than the 40-unit spacing, it fills the nearest empty cell in the 3×3 index
		// box around that cell and is destroyed. If that box has no empty cell, it keeps flying.
		if (isAdding) {
			int numAdd = 0;
			for (int i = 0; i < 3; i ++) {
				if (GameObject.Find("BubbleRandom:" +  i) == null) continue;
				numAdd ++;
				GameObject randomObject 	= GameObject.Find("BubbleRandom:" + i);
				Bubble bubble2 				= randomObject.GetComponent<Bubble>();
				randomObject.transform.localPosition		+= bubble2.v * dTime;
				
				int col = 0;
				int row = 0;
				float closest = 1000.0f;
				bool match = false;
				for (int j = -10; j <= 10; j ++) {
					for (int k = -10; k <= 10; k ++) {
						GameObject bubbleObject 	= bubbleObjects[j + 10, k + 10];
						Bubble bubble 				= bubbleObject.GetComponent<Bubble>();
						if (bubble.color == 0) {
							continue;
						}
						if (bubbleObject == null) {
							continue;
						}
						if (randomObject == null) {
							continue;
						}
						
						float distance = Vector3.Distance(bubbleObject.transform.position, randomObject.transform.position);
						if (distance < 28.0f) {
							match = true;
							if (distance < closest) {
								closest = distance;
								col = j;
								row = k;
							}
						}
					}
				}
				
				if (match) {
					int col2 = 0;
					int row2 = 0;
					closest = 1000.0f;
					bool match2 = false;
					// The box is index-based and not trimmed to the six hex neighbours, so
					// distance alone picks the cell.
					for (int j = Mathf.Max(col - 1, -10); j <= Mathf.Min(col + 1, 10); j ++) {
						for (int k = Mathf.Max(row - 1, -10); k <= Mathf.Min(row + 1, 10); k ++) {
							GameObject bubbleObject1 	= bubbleObjects[j + 10, k + 10];
							if (bubbleObject1 == null) {
								continue;
							}
							Bubble bubble1 				= bubbleObject1.GetComponent<Bubble>();
							if (bubble1.color != 0) {
								continue;
							}
							float distance = Vector3.Distance(bubbleObject1.transform.position, randomObject.transform.position);
							if (distance < closest) {
								match2 = true;
								closest = distance;
								col2 = j;
								row2 = k;
							}
						}
					}
					
					if (match2) {
						GameObject bubbleObject1 	= bubbleObjects[col2 + 10, row2 + 10];
						Image image 				= bubbleObject1.GetComponent<Image>();
						image.sprite 				= Resources.Load<Sprite> ("Images/Bubble/bb_" + bubble2.color);
	                    image.SetNativeSize();
                        image.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
						Bubble bubble1 				= bubbleObject1.GetComponent<Bubble>();
						bubble1.color = bubble2.color;
						
						currentBubbleCount ++;
						currentColorCount[bubble1.color-1]++;
						
						// Immediate destruction makes the Find at the top of the loop return null
						// on the next step; that is how a bubble counts as landed.
						DestroyImmediate(randomObject);
					}
				}
			}
			// When all three have landed, adding ends and the queue colours are checked against
			// the new counts.
			if (numAdd == 0) {
				this.isAdding = false;
				CheckReadyBubble();
			}
		}
		// Shot flight: at 1400 units per second the bubble moves 14 units per step. Each wall
		// reflects the matching velocity component once the bubble's 20-unit edge passes ±375
		// horizontally or ±500 vertically.
		if (isMoving) {
			GameObject bubbleObject 	= GameObject.Find("BubbleReady:0");
			Bubble bubble 				= bubbleObject.GetComponent<Bubble>();
			bubbleObject.transform.localPosition		+= bubble.v * dTime;
			
			// The velocity sign is checked first, so a bubble just reflected is not reflected back
			// while it is still past the wall.
			if (bubble.v.x > 0) {
				if (bubbleObject.transform.localPosition.x + 20.0f > this.G_WIDTH / 2) {
					bubble.v				 	= new Vector3(-bubble.v.x, bubble.v.y, 0);
					bubble.bounceCount ++;
					
					playSound(bubbleWallSound);
				}
			}
			if (bubble.v.x < 0) {
				if (bubbleObject.transform.localPosition.x - 20.0f < -this.G_WIDTH / 2) {
					bubble.v				 	= new Vector3(-bubble.v.x, bubble.v.y, 0);
					bubble.bounceCount ++;
					
					playSound(bubbleWallSound);
				}
			}
			if (bubble.v.y > 0) {
				if (bubbleObject.transform.localPosition.y + 20.0f > this.G_HEIGHT / 2) {
					bubble.v				 	= new Vector3(bubble.v.x, -bubble.v.y, 0);
					bubble.bounceCount ++;

					playSound(bubbleWallSound);
				}
			}
			if (bubble.v.y < 0) {
				if (bubbleObject.transform.localPosition.y - 20.0f < -this.G_HEIGHT / 2) {
					bubble.v				 	= new Vector3(bubble.v.x, -bubble.v.y, 0);
					bubble.bounceCount ++;

					playSound(bubbleWallSound);
				}
			}
			// On the fifth wall bounce the shot is discarded as a miss and costs one queue slot.
			if (bubble.bounceCount > 4) {
				bubbleReadyCount --;
				DestroyImmediate(bubbleObject);
				this.isMoving = false;
				CreateNewBubble();
				return;
			}
			
			// uCount counts the coloured cells, the centre included. It later damps the spin that
			// a hit adds.
			int col = 0;
			int row = 0;
			float closest = 1000.0f;
			bool match = false;
			int uCount = 0;
			
			for (int i = -10; i <= 10; i ++) {
				for (int j = -10; j <= 10; j ++) {
					GameObject bubbleObject2 	= bubbleObjects[i + 10, j + 10];
					Bubble bubble2				= bubbleObject2.GetComponent<Bubble>();
					if (bubble2.color == 0) {
						continue;
					}
					if (bubbleObject2 == null) {
						continue;
					}
					if (bubbleObject == null) {
						continue;
					}
					uCount ++;
					float distance = Vector3.Distance(bubbleObject2.transform.position, bubbleObject.transform.position);
					if (distance < 28.0f) {
						match = true;
						if (distance < closest) {
							closest = distance;
							col = i;
							row = j;
						}
					}
				}
			}
			// The shot attaches to the nearest empty cell in the 3×3 index box around the nearest
			// touched cell, as incoming bubbles do.
			if (match) {
				int col2 = 0;
				int row2 = 0;
				closest = 1000.0f;
				bool match2 = false;
				for (int i = Mathf.Max(col - 1, -10); i <= Mathf.Min(col + 1, 10); i ++) {
					for (int j = Mathf.Max(row - 1, -10); j <= Mathf.Min(row + 1, 10); j ++) {
						GameObject bubbleObject2 	= bubbleObjects[i + 10, j + 10];
						if (bubbleObject2 == null) {
							continue;
						}
						Bubble bubble2				= bubbleObject2.GetComponent<Bubble>();
						if (bubble2.color != 0) {
							continue;
						}
						float distance = Vector3.Distance(bubbleObject2.transform.position, bubbleObject.transform.position);
						if (distance < closest) {
							match2 = true;
							closest = distance;
							col2 = i;
							row2 = j;
						}
					}
				}
				
				if (match2) {
					GameObject bubbleObject2 	= bubbleObjects[col2 + 10, row2 + 10];
					Image image 				= bubbleObject2.GetComponent<Image>();
					image.sprite 				= Resources.Load<Sprite> ("Images/Bubble/bb_" + bubble.color);
					//nativeSize	
                    image.SetNativeSize();
                    image.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
					Bubble bubble2				= bubbleObject2.GetComponent<Bubble>();
					bubble2.color = bubble.color;
					// Spin from the impact. wheelAngle points from the landing cell to the wheel
					// centre, and the sine of its difference from the shot direction is 0 for a
					// hit aimed at the centre and largest for a side hit. Example: landing 100
					// units out with 35 coloured cells on a side hit adds 25·100/40 = 62.5 degrees
					// per second, and the sign gives the direction.
					float distance = Vector3.Distance(wheelPanel.transform.position, bubbleObject2.transform.position);
					float wheelAngle = Mathf.Atan2(wheelPanel.transform.position.y - bubbleObject2.transform.position.y, wheelPanel.transform.position.x - bubbleObject2.transform.position.x);
					float bubbleAngle = Mathf.Atan2(bubble.v.y, bubble.v.x);
					wheel.angularVelocity += 25.0f * distance / (uCount + 5) * Mathf.Sin(wheelAngle - bubbleAngle);
					// A flood fill from the new cell marks same-coloured neighbours with state 1.
					// matchCount starts at 1 for the new cell itself.
					this.matchCount = 1;
					bubble2.state = 1;
					this.CheckBubbleMatch(col2, row2, bubble2.color);
					
					// Three or more pop. Marked cells are emptied and copied into falling
					// animations, except the centre. If the group includes the centre, the centre
					// stays intact, the bird sound for the cage colour plays, and the escape
					// begins.
					if (this.matchCount >= 3) {
						if (UnityEngine.Random.Range(0, 2) == 0) {
							this.playSound(this.bubbleBurst1Sound);
						} else {
							this.playSound(this.bubbleBurst2Sound);
						}
						for (int i = -10; i <= 10; i ++) {
							for (int j = -10; j <= 10; j ++) {
								GameObject bObject 	= bubbleObjects[i + 10, j + 10];
								Bubble b 				= bObject.GetComponent<Bubble>();
								Image bImage = bObject.GetComponent<Image>();
								if (b.state == 1) {		//MATCH
                        			// The centre cell keeps its colour and state, so later counts
                        			// still include it; the +1 in the percentage formulas relies
                        			// on this.
                        			if (i == 0 && j == 0) {
										if (this.cageColor == 1) {
											this.playSound(this.bird1Sound);
										} else if (this.cageColor == 2) {
											this.playSound(this.bird2Sound);
										} else if (this.cageColor == 3) {
											this.playSound(this.bird3Sound);
										} else if (this.cageColor == 4) {
											this.playSound(this.bird4Sound);
										} else {
											this.playSound(this.bird5Sound);
										}
										this.isEnding = true;
                        				this.StartCageAnimation();
                       				} else {
                        				this.CreateAnimatedBubble(b.color, bObject.transform.position, bubble.v);
                        				b.state = 0;
                        				b.color = 0;
                        				bImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                       				}
								}
								// Resetting isConnected on every cell in the same pass prepares
								// the connectivity flood fill below.
								b.isConnected = false;
							}
						}
						
						// Connectivity is measured from the centre cell. Any coloured cell it
						// cannot reach through coloured neighbours is dropped with a falling
						// animation.
						GameObject anchorObject 	= bubbleObjects[0 + 10, 0 + 10];
						Bubble anchor 				= anchorObject.GetComponent<Bubble>();
						anchor.isConnected = true;
						this.CheckBubbleConnected(0, 0);
						
						currentBubbleCount = 0;
						for (int i = 0; i < 7; i ++) {
							currentColorCount[i] = 0;
						}
						for (int i = -10; i <= 10; i ++) {
							for (int j = -10; j <= 10; j ++) {
								GameObject bObject 	= bubbleObjects[i + 10, j + 10];
								Bubble b 				= bObject.GetComponent<Bubble>();
								Image bImage = bObject.GetComponent<Image>();
								if (b.isConnected == false) {
									if (b.color > 0) {
										this.CreateAnimatedBubble(b.color, bObject.transform.position, bubble.v);
										b.state = 0;
										b.color = 0;
										bImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
									}
								}
								
								if (b.color > 0) {
									currentBubbleCount++;
									currentColorCount[b.color-1]++;
								}
							}
						}
					} else {
						// No pop: the shot sticks and costs one queue slot. Every state mark from
						// the failed flood fill is cleared, so the next fill can visit those
						// cells.
						this.playSound(this.bubbleStickSound);
						
						bubbleReadyCount --;
						currentBubbleCount = 0;
						for (int i = 0; i < 7; i ++) {
							currentColorCount[i] = 0;
						}
						for (int i = -10; i <= 10; i ++) {
							for (int j = -10; j <= 10; j ++) {
								GameObject bObject 	= bubbleObjects[i + 10, j + 10];
								Bubble b 				= bObject.GetComponent<Bubble>();
								b.state = 0;
								if (b.color > 0) {
									currentBubbleCount++;
									currentColorCount[b.color-1]++;
								}
							}
						}
					}
					// The shot object is removed immediately, so CreateNewBubble's
					// Find("BubbleReady:0") sees the empty slot and shifts the queue.
					DestroyImmediate(bubbleObject);
					this.isMoving = false;
					CreateNewBubble();
				}
			}
		}
		
		// Escape animation on a counter that rises by 2 per step. Below 200, which takes the first
		// 100 steps or 1 s, the cage rises 1.2 units per counter unit at double size, cycling
		// frames ani2, ani3 and ani4 every 50 units. From 200 to 500 it moves left 1 and up 0.3
		// per unit, with frames ani5 and ani6. At 500 the win popup opens.
		if (this.isEnding) {
			Bubble cageBubble 			= cageObject.GetComponent<Bubble>();
			Image image 				= cageObject.GetComponent<Image>();
			cageBubble.animationStep += 2;
			if (cageBubble.animationStep < 200) {
				this.cageObject.transform.localPosition = wheelPosition + new Vector3(0, cageBubble.animationStep * 1.2f, 0);
				this.cageObject.transform.localScale	= new Vector3(2.0f, 2.0f, 1.0f);
				if (cageBubble.animationStep / 50 % 3 == 0) {
					image.sprite = Resources.Load<Sprite> ("Images/Bubble/bb_item" + cageColor + "_ani2");
				} else if (cageBubble.animationStep / 50 % 3 == 1) {
					image.sprite = Resources.Load<Sprite> ("Images/Bubble/bb_item" + cageColor + "_ani3");
				} else {
					image.sprite = Resources.Load<Sprite> ("Images/Bubble/bb_item" + cageColor + "_ani4");
				}
			} else if (cageBubble.animationStep < 500) {
				// This phase continues from where the first one ended, 240 units above the wheel.
				// At counter 300 the cage is at (-100, 270) relative to the wheel.
				this.cageObject.transform.localPosition = wheelPosition + new Vector3(-(cageBubble.animationStep - 200) * 1.0f, 200 * 1.2f + (cageBubble.animationStep - 200) * 0.3f, 0);
				this.cageObject.transform.localScale	= new Vector3(2.0f, 2.0f, 1.0f);
				if (cageBubble.animationStep / 50 % 2 == 0) {
					image.sprite = Resources.Load<Sprite> ("Images/Bubble/bb_item" + cageColor + "_ani5");
				} else {
					image.sprite = Resources.Load<Sprite> ("Images/Bubble/bb_item" + cageColor + "_ani6");
				}
			} else {
				// showResult clears isPlaying, so this branch runs only once.
				this.showResult(true);
			}
		} else if (isPlaying) {
			// Idle blink: the counter rises by 2 per step. Whenever counter/100 is a multiple of
			// 5, frame ani1 replaces the normal cage sprite: the first 100 of every 500 units,
			// i.e. 0.5 s out of every 2.5 s.
			Bubble cageBubble 			= cageObject.GetComponent<Bubble>();
			Image image 				= cageObject.GetComponent<Image>();
			
			cageBubble.animationStep += 2;
			if (cageBubble.animationStep / 100 % 5 != 0) {
				image.sprite = Resources.Load<Sprite> ("Images/Bubble/bb_item" + cageColor);
			} else {
                image.sprite = Resources.Load<Sprite> ("Images/Bubble/bb_item" + cageColor + "_ani1");
			}
		}
		
		// Walks backwards so Remove does not shift entries not yet visited. Each falling copy
		// lives 75 steps: alpha starts near 1.5 and drops by 0.02 per step, gravity lowers v by
		// 0.1 per step, and position moves by 2·v per step without dt scaling.
		for (int i = aniList.Count - 1; i >= 0; i --) {
			GameObject aniObject	= (GameObject) aniList[i];
			
			Bubble bubble = aniObject.GetComponent<Bubble>();
			
			if (bubble.animationStep < 150) {
				bubble.animationStep += 2;
				Image image 			= aniObject.GetComponent<Image>();
				image.color = new Color(1.0f, 1.0f, 1.0f, (150 - bubble.animationStep) * 0.01f);
				bubble.v				+= new Vector3(0.0f, -10.0f, 0.0f) * dTime;
				aniObject.transform.position	+= bubble.v * 2.0f;
			} else {
				this.aniList.Remove(aniObject);
				Destroy(aniObject);
			}
		}
	}
	
	/// <summary>
	/// Updates the cleared and bubbles HUD and checks for failure after every landing or refill.
	/// When ten or fewer coloured cells remain, queued bubbles whose colour is gone from the wheel
	/// are recoloured to a colour still present.
	/// </summary>
	private void CheckReadyBubble() {
		int	result = Mathf.RoundToInt((float) (bubbleCount - currentBubbleCount) / bubbleCount * 100.0f);
		this.setCleared();
		this.setBubbles();
		// Fails once the wheel holds 30 % more cells than at start; 40 cells at start and 52 now
		// gives -30 %.
		if (result <= -30) {
			this.showResult(false);
		}
		if (currentBubbleCount > 10) {
			return;
		}
		for (int i = 0; i < bubbleReadyCount; i ++) {
			GameObject bubbleObject 	= GameObject.Find("BubbleReady:" + i);
			Bubble bubble 				= bubbleObject.GetComponent<Bubble>();
			int color 					= bubble.color;
			// The loop ends because the centre cell keeps cageColor counted, so at least one
			// colour from 1 to stageColorCount has a non-zero count.
			while (currentColorCount[color-1] == 0) {
				color = UnityEngine.Random.Range(1, stageColorCount + 1);
			}
			if (color != bubble.color) {
				bubble.color = color;
				bubbleObject.GetComponent<Image>().sprite 				= Resources.Load<Sprite> ("Images/Bubble/bb_" + color);
			}
		}
	}

	/// <summary>
	/// Turns touch or mouse input into onTouchBegan, onTouchMove and onTouchEnd calls. The first
	/// frame after NewGame only switches isPlayingReady to isPlaying. Input is ignored when not
	/// playing, during the escape animation, and while the banner covers the main view.
	/// </summary>
	private void Update () {
		if (this.isPlayingReady) {
			this.isPlayingReady = false;
			this.isPlaying = true;
			return;
		}
		if (!this.isPlaying) {
			return;
		}
		if (this.isEnding) {
			return;
		}
		
		if (this.isBanner && this.mainView.activeSelf) {
			return;
		}
		
		// Local screen position; inside this method it hides the timer field t.
		Vector2 t;
		
		bool isMobile = (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer);
		
		// Mobile platforms read only the first touch, other platforms the left mouse button, so a
		// second finger is ignored.
		if ((!isMobile && Input.GetMouseButton(0))
			|| ( isMobile && Input.touchCount > 0)
		) {
			if (isMobile) {
				t = Input.GetTouch(0).position;
			} else {
				t = Input.mousePosition;
			}
			// onTouchMove fires only when the position changed since the last frame. A touch start
			// also records its x in touchPosX0.
			if (this.isTouch) {
				if (this.touchPosX != t.x || this.touchPosY != t.y) {
					this.onTouchMove(t);
				}
			} else {
				this.isTouch = true;
				this.onTouchBegan(t);
                touchPosX0 = t.x;
			}
			this.touchPosX = t.x;
			this.touchPosY = t.y;
		}
		
		// On mobile, release is detected only when no touches remain, so lifting one of two
		// fingers does not fire.
		if (this.isTouch) {
			if ((!isMobile && Input.GetMouseButtonUp(0))
				|| ( isMobile && Input.touchCount == 0)
			) {
				this.isTouch = false;
				this.onTouchEnd();
			}
		}
	}
	
	/// <summary>
	/// Recursive flood fill over same-coloured hex neighbours, marking them with state 1 and
	/// counting them into matchCount. Marked cells are not revisited, so the recursion is bounded
	/// by the 441 cells.
	/// </summary>
	private void CheckBubbleMatch(int x, int y, int color) {
		for (int x1 = Mathf.Max(x - 1, -10); x1 <= Mathf.Min(x + 1, 10); x1 ++) {
			for (int y1 = Mathf.Max(y - 1, -10); y1 <= Mathf.Min(y + 1, 10); y1 ++) {
				if (x1 == x && y1 == y) continue;
				
				// Index neighbours of a hex cell: even rows reach x-1 and x on the adjacent rows,
				// odd rows reach x and x+1, because odd rows sit 20 units to the right. The two
				// skips drop the unreachable corners of the 3×3 box, leaving six. From (0,0) these
				// are (-1,-1), (0,-1), (-1,0), (1,0), (-1,1) and (0,1). y%2 is -1 for negative odd
				// rows, which the != 0 tests treat as odd.
				if (y%2==0 && y1%2!=0 && x1 == x+1) continue;
				if (y%2!=0 && y1%2==0 && x1 == x-1) continue;
				
				GameObject bubbleObject 	= bubbleObjects[x1 + 10, y1 + 10];
				Bubble bubble 				= bubbleObject.GetComponent<Bubble>();
				if (bubble.state == 0 && bubble.color == color) {
					bubble.state = 1;
					matchCount ++;
					CheckBubbleMatch(x1, y1, color);
				}
			}
		}
	}
	
	/// <summary>
	/// Same hex-neighbour walk as CheckBubbleMatch, spreading isConnected to every coloured cell
	/// reachable from the start cell.
	/// </summary>
	private void CheckBubbleConnected(int x, int y) {
        for (int x1 = Mathf.Max(x - 1, -10); x1 <= Mathf.Min(x + 1, 10); x1 ++) {
            for (int y1 = Mathf.Max(y - 1, -10); y1 <= Mathf.Min(y + 1, 10); y1 ++) {
                if (x1 == x && y1 == y) continue;
                
				if (y%2==0 && y1%2!=0 && x1 == x+1) continue;
				if (y%2!=0 && y1%2==0 && x1 == x-1) continue;
                
                GameObject bubbleObject 	= bubbleObjects[x1 + 10, y1 + 10];
                Bubble bubble 				= bubbleObject.GetComponent<Bubble>();
                if (bubble.isConnected == false && bubble.color != 0) {
                    bubble.isConnected = true;
                    CheckBubbleConnected(x1, y1);
                }
            }
        }
	}
    
    /// <summary>
    /// True when a world point lies within a 74×74 square around the change button, or within an
    /// 80×80 square centred at (0, W_HEIGHT/2 - 100) near the pause button. Taps there neither aim
    /// nor fire.
    /// </summary>
    private bool isButtonPosition(Vector2 worldPos)
    {
        if ((Mathf.Abs(worldPos.x - changeButton.transform.position.x) < 37.0f && 
        Mathf.Abs(worldPos.y - changeButton.transform.position.y) < 37.0f) || 
        	(Mathf.Abs(worldPos.x) < 40.0f && 
        Mathf.Abs(worldPos.y - W_HEIGHT / 2 + 100.0f) < 40.0f)) 
        {
            return true;
        }
        return false;
    }
	
	/// <summary>
	/// Starts aiming. The screen point is converted to world space and taken relative to gamePanel,
	/// and the angle is measured from (0, -430) in panel space.
	/// </summary>
	private void onTouchBegan(Vector2 touchPos) {
		Vector2 t = Camera.main.ScreenToWorldPoint(touchPos);
        // Panel coordinates come from subtracting the panel's localPosition from the world point.
        Vector2 t2 = t - new Vector2(this.gamePanel.transform.localPosition.x, this.gamePanel.transform.localPosition.y);
		
		if (!this.isPlaying) {
			return;
		}
        
        if (isButtonPosition(t))
        {
            return;
        }
		if (this.isMoving || this.isAdding) {
			return;
		}
		
		this.shooterAngle = Mathf.Atan2(t2.y - (-G_HEIGHT / 2 + 70), t2.x);
		
		// 0.17453294 and 2.96705998 radians are 10° and 170°. Touches outside that fan snap to the
		// nearer edge by the sign of x; this includes any touch below the aim origin, where Atan2
		// is negative. Example: a touch at (100, -330) in panel space gives atan2(100, 100) = 45°.
		if (shooterAngle < 0.17453294f || shooterAngle > 2.96705998f) {
			if (t2.x >= 0) {
				this.shooterAngle = 0.17453294f;
			} else {
				this.shooterAngle = 2.96705998f;
			}
		}
		
		// The guides are made visible here; onTouchEnd hides them.
		for (int i = 0; i < 20; i ++) {
			guideObjects[i].GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
		
		this.onAiming();
	}
	
	/// <summary>
	/// Repeats the aiming from onTouchBegan for each new position.
	/// </summary>
	private void onTouchMove(Vector2 touchPos) {
		Vector2 t = Camera.main.ScreenToWorldPoint(touchPos);
        Vector2 t2 = t - new Vector2(this.gamePanel.transform.localPosition.x, this.gamePanel.transform.localPosition.y);
        

		if (!this.isPlaying) {
			return;
		}
        if (isButtonPosition(t))
        {
            return;
        }
		if (this.isMoving || this.isAdding) {
			return;
		}
		
		this.shooterAngle = Mathf.Atan2(t2.y - (-G_HEIGHT / 2 + 70), t2.x);
		
		if (shooterAngle < 0.17453294f || shooterAngle > 2.96705998f) {
			if (t2.x >= 0) {
				this.shooterAngle = 0.17453294f;
			} else {
				this.shooterAngle = 2.96705998f;
			}
		}
		
		for (int i = 0; i < 20; i ++) {
			guideObjects[i].GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
		
		this.onAiming();
	}
	
	/// <summary>
	/// The arrow sprite points up at rotation 0, so 90° is subtracted: an aim of 45° rotates it by
	/// -45°.
	/// </summary>
	private void onAiming() {
		this.shooterObject.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Rad2Deg * (shooterAngle - Mathf.PI / 2));
	}
	
	/// <summary>
	/// Fires on release along the last aim angle. The last sampled position is used only to test
	/// whether the release is on a button.
	/// </summary>
	private void onTouchEnd() {
		Vector2 t = Camera.main.ScreenToWorldPoint(new Vector2(touchPosX, touchPosY));
        
		if (!this.isPlaying) {
			return;
		}
        if (isButtonPosition(t))
        {
            return;
        }
		if (this.isMoving || this.isAdding) {
			return;
		}

		GameObject bubbleObject = GameObject.Find("BubbleReady:0");
		Bubble bubble 			= bubbleObject.GetComponent<Bubble>();
		// 1400 units per second, i.e. 14 units per fixed step.
		bubble.v				= 1400.0f * new Vector3(Mathf.Cos(shooterAngle), Mathf.Sin(shooterAngle), 0);

		this.isMoving = true;
		
		for (int i = 0; i < 20; i ++) {
			guideObjects[i].GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		}
	}
	
	/// <summary>
	/// On returning to the app, signs in again and fetches a new banner if the stored banner time
	/// is more than four hours old. If no time is stored, the current time is stored and nothing is
	/// fetched this time.
	/// </summary>
	void OnApplicationPause(bool paused) {
	    if (paused){
	    }
	    else{
			Social.localUser.Authenticate(HandleAuthenticated);
			
		    // The time is stored as DateTime.ToString text and read back with DateTime.Parse, so
		    // both use the current culture's format.
		    string bannerTime = SecurityPlayerPrefs.GetString("banner", string.Empty);
		    if (bannerTime.CompareTo(string.Empty) == 0) {
		    	bannerTime = System.DateTime.UtcNow.ToString();
				SecurityPlayerPrefs.SetString("banner", bannerTime);
		    }
		    System.DateTime	bannerDate = System.DateTime.Parse(bannerTime);
		    
		    if (bannerDate.AddHours(4.0).CompareTo(System.DateTime.UtcNow) < 0) {
			    StartCoroutine(wwwBannerInfo());
		    }
		}
	}
	
	/// <summary>
	/// Maps the system language to the code sent as lang. Chinese and ChineseSimplified both map to
	/// "zh", ChineseTraditional to "tw", and any language not listed to "en".
	/// </summary>
	private string Language() {
		var language = Application.systemLanguage;
		if (language == SystemLanguage.ChineseSimplified || language == SystemLanguage.Chinese) {
			return "zh";
        } else if (language == SystemLanguage.Korean) {
            return "ko";
        } else if (language == SystemLanguage.Japanese) {
            return "ja";
        } else if (language == SystemLanguage.ChineseTraditional) {
            return "tw";
		} else if (language == SystemLanguage.Vietnamese) {
			return "vi";
		} else if (language == SystemLanguage.Thai) {
			return "th";
		} else if (language == SystemLanguage.Indonesian) {
			return "id";
        } else if (language == SystemLanguage.Arabic) {
			return "ar";
		} else if (language == SystemLanguage.French) {
			return "fr";
		} else if (language == SystemLanguage.German) {
			return "de";
		} else if (language == SystemLanguage.Portuguese) {
			return "pt";
		} else if (language == SystemLanguage.Russian) {
			return "ru";
		} else if (language == SystemLanguage.Spanish) {
			return "es";
		} else if (language == SystemLanguage.Italian) {
			return "it";
		} else if (language == SystemLanguage.Turkish) {
			return "tr";
		} else {
			return "en";
		}
	}
}
