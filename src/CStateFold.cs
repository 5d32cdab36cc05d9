/*
 * Runs one playable folding level as a state that an outside state manager drives. The constructor
 * loads the level's shapes and maps them into screen boxes, and startState builds the paper object
 * and the in-game interface. After that, update, input and updateGUI are called each frame until
 * endState tears everything down. Folds are made by dragging inside the folding box and undone or
 * redone by swiping across the fold bar, and the level ends once the fold budget is used up or the
 * finish button is pressed. Completion opens a delayed result popup that awards stars, records
 * scores and unlocks, and can lead on to reward, share, purchase-invitation or options popups.
 * Boolean flags paired with popup root objects record which popup is open, and both the input and
 * update paths check these flags to decide what a click or a frame does.
 */
using UnityEngine;
using System.Collections.Generic;


public class CStateFold : IState {
	
	/// <summary>
	/// Passed as the "link" entry of both social share dialogs built further down.
	/// </summary>
	private const string c_strShopAdress = "https://play.google.com/store/apps/details?id=com.example.papercraft";
	/// <summary>
	/// Picture addresses for level-complete posts, picked by the star rating earned. They are used
	/// by both the Facebook post and the Twitter message.
	/// </summary>
	private const string c_strIcon_1star = "http://media.papercraft.example/icon_1star.png";
	private const string c_strIcon_2star = "http://media.papercraft.example/icon_2star.png";
	private const string c_strIcon_3star = "http://media.papercraft.example/icon_3star.png";
	
	/// <summary>
	/// Upper bound, in world units, on how far the fold target is pushed ahead of the pointer while
	/// dragging. The push is scaled by m_fExtrusionScale and clamped to this length in update.
	/// </summary>
	private const float c_fMaxExtrusion = 15.0f;
	
	/// <summary>
	/// Seconds before the first star is revealed on the result popup. Each later star follows
	/// c_fWinAnimationTime seconds after the previous one, so three stars appear at 1.2, 1.7 and
	/// 2.2 seconds.
	/// </summary>
	private const float c_fWinAnimationTimeIntro = 1.2f;
	private const float c_fWinAnimationTime = 0.5f;
	/// <summary>
	/// Pause between reaching the end of a level and the result popup appearing. An undo swipe
	/// during this pause calls undoVictory and cancels the popup.
	/// </summary>
	private const float c_fVictoryDelay = 0.75f;
	
	
	/// <summary>
	/// Prefix for every GameObject name this state creates. Click handling compares collider names
	/// against this prefix plus a fixed suffix, and switchState receives it to reload this state,
	/// so changing it affects every button lookup.
	/// </summary>
	private string			m_strStateName = "Fold";
	/// <summary>
	/// Records which result-popup button led to the reward popup. When the reward popup's cancel
	/// button is pressed, the switch in input continues to the matching destination.
	/// </summary>
	private enum VictoryContinue { home, undo, restart, next, packview };
	
	private int				m_iPackID;
	private int				m_iLevelId;
	/// <summary>
	/// Fold budget for the level, read from the data manager. Dragging stops producing folds once
	/// the paper's FoldCount reaches it, and startState uses it, capped at ten, to pick the
	/// fold-bar prefab.
	/// </summary>
	private int				m_iFoldActions;
	/// <summary>
	/// After the constructor runs, these hold outlines in world units inside the origin box. The
	/// origin is a single polygon; the target is an array of polygons.
	/// </summary>
	private Vector2[]		m_v2arrayOriginShape;
	private Vector2[][]		m_v2arrayTargetShape;
	
	/// <summary>
	/// Scales relative to the editor resolution width. The folding box spans the full width and the
	/// origin box 65 percent of it; see the worked example in the constructor.
	/// </summary>
	private float			m_fFoldingBoxScale = 1.0f;
	private float			m_fOriginBoxScale = 0.65f;
	private Rect			m_recFoldingBox = new Rect();
	private Rect			m_recOriginBox = new Rect();
	
	private GameObject		m_goInterfaceRoot;
	private UIFont 			m_fontHeader;
	private UIFont 			m_fontContent;
	private UILabel 		m_labelScore;
	private PaperCraft2D	m_paperInstance;
	private Animator 		m_animPaperBand;
	private Material		m_matBand;
	private Material		m_matHighlight;
	
	/// <summary>
	/// Pointer position in screen pixels, stored at the end of each update that gets past the popup
	/// check.
	/// </summary>
	private Vector2			m_v2Mouse = Vector2.zero;
	/// <summary>
	/// Screen position of the press that started the current gesture. update converts it to world
	/// units to measure drags and swipes, and release resets it to zero.
	/// </summary>
	private Vector2			m_v2LastClick = Vector2.zero;
	
	/// <summary>
	/// Each popup has a flag and a root object. The flag tells update and input which popup is
	/// open, and the matching end method clears the flag and destroys the root.
	/// </summary>
	private bool			m_bVictory = false;
	private GameObject		m_goVictory;
	
	private bool			m_bOptions = false;
	private GameObject		m_goOptions;
	
	private bool			m_bTwitterPost = false;
	private GameObject		m_goTwitterPost;
	
	private bool			m_bReward = false;
	private GameObject		m_goReward;
	/// <summary>
	/// Set by startVictory to "PackUnlocked" or "IncreaseRating" when the finished level earned a
	/// reward. While it is non-null, the menu, next, reset and return buttons of the result popup
	/// open the reward popup first instead of leaving.
	/// </summary>
	private string			m_strRewardType = null;
	/// <summary>
	/// Pack rating shown by the "IncreaseRating" reward popup; it picks the header text, the star
	/// logo and the map layer in startReward.
	/// </summary>
	private StarRating		m_ratingStar;
	/// <summary>
	/// Pack whose animal symbol and name the "PackUnlocked" reward popup shows: either the next
	/// pack or the final pack.
	/// </summary>
	private int				m_iUnlockedPackID;
	private VictoryContinue	m_victoryContinue;
	
	/// <summary>
	/// Destination level remembered when a popup interrupts the move. It is used later when the
	/// reward or buy-invitation popup is closed.
	/// </summary>
	private int				m_iNextPackID = 0;
	private int				m_iNextLevelId = 0;
	
	private bool			m_bBuyInvitation = false;
	private GameObject		m_goBuyInvitation;
	
	/// <summary>
	/// True between a left-button press and its release; it makes each press start only one
	/// gesture.
	/// </summary>
	private bool 			m_bMouseDown = false;
	
	/// <summary>
	/// Collider under the pointer when the press began. A button acts on release only if the
	/// release ray hits this same collider, so dragging off a button cancels it.
	/// </summary>
	private Collider 		m_colLastClick;
	/// <summary>
	/// True while a drag that started inside the folding box is shaping a fold preview.
	/// </summary>
	private bool 			m_bFolding = false;
	/// <summary>
	/// True while a press that began on the fold bar can still become an undo or redo swipe. It is
	/// cleared after one swipe or on release.
	/// </summary>
	private bool 			m_bSteps = false;
	
	/// <summary>
	/// Fraction of the drag vector added beyond the pointer to get the fold target; see the worked
	/// example in update.
	/// </summary>
	private float 			m_fExtrusionScale = 0.5f;
	
	/// <summary>
	/// Renderer of the pulsing highlight copy of the fold bar; the victory replay path puts
	/// m_matHighlight back on it.
	/// </summary>
	private Renderer		m_rendPaperHighlight;
	private Material		m_matBorder;
	/// <summary>
	/// The opacity range and ping-pong timer drive the pulsing highlight. m_fTimer moves between 0
	/// and 1.5, and m_fDirection flips sign at each end.
	/// </summary>
	private float			m_fMaxOpacity = 1.0f;
	private float			m_fMinOpacity = 0.0f;
	private float 			m_fTimer = 1.5f;
	private float			m_fDirection = 1.0f;
	
	/// <summary>
	/// Line drawn along the current fold while dragging. It is rebuilt every frame of a drag and
	/// destroyed on release and in endState.
	/// </summary>
	private Vectrosity.VectorLine	m_vlFold;
	private Material				m_matLine;
	/// <summary>
	/// Outline materials for the paper: the normal one, and the alternate one shown while a
	/// completed level waits for the result popup.
	/// </summary>
	private Material				m_matShape;
	private Material				m_matShapeAlt;
	
	/// <summary>
	/// Star rating of the last level result that earned at least one star. Level-complete posts
	/// read it, and it is left unchanged when a result earns no star.
	/// </summary>
	private StarRating		m_rating;
	
	
	private Vector2			m_v2FoldPos = Vector2.zero;
	
	/// <summary>
	/// Social trackers are components on their own GameObjects, created on demand and destroyed in
	/// endState. While a waiting flag is set, update polls the tracker and input ignores clicks.
	/// </summary>
	private CFacebookTracker 	m_cFacebookTracker;
	private bool				m_bWaitingForFacebook = false;
	private CTwitterTracker		m_cTwitterTracker;
	private bool				m_bWaitingForTwitter = false;
	/// <summary>
	/// Text and picture address prepared by the compose methods and sent by postOnTwitter after the
	/// player confirms the post popup.
	/// </summary>
	private string				m_strTwitterMessage = string.Empty;
	private string				m_strTwitterIcon;
	/// <summary>
	/// Chooses pack-complete or level-complete wording when a login finishes and the post is made
	/// in update.
	/// </summary>
	private bool				m_bPackCompleted = false;
	
	/// <summary>
	/// Countdown to the next star reveal and the counts of earned and shown stars. update reveals
	/// one star per countdown until the shown count reaches the earned count.
	/// </summary>
	private float				m_fWinAnimationTimer = 0.0f;
	private int					m_iAchievedStars = 0;
	private int					m_iDisplayedStars = 0;
	private UISprite			m_spriteStarOne;
	private UISprite			m_spriteStarTwo;
	private UISprite			m_spriteStarThree;
	
	/// <summary>
	/// Set by completeLevel and counted down in update. When it reaches zero, startVictory builds
	/// the result popup.
	/// </summary>
	private bool				m_bDelayedVictory = false;
	private float				m_fVictoryTimer = 0.0f;
	
	/// <summary>
	/// Latch that makes one Escape press act only once; it is cleared when the key is released.
	/// </summary>
	private bool				m_bReturnButton = false;
	
	/// <summary>
	/// Tutorial panel built for the first three levels of the first pack, or null when none is
	/// shown.
	/// </summary>
	private UIPanel				m_tutorialPanel = null;
	
	/// <summary>
	/// The spinner and the screen dimmer drawn by updateGUI while a social request runs. The dimmer
	/// is created lazily.
	/// </summary>
	private Texture2D 			m_texLoadingIcon;
	private Texture2D 			m_texDimmer;
	
	
	public CStateFold(int pack, int level)
	{
		//Start up Ingame music.
		CSoundManager.fetch().playTrack(CSoundManager.BGM.ingame, false);
		
		// Loaded here so the spinner is ready the first time updateGUI needs it.
		m_texLoadingIcon = Resources.Load<Texture2D>("gui/loading_image");
		
		// Stores the last played pack and level in PlayerPrefs, where they survive restarts.
		PlayerPrefs.SetInt("LastPlayedPack", pack);
		PlayerPrefs.SetInt("LastPlayedLevel", level);
		
		m_iPackID = pack;
		m_iLevelId = level;
		// Fold budget, origin outline and target outlines are all read for this pack and level
		// before any mapping happens.
		m_iFoldActions = CDataManager.fetch().getLevelActions(pack, level);
		
		m_v2arrayOriginShape = CDataManager.fetch().getLevelOriginShape(pack, level);
		m_v2arrayTargetShape = CDataManager.fetch().getLevelTargetShape(pack, level);
		
		m_fontHeader = Resources.Load<UIFont>("Fonts/RussoOne-Regular");
		m_fontContent = Resources.Load<UIFont>("Fonts/Play-Bold");
		
		// Square box with side w equal to the resolution width times the scale. Its left edge is
		// -w/2 and its lower edge is -0.45w. With a width of 100, the folding box covers x from
		// -50 to 50 and y from -45 to 55, centred at (0, 5).
		m_recFoldingBox = new Rect(	CStateManager.fetch().m_v2EditorResolution.x * m_fFoldingBoxScale / 2.0f * (-1.0f),
									CStateManager.fetch().m_v2EditorResolution.x * m_fFoldingBoxScale / 2.0f * -0.9f,
									CStateManager.fetch().m_v2EditorResolution.x * m_fFoldingBoxScale,
									CStateManager.fetch().m_v2EditorResolution.x * m_fFoldingBoxScale);
		
		// Same layout at scale 0.65. With a width of 100 it covers x from -32.5 to 32.5 and y from
		// -29.25 to 35.75, centred at (0, 3.25). Both outlines and the paper's scale use this box.
		m_recOriginBox = new Rect(	CStateManager.fetch().m_v2EditorResolution.x * m_fOriginBoxScale / 2.0f * (-1.0f),
									CStateManager.fetch().m_v2EditorResolution.x * m_fOriginBoxScale / 2.0f * -0.9f,
									CStateManager.fetch().m_v2EditorResolution.x * m_fOriginBoxScale,
									CStateManager.fetch().m_v2EditorResolution.x * m_fOriginBoxScale);
		
		// calculate target shape
		for(int i=0; i<m_v2arrayTargetShape.Length; i++)
		{
			// Each point of each target polygon is mapped in place.
			for(int j=0; j<m_v2arrayTargetShape[i].Length; j++)
			{
				Vector2 v2Point = m_v2arrayTargetShape[i][j];
				// Stretches the point by half the box size and moves it to the box centre, so
				// (0,0) lands on the centre and (1,1) on the top-right corner. With the example
				// box above, (1,1) becomes (32.5, 35.75).
				v2Point = new Vector2(v2Point.x * m_recOriginBox.width / 2.0f, v2Point.y * m_recOriginBox.height / 2.0f) + m_recOriginBox.center;
				m_v2arrayTargetShape[i][j] = v2Point;
			}
		}
		// calculate origin shape
		for(int i=0; i<m_v2arrayOriginShape.Length; i++)
		{
			// The origin outline gets the same mapping as the target, so both can be compared in
			// one space.
			Vector2 v2Point = m_v2arrayOriginShape[i];
			v2Point = new Vector2(v2Point.x * m_recOriginBox.width / 2.0f, v2Point.y * m_recOriginBox.height / 2.0f) + m_recOriginBox.center;
			m_v2arrayOriginShape[i] = v2Point;
		}
	}
	
	
	public void startState()
	{
		// Starts the Escape latch as set when Escape goes down in the frame the level starts, so
		// that press isn't taken as a request to leave in updateGUI.
		m_bReturnButton = Input.GetKeyDown(KeyCode.Escape);
		
		m_matShape	= Resources.Load<Material>("materials/line");
		m_matShapeAlt = Resources.Load<Material>("materials/line2");
		
		// Passes whether the played marker already existed before this start, then sets it. Only
		// the very first start of a level is therefore reported with false.
		CTrackingManager.fetch().sendLevelStartEvent(m_iPackID, m_iLevelId, PlayerPrefs.HasKey("PlayedLevel" +m_iPackID + "." + m_iLevelId));
		PlayerPrefs.SetInt("PlayedLevel" +m_iPackID + "." + m_iLevelId, 1);
		
		// Vector lines for the fold preview are drawn with the primary camera.
		Vectrosity.VectorLine.SetCamera(CStateManager.fetch().m_camPrimary);
		
		///
		
		m_paperInstance = new PaperCraft2D(m_v2arrayTargetShape, m_v2arrayOriginShape);
		
		// PaperTexture
		List<string> vPaperPatterns = new List<string>();
		// Pool of paper materials; one is chosen at random each time the level starts.
		vPaperPatterns.Add("materials/paper00");
		vPaperPatterns.Add("materials/paper01");
		vPaperPatterns.Add("materials/paper02");
		vPaperPatterns.Add("materials/paper03");
		vPaperPatterns.Add("materials/paper04");
		
		// When the holiday manager returns a list, its papers join the pool.
		List<string> vHolidayPapers = CHolidayManager.fetch().getHolidayPapers();
		
		if (vHolidayPapers!= null)
		{
			vPaperPatterns.AddRange(vHolidayPapers);
		}
		
		// Get random paper and apply
		int paperIndex = Random.Range(0, vPaperPatterns.Count);
		
		// Random.Range with int arguments excludes the upper bound, so every index of the pool,
		// holiday entries included, can be picked.
		m_paperInstance.PaperTexture = Resources.Load<Material>(vPaperPatterns[paperIndex]);
		
		// The paper's outlines start with the normal line material; completeLevel and undoVictory
		// swap it.
		m_paperInstance.LineTexture = m_matShape;
		
		m_paperInstance.Target = m_v2arrayTargetShape;
		
		// The bounds confine folding to the folding box. The rotation centre and scale map the
		// paper's shape space onto the origin box, the same mapping the constructor applied to the
		// outlines.
		m_paperInstance.setBounds(m_recFoldingBox);
		m_paperInstance.RotationCenter = m_recOriginBox.center;
		m_paperInstance.Scale = new Vector2(m_recOriginBox.width / 2.0f, m_recOriginBox.height / 2.0f);
		m_paperInstance.Translation = new Vector2(0, -0.1f);
		
		/////
		
		m_goInterfaceRoot = new GameObject();
		// Every interface object hangs under this root, so destroying it in endState removes all
		// popups with it.
		m_goInterfaceRoot.name = m_strStateName + "Root";
		
		// The background, header and button widgets all hang under this one panel.
		UIPanel interfacePanel = NGUITools.AddChild<UIPanel>(m_goInterfaceRoot);
		interfacePanel.name = m_strStateName + "Panel";
		
		// Full-screen background, pushed to z 5 so it sits behind the other widgets.
		UISprite backgroundSprite = NGUITools.AddChild<UISprite>(interfacePanel.gameObject);
		backgroundSprite.name = m_strStateName + "Background";
		backgroundSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.background00);
		backgroundSprite.spriteName = "background_papercraft_1536x2048_juf";
		backgroundSprite.MakePixelPerfect();
		// Stretched to the editor resolution, which is the coordinate space used for all layout in
		// this state.
		backgroundSprite.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.x, CStateManager.fetch().m_v2EditorResolution.y);
		backgroundSprite.transform.position = new Vector3(0.0f, 0.0f, 5.0f);
		
		UILabel headerLabel = NGUITools.AddChild<UILabel>(interfacePanel.gameObject);
		headerLabel.name = m_strStateName + "Header";
		headerLabel.font = m_fontHeader;
		headerLabel.text = CDataManager.fetch().getLevelName(m_iPackID, m_iLevelId);
		headerLabel.multiLine = true;
		headerLabel.maxLineCount = 2;
		// Level names wrap to at most two lines within 65 percent of the screen width.
		headerLabel.lineWidth = Mathf.FloorToInt(CStateManager.fetch().m_v2EditorResolution.x * 0.65f);
		 
		headerLabel.MakePixelPerfect();
		// Text height is 8 percent of the screen width; the label sits 10 percent below the top
		// edge and is tilted by 4 degrees.
		headerLabel.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.x * 0.08f, CStateManager.fetch().m_v2EditorResolution.x * 0.08f, 0.0f);
		headerLabel.transform.position = new Vector3(0.0f, CStateManager.fetch().m_v2EditorResolution.y / 2.0f, 0.0f) - new Vector3(0.0f, CStateManager.fetch().m_v2EditorResolution.y * 0.1f, 0.0f);
		headerLabel.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 4.0f);
		
		// Options button in the top-right corner. It is 10 units tall, and its width follows the
		// sprite's pixel aspect taken from MakePixelPerfect.
		UISprite optionsSprite = NGUITools.AddWidget<UISprite>(interfacePanel.gameObject);
		optionsSprite.name = m_strStateName + "Options";
		optionsSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
		optionsSprite.spriteName = "button_options_pacr_juf_00";
		optionsSprite.MakePixelPerfect();
		// MakePixelPerfect leaves the sprite at its pixel size, so width divided by height is the
		// sprite's aspect; multiplying that by the new height keeps the proportions.
		optionsSprite.transform.localScale = new Vector3(10.0f * optionsSprite.transform.localScale.x / optionsSprite.transform.localScale.y, 10.0f);
		// Placed at the top-right corner, then moved in by 58 percent of its size on each axis so
		// it sits fully on screen.
		optionsSprite.transform.position = new Vector3(CStateManager.fetch().m_v2EditorResolution.x / 2.0f, CStateManager.fetch().m_v2EditorResolution.y / 2.0f, -1.0f)
											- new Vector3(optionsSprite.transform.localScale.x * 0.58f, optionsSprite.transform.localScale.y * 0.58f, -1.0f);
		// Colliders are what the input raycasts hit, so a widget without one can't be clicked.
		optionsSprite.gameObject.AddComponent<BoxCollider>();
	
		
		// Fold bar across the bottom. Swiping on it triggers undo and redo, and the finish and
		// reset buttons and the paper band are placed relative to it.
		UISprite turnbarSprite = NGUITools.AddWidget<UISprite>(interfacePanel.gameObject);
		turnbarSprite.name = m_strStateName + "Turnbar";
		turnbarSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
		turnbarSprite.spriteName = "foldsbar_frame_06_pacr_juf_00";
		turnbarSprite.MakePixelPerfect();
		// Full screen width, with height following the sprite's aspect.
		turnbarSprite.transform.localScale = new Vector3(	CStateManager.fetch().m_v2EditorResolution.x,
															CStateManager.fetch().m_v2EditorResolution.x / (turnbarSprite.transform.localScale.x / turnbarSprite.transform.localScale.y));
		// Positioned so 35 percent of its height rises above the bottom edge.
		turnbarSprite.transform.position = new Vector3(0.0f, CStateManager.fetch().m_v2EditorResolution.y / -2.0f + turnbarSprite.transform.localScale.y * 0.35f);
		
		// BoxCollider size is in local units, so the swipe area covers 70 percent of the bar's
		// width and three times its height.
		BoxCollider bc = turnbarSprite.gameObject.AddComponent<BoxCollider>();
		bc.size = new Vector3(0.7f, 3.0f, 1.0f);
		
		
		// Finish button at the right end of the bar, 41 percent of the bar width from its centre.
		// Pressing it calls completeLevel without using up the fold budget.
		UISprite finishSprite = NGUITools.AddWidget<UISprite>(interfacePanel.gameObject);
		finishSprite.name = m_strStateName + "Finish";
		finishSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
		finishSprite.spriteName = "button_confirm_pacr_juf_00";
		finishSprite.MakePixelPerfect();
		finishSprite.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.x * 0.1f, CStateManager.fetch().m_v2EditorResolution.x * 0.1f);
		finishSprite.transform.position = turnbarSprite.transform.position + new Vector3(0.0f + turnbarSprite.transform.localScale.x * 0.41f, finishSprite.transform.localScale.y * 0.93f, -1.0f);
		finishSprite.gameObject.AddComponent<BoxCollider>();
		
		// Reset button mirrored to the left end of the bar; its height offset uses the finish
		// button's size, since both have the same scale.
		UISprite resetfoldSprite = NGUITools.AddWidget<UISprite>(interfacePanel.gameObject);
		resetfoldSprite.name = m_strStateName + "ResetFolds";
		resetfoldSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
		resetfoldSprite.spriteName = "button_reset_pacr_juf_00";
		resetfoldSprite.MakePixelPerfect();
		resetfoldSprite.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.x * 0.1f, CStateManager.fetch().m_v2EditorResolution.x * 0.1f);
		resetfoldSprite.transform.position = turnbarSprite.transform.position - new Vector3(0.0f + turnbarSprite.transform.localScale.x * 0.41f, finishSprite.transform.localScale.y * -0.93f, 1.0f);
		resetfoldSprite.gameObject.AddComponent<BoxCollider>();
		
		int bandFoldCount;
		
		// Caps the band at ten folds, because prefab names are built from this count.
		if(m_iFoldActions > 10)
		{
			bandFoldCount = 10;
		}
		else
		{
			bandFoldCount = m_iFoldActions;
		}
		
		// Loads, for example, "objects/7FoldPaperband" for a budget of 7; any budget above 10
		// loads the ten-fold prefab.
		GameObject paperbandPrefab = Resources.Load("objects/" + bandFoldCount.ToString() + "FoldPaperband") as GameObject;
		GameObject paperbandInstance = GameObject.Instantiate(paperbandPrefab) as GameObject;
		paperbandInstance.name = m_strStateName + "Paperband";
		paperbandInstance.transform.parent = m_goInterfaceRoot.transform;
		// Scaled by the resolution width divided by 110 and placed on the bar to the left of the
		// finish button.
		paperbandInstance.transform.localScale *= CStateManager.fetch().m_v2EditorResolution.x / 110.0f;
		paperbandInstance.transform.position = new Vector3(	0.0f + turnbarSprite.transform.localScale.x * 0.36f - finishSprite.transform.localScale.x / 2.0f,
															finishSprite.transform.position.y,
															0.0f);
		
		// The highlight copy of the band uses the same scale, position and rotation, shifted 0.1
		// toward -z so it sits just in front of the band.
		GameObject paperHighlightPrefab = Resources.Load("objects/" + bandFoldCount.ToString() + "FoldHighlight") as GameObject;
		GameObject paperHighlightInstance = GameObject.Instantiate(paperHighlightPrefab) as GameObject;
		paperHighlightInstance.name = m_strStateName + "Highlight";
		paperHighlightInstance.transform.parent = m_goInterfaceRoot.transform;
		paperHighlightInstance.transform.localScale = paperbandInstance.transform.localScale;
		paperHighlightInstance.transform.position = paperbandInstance.transform.position - new Vector3(0.0f, 0.0f, 0.1f);
		paperHighlightInstance.transform.rotation = paperbandInstance.transform.rotation;
		
		
		// Either a skinned or a plain mesh renderer may carry the highlight, so both are tried.
		m_rendPaperHighlight = paperHighlightInstance.GetComponentInChildren<SkinnedMeshRenderer>();
		if (m_rendPaperHighlight == null)
		{
			m_rendPaperHighlight = paperHighlightInstance.GetComponentInChildren<MeshRenderer>();
		}
		
		m_matBorder = Resources.Load<Material>("materials/PaperBandBorder");
		
		// Same lookup for the band itself, which is used to take its material.
		Renderer rend = paperbandInstance.GetComponentInChildren<SkinnedMeshRenderer>();
		if (rend == null)
		{
			rend = paperbandInstance.GetComponentInChildren<MeshRenderer>();
		}
		// Renderer.material returns this renderer's own material instance, so moving its texture
		// offset affects only this band.
		m_matBand = rend.material;
		if (paperHighlightInstance != null)
		{
			rend = paperHighlightInstance.GetComponentInChildren<SkinnedMeshRenderer>();
			if (rend == null)
			{
				rend = paperHighlightInstance.GetComponentInChildren<MeshRenderer>();
			}
			m_matHighlight = rend.material;
			// An offset of 1.0 is the start value. Later updates use 1 - 0.1 * FoldCount, so each
			// fold moves the band texture by a tenth.
			m_matHighlight.mainTextureOffset = new Vector2(0.0f, 1.0f);
		}
		m_matBand.mainTextureOffset = new Vector2(0.0f, 1.0f);
		
		// Built last so the tutorial sprites are created after the interface.
		createDummyTutorial(m_iLevelId);
	}
	
	
	public void endState()
	{
		// The tutorial panel has its own parent outside the interface root, so it needs its own
		// removal.
		deleteDummyTutorial();
		// endVictory runs even when no victory popup exists; destroying a null object does nothing
		// here.
		endVictory();
		// DestroyImmediate removes the interface root and every popup under it in this frame,
		// before the next state builds its own objects.
		GameObject.DestroyImmediate(m_goInterfaceRoot);
		m_goInterfaceRoot = null;
		
		// The paper object owns its own meshes and lines, and releases them through cleanup.
		m_paperInstance.cleanup();
		
		// Removes a fold preview that may still be on screen when the state ends mid-drag.
		Vectrosity.VectorLine.Destroy(ref m_vlFold);
		
		// The trackers live on separate GameObjects that the interface root doesn't contain, so
		// they are destroyed here.
		if (m_cFacebookTracker != null)
		{
			GameObject.Destroy(m_cFacebookTracker.gameObject);
		}
		if (m_cTwitterTracker != null)
		{
			GameObject.Destroy(m_cTwitterTracker.gameObject);
		}
	}
	
	
	/// <summary>
	/// Called after a fold or redo uses up the budget, and by the finish button. It arms the delay
	/// that update counts down to startVictory and redraws the outlines with the alternate material
	/// while the delay runs.
	/// </summary>
	private void completeLevel()
	{
		m_bDelayedVictory = true;
		m_fVictoryTimer = c_fVictoryDelay;
		
		m_paperInstance.LineTexture = m_matShapeAlt;
		m_paperInstance.redrawLines();
	}
	
	/// <summary>
	/// Cancels a pending result popup and restores the normal outline material. Both undo paths
	/// call it after taking a fold back.
	/// </summary>
	private void undoVictory()
	{
		m_bDelayedVictory = false;
		
		m_paperInstance.LineTexture = m_matShape;
		m_paperInstance.redrawLines();
	}
	
	private void startVictory()
	{
		// Keeps the best score as a percentage under the key "ScoreLevel<pack>.<level>"; a lower
		// result leaves the stored value alone.
		if (PlayerPrefs.GetFloat("ScoreLevel"+ m_iPackID + "." + m_iLevelId) < m_paperInstance.Percent*100.0f)
		{
			PlayerPrefs.SetFloat("ScoreLevel"+ m_iPackID + "." + m_iLevelId, m_paperInstance.Percent*100.0f);
		}
		
		// Pack rating and unlock states are captured before stars are awarded, so changes caused
		// by this result can be detected afterwards.
		StarRating currentRating = CUnlockManager.fetch().getPackRating(m_iPackID);
		bool nextPackWasUnlocked = CUnlockManager.fetch().checkPackUnlock(m_iPackID + 1);
		bool finalPackWasUnlocked = CUnlockManager.fetch().checkPackUnlock(CDataManager.fetch().getPackCount()-1);
		
		// Checks the thresholds from three stars down and awards the first one reached. With
		// hypothetical thresholds of 60, 75 and 90 and a Percent of 0.8, the value 80 fails 90,
		// passes 75, and gives two stars.
		if (m_paperInstance.Percent*100.0f >= CDataManager.fetch().getMinPercentage(StarRating.stars_3, m_iPackID, m_iLevelId))
		{
			m_iAchievedStars = 3;
			m_rating = StarRating.stars_3;
			CUnlockManager.fetch().unlockLevelStars(m_iPackID, m_iLevelId, StarRating.stars_3, false);
		}
		else if (m_paperInstance.Percent*100.0f >= CDataManager.fetch().getMinPercentage(StarRating.stars_2, m_iPackID, m_iLevelId))
		{
			m_iAchievedStars = 2;
			m_rating = StarRating.stars_2;
			CUnlockManager.fetch().unlockLevelStars(m_iPackID, m_iLevelId, StarRating.stars_2, false);
		}
		else if (m_paperInstance.Percent*100.0f >= CDataManager.fetch().getMinPercentage(StarRating.stars_1, m_iPackID, m_iLevelId))
		{
			m_iAchievedStars = 1;
			m_rating = StarRating.stars_1;
			CUnlockManager.fetch().unlockLevelStars(m_iPackID, m_iLevelId, StarRating.stars_1, false);
		}
		else
		{
			// Below the one-star threshold nothing is unlocked, and m_rating keeps whatever value
			// it had before.
			m_iAchievedStars = 0;
		}
		
		StarRating newRating = CUnlockManager.fetch().getPackRating(m_iPackID);
		
		// Reward priority: the final pack becoming unlocked wins over the next pack becoming
		// unlocked, which wins over the pack's rating rising. Only one reward type is recorded.
		if (finalPackWasUnlocked != CUnlockManager.fetch().checkPackUnlock(CDataManager.fetch().getPackCount()-1))
		{
			m_strRewardType = "PackUnlocked";
			m_iUnlockedPackID = CDataManager.fetch().getPackCount()-1;
		}
		else if (nextPackWasUnlocked != CUnlockManager.fetch().checkPackUnlock(m_iPackID + 1))
		{
			m_strRewardType = "PackUnlocked";
			m_iUnlockedPackID = m_iPackID + 1;
		}
		else if (currentRating != newRating && newRating != StarRating.stars_0 && newRating != StarRating.none)
		{
			m_strRewardType = "IncreaseRating";
			m_ratingStar = CUnlockManager.fetch().getPackRating(m_iPackID);
		}
		
		// Stars are revealed from zero; the first appears after the intro delay, counted down in
		// update.
		m_iDisplayedStars = 0;
		m_fWinAnimationTimer = c_fWinAnimationTimeIntro;
		
		// The rating sent to tracking is worked out again with the same thresholds, so zero stars
		// are reported as stars_0.
		StarRating ratingTracking = StarRating.stars_0;
		if (m_paperInstance.Percent*100.0f >= CDataManager.fetch().getMinPercentage(StarRating.stars_3, m_iPackID, m_iLevelId))
		{
			ratingTracking = StarRating.stars_3;
		}
		else if (m_paperInstance.Percent*100.0f >= CDataManager.fetch().getMinPercentage(StarRating.stars_2, m_iPackID, m_iLevelId))
		{
			ratingTracking = StarRating.stars_2;
		}
		else if (m_paperInstance.Percent*100.0f >= CDataManager.fetch().getMinPercentage(StarRating.stars_1, m_iPackID, m_iLevelId))
		{
			ratingTracking = StarRating.stars_1;
		}
		CTrackingManager.fetch().sendLevelCompletedEvent(m_iPackID, m_iLevelId, ratingTracking);
		
		
		
		// From here on update stops processing gestures and input routes clicks to the result
		// popup.
		m_bVictory = true;
		
		string strName = "Victory";
		// The popup root hangs under the interface root, so endState also removes it if it is
		// still open.
		m_goVictory = new GameObject();
		m_goVictory.name = m_strStateName + strName;
		m_goVictory.transform.parent = m_goInterfaceRoot.transform;
		
		// Popup layers step to lower z values (-1, -2, -3). Click rays travel toward +z and hit
		// the lowest z first, so buttons on the popup win over anything behind it.
		UISprite overlaySprite = NGUITools.AddChild<UISprite>(m_goVictory);
		overlaySprite.name = m_strStateName + strName + "Overlay";
		overlaySprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.background00);
		overlaySprite.spriteName = "overlay";
		overlaySprite.MakePixelPerfect();
		overlaySprite.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.x, CStateManager.fetch().m_v2EditorResolution.y);
		overlaySprite.transform.position = new Vector3(0.0f, 0.0f, -1.0f);
		
		UISprite backgroundSprite = NGUITools.AddChild<UISprite>(m_goVictory);
		backgroundSprite.name = m_strStateName + strName + "Background";
		backgroundSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.background00);
		backgroundSprite.spriteName = "popup-2_pacr_juf_00";
		backgroundSprite.MakePixelPerfect();
		// Popup is 75 percent of the screen width wide and 90 percent tall.
		backgroundSprite.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.x * 0.75f, CStateManager.fetch().m_v2EditorResolution.x * 0.9f);
		backgroundSprite.transform.position = new Vector3(0.0f, 0.0f, -2.0f);
		
		
		UILabel headlineLabel = NGUITools.AddChild<UILabel>(m_goVictory);
		headlineLabel.name = m_strStateName + strName + "Header";
		headlineLabel.font = m_fontHeader;
		// The headline uses the same thresholds as the star award; below one star it shows the
		// lose header.
		if (m_paperInstance.Percent*100.0f >= CDataManager.fetch().getMinPercentage(StarRating.stars_3, m_iPackID, m_iLevelId))
		{
			headlineLabel.text = CTextManager.fetch().getText("0129_WinScreenHeaderThreeStars");
		}
		else if (m_paperInstance.Percent*100.0f >= CDataManager.fetch().getMinPercentage(StarRating.stars_2, m_iPackID, m_iLevelId))
		{
			headlineLabel.text = CTextManager.fetch().getText("0128_WinScreenHeaderTwoStars");
		}
		else if (m_paperInstance.Percent*100.0f >= CDataManager.fetch().getMinPercentage(StarRating.stars_1, m_iPackID, m_iLevelId))
		{
			headlineLabel.text = CTextManager.fetch().getText("0127_WinScreenHeaderOneStar");
		}
		else
		{
			headlineLabel.text = CTextManager.fetch().getText("0091_LoseScreenHeader");
		}
		headlineLabel.MakePixelPerfect();
		// Height is 5 percent of the popup height, and width keeps the text's pixel aspect.
		headlineLabel.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.y * 0.05f * headlineLabel.transform.localScale.x / headlineLabel.transform.localScale.y,
															backgroundSprite.transform.localScale.y * 0.05f);
		headlineLabel.transform.position = new Vector3(0.0f, backgroundSprite.transform.localScale.y * 0.37f, -3.0f);
		
		// Three empty star slots; update swaps their sprites to filled ones one at a time. Each
		// slot's sprite is stored in a field so update can reach it.
		UISprite starSpriteOne = NGUITools.AddChild<UISprite>(m_goVictory);
		starSpriteOne.name = m_strStateName + strName + "StarLeft";
		starSpriteOne.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
		starSpriteOne.spriteName = "winlose_star-empty_pacr_juf_00";
		starSpriteOne.MakePixelPerfect();
		starSpriteOne.transform.localScale = new Vector3(backgroundSprite.transform.localScale.y * 0.25f, backgroundSprite.transform.localScale.y * 0.25f);
		// The left and right stars sit three quarters of a star width on either side of the middle
		// star.
		starSpriteOne.transform.position = new Vector3(starSpriteOne.transform.localScale.x * -0.75f, backgroundSprite.transform.localScale.y * 0.15f, -3.0f);
		m_spriteStarOne = starSpriteOne;
		
		UISprite starSpriteTwo = NGUITools.AddChild<UISprite>(m_goVictory);
		starSpriteTwo.name = m_strStateName + strName + "StarMiddle";
		starSpriteTwo.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
		starSpriteTwo.spriteName = "winlose_star-empty_pacr_juf_00";
		starSpriteTwo.MakePixelPerfect();
		starSpriteTwo.transform.localScale = new Vector3(backgroundSprite.transform.localScale.y * 0.25f, backgroundSprite.transform.localScale.y * 0.25f);
		starSpriteTwo.transform.position = new Vector3(0.0f, backgroundSprite.transform.localScale.y * 0.15f, -3.0f);
		m_spriteStarTwo = starSpriteTwo;
		
		UISprite starSpriteThree = NGUITools.AddChild<UISprite>(m_goVictory);
		starSpriteThree.name = m_strStateName + strName + "StarRight";
		starSpriteThree.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
		starSpriteThree.spriteName = "winlose_star-empty_pacr_juf_00";
		starSpriteThree.MakePixelPerfect();
		starSpriteThree.transform.localScale = new Vector3(backgroundSprite.transform.localScale.y * 0.25f, backgroundSprite.transform.localScale.y * 0.25f);
		starSpriteThree.transform.position = new Vector3(	starSpriteThree.transform.localScale.x * 0.75f,
														backgroundSprite.transform.localScale.y * 0.15f, -3.0f);
		m_spriteStarThree = starSpriteThree;
		
		UILabel scoreLabel = NGUITools.AddChild<UILabel>(m_goVictory);
		scoreLabel.name = m_strStateName + strName + "Score";
		scoreLabel.font = m_fontContent;
		// The score is rounded down, so a Percent of 0.876 shows as 87%.
		scoreLabel.text = CTextManager.fetch().getText("0126_LevelScore") + " " + Mathf.FloorToInt(m_paperInstance.Percent * 100.0f).ToString() + "%";
		scoreLabel.MakePixelPerfect();
		scoreLabel.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.y * 0.07f * scoreLabel.transform.localScale.x / scoreLabel.transform.localScale.y,
														backgroundSprite.transform.localScale.y * 0.07f);
		scoreLabel.transform.position = new Vector3(0.0f, 0.0f, -3.0f);
		
		
		
		// Share buttons appear only for a result of at least one star; otherwise a motivation text
		// fills the space.
		if (m_paperInstance.Percent*100.0f >= CDataManager.fetch().getMinPercentage(StarRating.stars_1, m_iPackID, m_iLevelId))
		{
			UILabel shareRequestLabel = NGUITools.AddChild<UILabel>(m_goVictory);
			shareRequestLabel.name = m_strStateName + strName + "ShareRequest";
			shareRequestLabel.font = m_fontContent;
			shareRequestLabel.text = CTextManager.fetch().getText("0130_WinScreenShareRequest");
			shareRequestLabel.MakePixelPerfect();
			shareRequestLabel.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.y * 0.05f * shareRequestLabel.transform.localScale.x / shareRequestLabel.transform.localScale.y,
																	backgroundSprite.transform.localScale.y * 0.05f);
			shareRequestLabel.transform.position = new Vector3(backgroundSprite.transform.localScale.x * -0.15f, backgroundSprite.transform.localScale.y * -0.15f, -3.0f);
			shareRequestLabel.maxLineCount = 2;
			shareRequestLabel.lineWidth = Mathf.CeilToInt(backgroundSprite.transform.localScale.x * 0.5f);
		
				
			UISprite facebookSprite = NGUITools.AddChild<UISprite>(m_goVictory);
			facebookSprite.name = m_strStateName + strName + "Facebook";
			facebookSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
			facebookSprite.spriteName = "button-small_fb_pacr_juf_02";
			facebookSprite.MakePixelPerfect();
			facebookSprite.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.x * 0.14f,
																backgroundSprite.transform.localScale.x * 0.14f);
			// The Facebook button starts right of the label's centre by half the label's drawn
			// width plus half its own width, so the two touch before the pivot change below.
			facebookSprite.transform.position = shareRequestLabel.transform.position
												+ new Vector3(	shareRequestLabel.transform.localScale.x * shareRequestLabel.relativeSize.x / 2.0f + facebookSprite.transform.localScale.x / 2.0f,
																0.0f, 0.0f);
			facebookSprite.gameObject.AddComponent<BoxCollider>();
			
			UISprite twitterSprite = NGUITools.AddChild<UISprite>(m_goVictory);
			twitterSprite.name = m_strStateName + strName + "Twitter";
			twitterSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
			twitterSprite.spriteName = "button-small_twitter_pacr_juf_02";
			twitterSprite.MakePixelPerfect();
			twitterSprite.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.x * 0.14f,
																backgroundSprite.transform.localScale.x * 0.14f);
			// The Twitter button follows 1.05 button widths further right, leaving a small gap.
			twitterSprite.transform.position = facebookSprite.transform.position
												+ new Vector3(	facebookSprite.transform.localScale.x * 0.5f + facebookSprite.transform.localScale.x * 0.55f,
																0.0f, 0.0f);
			twitterSprite.gameObject.AddComponent<BoxCollider>();
			
			// The pivot is set after the buttons are placed from the centred position, so the text
			// then extends to the right of its centre point.
			shareRequestLabel.pivot = UIWidget.Pivot.Left;
		}
		else
		{
			UILabel motivationLabel = NGUITools.AddChild<UILabel>(m_goVictory);
			motivationLabel.name = m_strStateName + strName + "MotivationText";
			motivationLabel.font = m_fontContent;
			motivationLabel.text = CTextManager.fetch().getText("0092_LoseScreenMotivationText");
			motivationLabel.MakePixelPerfect();
			motivationLabel.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.y * 0.04f * motivationLabel.transform.localScale.x / motivationLabel.transform.localScale.y,
																backgroundSprite.transform.localScale.y * 0.04f);
			// Centred at 15 percent of the popup height below its middle, wrapping to two lines
			// within 80 percent of the popup width.
			motivationLabel.transform.position = new Vector3(0.0f, backgroundSprite.transform.localScale.y * -0.25f + backgroundSprite.transform.localScale.y * 0.1f, -3.0f);
			motivationLabel.maxLineCount = 2;
			motivationLabel.lineWidth = Mathf.CeilToInt(backgroundSprite.transform.localScale.x * 0.8f);
		}
		
		// The replay button takes back the last fold. It sits one fifth of the popup width left of
		// the bottom-right slot used by next, reset and return.
		UISprite replaySprite = NGUITools.AddChild<UISprite>(m_goVictory);
		replaySprite.name = m_strStateName + strName + "Replay";
		replaySprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
		replaySprite.spriteName = "button_undo_pacr_juf_00";
		replaySprite.MakePixelPerfect();
		replaySprite.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.x * 0.15f,
															backgroundSprite.transform.localScale.x * 0.15f);
		replaySprite.transform.position = new Vector3(	backgroundSprite.transform.localScale.x / 2.0f - replaySprite.transform.localScale.x / 2.0f - backgroundSprite.transform.localScale.x * 0.1f,
														backgroundSprite.transform.localScale.y / 2.0f * -1.0f + replaySprite.transform.localScale.y / 2.0f + backgroundSprite.transform.localScale.y * 0.08f,
														-3.0f)
											- new Vector3(backgroundSprite.transform.localScale.x * 0.2f, 0.0f);
		replaySprite.gameObject.AddComponent<BoxCollider>();
		
		// The home button sits in the bottom-left corner of the popup.
		UISprite menuSprite = NGUITools.AddChild<UISprite>(m_goVictory);
		menuSprite.name = m_strStateName + strName + "Menu";
		menuSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
		menuSprite.spriteName = "button_home_pacr_juf_00";
		menuSprite.MakePixelPerfect();
		menuSprite.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.x * 0.12f,
														backgroundSprite.transform.localScale.x * 0.12f);
		menuSprite.transform.position = new Vector3(backgroundSprite.transform.localScale.x / 2.0f * (-1.0f) + backgroundSprite.transform.localScale.x * 0.13f + menuSprite.transform.localScale.x / 2.0f,
													backgroundSprite.transform.localScale.y / 2.0f * (-1.0f) + backgroundSprite.transform.localScale.y * 0.095f + menuSprite.transform.localScale.y / 2.0f,
													-3.0f);
		menuSprite.gameObject.AddComponent<BoxCollider>();
		
		
		// Next is offered only when this isn't the last pack, the level is inside its pack, at
		// least one star was earned, and the pack holding the next level is unlocked. (m_iLevelId
		// + 1) / 6 is 0 for levels 0 to 4 and 1 for level 5, so finishing level 5 checks the
		// following pack.
		if (CDataManager.fetch().getPackCount()-1 > m_iPackID &&
			CDataManager.fetch().getLevelCountInPack(m_iPackID) > m_iLevelId &&
			m_paperInstance.Percent*100.0f >= CDataManager.fetch().getMinPercentage(StarRating.stars_1, m_iPackID, m_iLevelId) &&
			CUnlockManager.fetch().checkPackUnlock(m_iPackID + ((m_iLevelId+1) / 6)))
		{
			UISprite nextSprite = NGUITools.AddChild<UISprite>(m_goVictory);
			nextSprite.name = m_strStateName + strName + "Next";
			nextSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
			nextSprite.spriteName = "button_next_pacr_juf_00";
			nextSprite.MakePixelPerfect();
			nextSprite.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.x * 0.15f,
															backgroundSprite.transform.localScale.x * 0.15f);
			nextSprite.transform.position = new Vector3(	backgroundSprite.transform.localScale.x / 2.0f - nextSprite.transform.localScale.x / 2.0f - backgroundSprite.transform.localScale.x * 0.1f,
														backgroundSprite.transform.localScale.y / 2.0f * -1.0f + nextSprite.transform.localScale.y / 2.0f + backgroundSprite.transform.localScale.y * 0.08f,
														-3.0f);
			nextSprite.gameObject.AddComponent<BoxCollider>();
		}
		else if (m_paperInstance.Percent*100.0f < CDataManager.fetch().getMinPercentage(StarRating.stars_1, m_iPackID, m_iLevelId))
		{
			// A failed result offers a reset button in the same slot, which restarts the level.
			UISprite resetSprite = NGUITools.AddChild<UISprite>(m_goVictory);
			resetSprite.name = m_strStateName + strName + "Reset";
			resetSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
			resetSprite.spriteName = "button_reset_pacr_juf_00";
			resetSprite.MakePixelPerfect();
			resetSprite.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.x * 0.15f,
															backgroundSprite.transform.localScale.x * 0.15f);
			resetSprite.transform.position = new Vector3(	backgroundSprite.transform.localScale.x / 2.0f - resetSprite.transform.localScale.x / 2.0f - backgroundSprite.transform.localScale.x * 0.1f,
															backgroundSprite.transform.localScale.y / 2.0f * -1.0f + resetSprite.transform.localScale.y / 2.0f + backgroundSprite.transform.localScale.y * 0.08f,
															-3.0f);
			resetSprite.gameObject.AddComponent<BoxCollider>();
		}
		else
		{
			// A passed result with no next level available offers a return button that leads to
			// the level view of this pack.
			UISprite returnSprite = NGUITools.AddChild<UISprite>(m_goVictory);
			returnSprite.name = m_strStateName + strName + "Return";
			returnSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
			returnSprite.spriteName = "button_next_pacr_juf_00";
			returnSprite.MakePixelPerfect();
			returnSprite.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.x * 0.15f,
																backgroundSprite.transform.localScale.x * 0.15f);
			returnSprite.transform.position = new Vector3(	backgroundSprite.transform.localScale.x / 2.0f - returnSprite.transform.localScale.x / 2.0f - backgroundSprite.transform.localScale.x * 0.1f,
															backgroundSprite.transform.localScale.y / 2.0f * -1.0f + returnSprite.transform.localScale.y / 2.0f + backgroundSprite.transform.localScale.y * 0.08f,
															-3.0f);
			returnSprite.gameObject.AddComponent<BoxCollider>();
		}
		
		// The win sound needs the same one-star threshold that shows the share buttons.
		if (m_paperInstance.Percent*100.0f >= CDataManager.fetch().getMinPercentage(StarRating.stars_1, m_iPackID, m_iLevelId))
		{
			CSoundManager.fetch().playSound(CSoundManager.SFX.level_win);
		}
		else
		{
			CSoundManager.fetch().playSound(CSoundManager.SFX.level_fail);
		}
	}
	
	private void endVictory()
	{
		m_bVictory = false;
		
		// DestroyImmediate frees the popup's colliders at once, so later raycasts in the same
		// frame can't hit them.
		GameObject.DestroyImmediate(m_goVictory);
		m_goVictory = null;
	}
	
	private void startOptions()
	{
		m_bOptions = true;
		// Opening and closing the options popup are both reported to tracking.
		CTrackingManager.fetch().sendSoundMenuEnterEvent(CTrackingManager.Screen.Ingame);
		m_goOptions = new GameObject();
		m_goOptions.transform.parent = m_goInterfaceRoot.transform;
		m_goOptions.name = m_strStateName + "OptionsRoot";
		
		/////
		
		UISprite overlaySprite;
		UILabel headerLabel;
		UISprite musicSprite;
		UISprite soundSprite;
		UILabel musicLabel;
		UILabel soundLabel;
		UISprite hyphenSprite;
		UISprite homeSprite;
		UISprite confirmSprite;
		
		// The options popup gets its own panel, so its widgets are grouped apart from the level
		// interface.
		UIPanel optionsPanel = NGUITools.AddChild<UIPanel>(m_goOptions);
		optionsPanel.name = m_strStateName + "OptionsPanel";
		
		
		overlaySprite = NGUITools.AddWidget<UISprite>(optionsPanel.gameObject);
		overlaySprite.name = m_strStateName + "OptionsOverlay";
		overlaySprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.background00);
		overlaySprite.spriteName = "overlay";
		overlaySprite.MakePixelPerfect();
		overlaySprite.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.x, CStateManager.fetch().m_v2EditorResolution.y);
		// Overlay at z -5 and popup at -6 sit in front of the level interface and the victory
		// layers.
		overlaySprite.transform.position = new Vector3(0.0f, 0.0f, -5.0f);
		
		UISprite backgroundSprite = NGUITools.AddWidget<UISprite>(optionsPanel.gameObject);
		backgroundSprite.name = m_strStateName + "OptionsBackground";
		backgroundSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.background00);
		backgroundSprite.spriteName = "popup-2_pacr_juf_00";
		backgroundSprite.MakePixelPerfect();
		// The popup is 90 percent of the screen width, with its height taken from the sprite's
		// aspect.
		backgroundSprite.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.x * 0.9f,
															CStateManager.fetch().m_v2EditorResolution.x * 0.9f / (backgroundSprite.transform.localScale.x / backgroundSprite.transform.localScale.y),
															0.0f);
		
		backgroundSprite.transform.position = new Vector3(0.0f, 0.0f, -6.0f);
		
		headerLabel = NGUITools.AddWidget<UILabel>(optionsPanel.gameObject);
		headerLabel.name = m_strStateName + "OptionsHeader";
		headerLabel.font = m_fontHeader;
		headerLabel.text = CTextManager.fetch().getText("0145_OptionsHeader");
		headerLabel.MakePixelPerfect();
		headerLabel.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.y * 0.08f,
														backgroundSprite.transform.localScale.y * 0.08f);
		headerLabel.transform.position = backgroundSprite.transform.position + new Vector3(0.0f, backgroundSprite.transform.localScale.y * 0.37f, -1.0f);
		
		
		musicSprite = NGUITools.AddWidget<UISprite>(optionsPanel.gameObject);
		musicSprite.name = m_strStateName + "OptionsMusicIcon";
		musicSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
		// Icons and labels are chosen from the current mute settings; the toggle handlers in input
		// swap them by object name.
		if (CSoundManager.fetch().MuteMusic)
		{
			musicSprite.spriteName = "button_music-off_pacr_juf_00";
		}
		else
		{
			musicSprite.spriteName = "button_music-on_pacr_juf_00";
		}
		musicSprite.MakePixelPerfect();
		musicSprite.transform.localScale = new Vector3(backgroundSprite.transform.localScale.x * 0.2f, backgroundSprite.transform.localScale.x * 0.2f);
		musicSprite.transform.position = headerLabel.transform.position
										- new Vector3(backgroundSprite.transform.localScale.x * 0.3f, backgroundSprite.transform.localScale.y * 0.17f);
		// The colliders are shrunk to 0.6 of the icon so neighbouring toggles don't overlap.
		musicSprite.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.6f,0.6f,0.6f);
		
		soundSprite = NGUITools.AddWidget<UISprite>(optionsPanel.gameObject);
		soundSprite.name = m_strStateName + "OptionsSoundIcon";
		soundSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
		if (CSoundManager.fetch().MuteSFX)
		{
			soundSprite.spriteName = "button_sound-off_pacr_juf_00";
		}
		else
		{
			soundSprite.spriteName = "button_sound-on_pacr_juf_00";
		}
		soundSprite.MakePixelPerfect();
		soundSprite.transform.localScale = new Vector3(backgroundSprite.transform.localScale.x * 0.2f, backgroundSprite.transform.localScale.x * 0.2f);
		soundSprite.transform.position = musicSprite.transform.position
										- new Vector3(0.0f, backgroundSprite.transform.localScale.y * 0.14f);
		soundSprite.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.6f,0.6f,0.6f);
		
		musicLabel = NGUITools.AddWidget<UILabel>(optionsPanel.gameObject);
		musicLabel.name = m_strStateName + "OptionsMusicText";
		musicLabel.font = m_fontContent;
		if (CSoundManager.fetch().MuteMusic)
		{
			musicLabel.text = CTextManager.fetch().getText("0148_MusicOff");
		}
		else
		{
			musicLabel.text = CTextManager.fetch().getText("0149_MusicOn");
		}
		musicLabel.MakePixelPerfect();
		musicLabel.transform.localScale = new Vector3(backgroundSprite.transform.localScale.y * 0.06f, backgroundSprite.transform.localScale.y * 0.06f);
		// The label is placed so its centre sits half its drawn width right of a gap after the
		// icon. After the pivot switch to the left, the text runs rightward from that point.
		musicLabel.transform.position = musicSprite.transform.position
										+ new Vector3(backgroundSprite.transform.localScale.x * 0.1f + musicLabel.relativeSize.x * musicLabel.transform.localScale.x / 2.0f,
														0.0f, 0.0f);
		musicLabel.pivot = UIWidget.Pivot.Left;
		
		soundLabel = NGUITools.AddWidget<UILabel>(optionsPanel.gameObject);
		soundLabel.name = m_strStateName + "OptionsSoundText";
		soundLabel.font = m_fontContent;
		if (CSoundManager.fetch().MuteSFX)
		{
			soundLabel.text = CTextManager.fetch().getText("0146_SoundOff");
		}
		else
		{
			soundLabel.text = CTextManager.fetch().getText("0147_SoundOn");
		}
		soundLabel.MakePixelPerfect();
		soundLabel.transform.localScale = new Vector3(backgroundSprite.transform.localScale.y * 0.06f, backgroundSprite.transform.localScale.y * 0.06f);
		soundLabel.transform.position = soundSprite.transform.position
										+ new Vector3(backgroundSprite.transform.localScale.x * 0.1f + soundLabel.relativeSize.x * soundLabel.transform.localScale.x / 2.0f,
														0.0f, 0.0f);
		soundLabel.pivot = UIWidget.Pivot.Left;
		
		// A divider between the toggles and the home button, spanning 90 percent of the popup
		// width.
		hyphenSprite = NGUITools.AddWidget<UISprite>(optionsPanel.gameObject);
		hyphenSprite.name = m_strStateName + "OptionsHyphen";
		hyphenSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
		hyphenSprite.spriteName = "options_hyphen_pacr_juf_00";
		hyphenSprite.MakePixelPerfect();
		hyphenSprite.transform.localScale = new Vector3(backgroundSprite.transform.localScale.x * 0.9f,
														backgroundSprite.transform.localScale.x * 0.9f / (hyphenSprite.transform.localScale.x / hyphenSprite.transform.localScale.y));
		hyphenSprite.transform.position = new Vector3(0.0f, soundSprite.transform.position.y, soundSprite.transform.position.z)
											- new Vector3(0.0f, backgroundSprite.transform.localScale.y * 0.1f, 0.0f);
		
		// The home button leaves the level for the pack view.
		homeSprite = NGUITools.AddWidget<UISprite>(optionsPanel.gameObject);
		homeSprite.name = m_strStateName + "OptionsHome";
		homeSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
		homeSprite.spriteName = "button_home_pacr_juf_00";
		homeSprite.MakePixelPerfect();
		homeSprite.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.x * 0.113f,
														backgroundSprite.transform.localScale.x * 0.113f);
		homeSprite.transform.position = soundSprite.transform.position
										- new Vector3(0.0f, backgroundSprite.transform.localScale.y * 0.2f);
		homeSprite.gameObject.AddComponent<BoxCollider>();
		
		confirmSprite = NGUITools.AddWidget<UISprite>(optionsPanel.gameObject);
		confirmSprite.name = m_strStateName + "OptionsConfirm";
		confirmSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
		confirmSprite.spriteName = "button_confirm_pacr_juf_00";
		confirmSprite.MakePixelPerfect();
		confirmSprite.transform.localScale = new Vector3(backgroundSprite.transform.localScale.x * 0.145f, backgroundSprite.transform.localScale.x * 0.145f);
		// The confirm button closes the popup; it is placed from the popup's bottom-right corner,
		// then moved up and in.
		confirmSprite.transform.position = new Vector3(	backgroundSprite.transform.localScale.x / 2.0f,
														backgroundSprite.transform.localScale.y * (-0.5f),
														soundSprite.transform.position.z)
											+ new Vector3(0.0f, backgroundSprite.transform.localScale.y * 0.138f, 0.0f)
											- new Vector3(backgroundSprite.transform.localScale.x * 0.18f, 0.0f, 0.0f);
		confirmSprite.gameObject.AddComponent<BoxCollider>();
	}
	
	private void endOptions()
	{
		// Does nothing when options aren't open, so the Escape handling can call it without
		// checking.
		if (m_bOptions)
		{
			m_bOptions = false;
			CTrackingManager.fetch().sendSoundMenuCloseEvent(CTrackingManager.Screen.Ingame);
			
			GameObject.DestroyImmediate(m_goOptions);
			m_goOptions = null;
		}
	}
	
	private void startTwitterPost()
	{
		// Clears the waiting flag, so after a login succeeds update stops blocking and the popup
		// can take clicks.
		m_bWaitingForTwitter = false;
		m_bTwitterPost = true;
		m_goTwitterPost = new GameObject();
		m_goTwitterPost.transform.parent = m_goInterfaceRoot.transform;
		m_goTwitterPost.name = m_strStateName + "TwitterPost";
		
		/////
		
		UISprite overlaySprite;
		
		overlaySprite = NGUITools.AddChild<UISprite>(m_goTwitterPost);
		overlaySprite.name = m_strStateName + "TwitterPostOverlay";
		overlaySprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.background00);
		overlaySprite.spriteName = "overlay";
		overlaySprite.MakePixelPerfect();
		overlaySprite.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.x, CStateManager.fetch().m_v2EditorResolution.y);
		// Overlay at z -11 and popup at -12 sit in front of the victory popup, which this one
		// opens over.
		overlaySprite.transform.position = new Vector3(0.0f, 0.0f, -11.0f);
		
		UISprite backgroundSprite;
		
		backgroundSprite = NGUITools.AddChild<UISprite>(m_goTwitterPost);
		backgroundSprite.name = m_strStateName + "TwitterPostBackground";
		backgroundSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.background00);
		backgroundSprite.spriteName = "popup-2_pacr_juf_00";
		backgroundSprite.MakePixelPerfect();
		backgroundSprite.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.x * 0.9f,
															CStateManager.fetch().m_v2EditorResolution.x * 0.9f / (backgroundSprite.transform.localScale.x / backgroundSprite.transform.localScale.y),
															0.0f);
		backgroundSprite.transform.position = new Vector3(0.0f, 0.0f, -12.0f);
		
		
		// The text and buttons go on a panel separate from the overlay and background.
		UIPanel twitterPostPanel = NGUITools.AddChild<UIPanel>(m_goTwitterPost);
		twitterPostPanel.name = m_strStateName + "TwitterPostPanel";
		
		///
		
		UILabel headerLabel = NGUITools.AddChild<UILabel>(twitterPostPanel.gameObject);
		headerLabel.name = m_strStateName + "TwitterPostHeader";
		headerLabel.font = m_fontHeader;
		
		// The message wraps to at most five lines within 72.5 percent of the popup width.
		UILabel contentLabel = NGUITools.AddChild<UILabel>(twitterPostPanel.gameObject);
		contentLabel.name = m_strStateName + "TwitterPostContent";
		contentLabel.font = m_fontContent;
		contentLabel.multiLine = true;
		contentLabel.maxLineCount = 5;
		contentLabel.lineWidth = Mathf.FloorToInt(backgroundSprite.transform.localScale.x * 0.725f);
		
		UISprite bubbleSprite = NGUITools.AddChild<UISprite>(twitterPostPanel.gameObject);
		bubbleSprite.name = m_strStateName + "TwitterPostBubble";
		bubbleSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements03);
		bubbleSprite.spriteName = "twitter-bubble_pacr_juf_00";
		bubbleSprite.MakePixelPerfect();
		// The speech bubble is sized from the content line width, so it frames the message text.
		bubbleSprite.transform.localScale = new Vector3(	contentLabel.lineWidth * 1.075f,
															contentLabel.lineWidth * 1.100f / (bubbleSprite.transform.localScale.x / bubbleSprite.transform.localScale.y));
		bubbleSprite.transform.position = backgroundSprite.transform.position - new Vector3(0.0f, 0.0f, 1.0f);
		
		UISprite readySprite = NGUITools.AddChild<UISprite>(twitterPostPanel.gameObject);
		readySprite.name = m_strStateName + "TwitterPostConfirm";
		readySprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
		readySprite.spriteName = "button-big_twitter_pacr_juf_02";
		readySprite.MakePixelPerfect();
		readySprite.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.x * 0.2f,
														backgroundSprite.transform.localScale.x * 0.2f);
		// The post button sits in the bottom-right of the popup, 10 percent of the width in from
		// the edge.
		readySprite.transform.position = backgroundSprite.transform.position
											+ new Vector3(	backgroundSprite.transform.localScale.x / 2.0f,
															readySprite.transform.localScale.y / 2.0f + backgroundSprite.transform.localScale.y * 0.05f,
															0.0f)
											- new Vector3(readySprite.transform.localScale.x / 2.0f + backgroundSprite.transform.localScale.x * 0.1f,
															backgroundSprite.transform.localScale.y / 2.0f,
															0.0f);
		readySprite.gameObject.AddComponent<BoxCollider>();
		
		UISprite declineSprite = NGUITools.AddChild<UISprite>(twitterPostPanel.gameObject);
		declineSprite.name = m_strStateName + "TwitterPostDecline";
		declineSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
		declineSprite.spriteName = "button_cancel-small_pacr_juf_00";
		declineSprite.MakePixelPerfect();
		declineSprite.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.x * 0.1f,
															backgroundSprite.transform.localScale.x * 0.1f);
		// The decline button sits in the bottom-left, 15 percent of the width in from the edge.
		declineSprite.transform.position = backgroundSprite.transform.position
											+ new Vector3(	declineSprite.transform.localScale.x / 2.0f + backgroundSprite.transform.localScale.x * 0.15f,
															declineSprite.transform.localScale.y / 2.0f + backgroundSprite.transform.localScale.y * 0.1f,
															0.0f)
											- new Vector3(	backgroundSprite.transform.localScale.x / 2.0f,
															backgroundSprite.transform.localScale.y / 2.0f,
															0.0f);
		declineSprite.gameObject.AddComponent<BoxCollider>();
		
		// The header text is fixed and isn't fetched from the text manager.
		headerLabel.text = "Twitter";
		headerLabel.MakePixelPerfect();
		headerLabel.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.y * 0.065f,
														backgroundSprite.transform.localScale.y * 0.065f);
		headerLabel.transform.position = new Vector3(0.0f, backgroundSprite.transform.localScale.y * 0.395f, backgroundSprite.transform.position.z - 1.0f);
		
		// The message comes from one of the compose methods, which must run before this popup
		// opens.
		contentLabel.text = m_strTwitterMessage;
		contentLabel.MakePixelPerfect();
		contentLabel.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.x * 0.06f,
															backgroundSprite.transform.localScale.x * 0.06f);
		contentLabel.transform.position = backgroundSprite.transform.position
											+ new Vector3(0.0f, backgroundSprite.transform.localScale.y * 0.075f, 0.0f)
											- new Vector3(0.0f, 0.0f, 1.0f);
		contentLabel.pivot = UIWidget.Pivot.Left;
	}
	
	private void endTwitterPost()
	{
		if (m_bTwitterPost)
		{
			// The flag is cleared before destruction, so input stops routing clicks here even if
			// the object lingers.
			m_bTwitterPost = false;
			
			GameObject.DestroyImmediate(m_goTwitterPost);
			m_goTwitterPost = null;
		}
	}
	
	
	private void startReward(VictoryContinue vc)
	{
		// Texts and sprite names for the reward popup, filled from the pack rating; with no star
		// there is no rating logo.
		string strRating = null;
		string strRatingLogo = null;
		string strRatingMap = null;
		string strRatingAnimal = null;
		
		// Stored so that input, on cancel, continues to the destination chosen on the result
		// popup.
		m_victoryContinue = vc;
		
		// The unlock sound plays for both reward types.
		CSoundManager.fetch().playSound(CSoundManager.SFX.unlock_package);
		
		// Any value other than the four listed leaves all four strings null.
		switch (m_ratingStar)
		{
		case StarRating.stars_0:
			strRating = CTextManager.fetch().getText("0122_PackageNoStar");
			strRatingMap = "packageoverview_lockstate_0-white_pacr_juf_01";
			strRatingAnimal = "pack-symbol-bright-" + CDataManager.fetch().getPackageAnimal(m_iPackID) + "_pacr_00";
			break;
		case StarRating.stars_1:
			strRating = CTextManager.fetch().getText("0123_PackageOneStar");
			strRatingLogo = "reward-star_icon-1_pacr_juf_00";
			strRatingMap = "packageoverview_lockstate_1-orange_pacr_juf_01";
			strRatingAnimal = "pack-symbol-bright-" + CDataManager.fetch().getPackageAnimal(m_iPackID) + "_pacr_00";
			break;
		case StarRating.stars_2:
			strRating = CTextManager.fetch().getText("0124_PackageTwoStars");
			strRatingLogo = "reward-star_icon-2_pacr_juf_00";
			strRatingMap = "packageoverview_lockstate_2-yellow_pacr_juf_01";
			strRatingAnimal = "pack-symbol-bright-" + CDataManager.fetch().getPackageAnimal(m_iPackID) + "_pacr_00";
			break;
		case StarRating.stars_3:
			strRating = CTextManager.fetch().getText("0125_PackageThreeStars");
			strRatingLogo = "reward-star_icon-3_pacr_juf_00";
			strRatingMap = "packageoverview_lockstate_3-blue_pacr_juf_01";
			strRatingAnimal = "pack-symbol-bright-" + CDataManager.fetch().getPackageAnimal(m_iPackID) + "_pacr_00";
			break;
		}
		
		m_bReward = true;
		m_goReward = new GameObject();
		m_goReward.transform.parent = m_goInterfaceRoot.transform;
		m_goReward.name = m_strStateName + "RewardRoot";
		
		/////
		
		UIPanel rewardPanel = NGUITools.AddChild<UIPanel>(m_goReward);
		rewardPanel.name = m_strStateName + "RewardPanel";
		
		UISprite overlaySprite;
		UISprite backgroundSprite;
		UILabel headerLabel;
		UISprite godraySprite;
		UISprite ratingSprite;
		UILabel descriptionLabel;
		UILabel nameLabel;
		UISprite laySprite;
		UISprite symbolSprite;
		UISprite cancelSprite;
		UISprite recomendationSprite;
		UISprite facebookSprite;
		UISprite twitterSprite;
		UILabel packLockLabel;
		UILabel headingCongratulationLabel;
		
		overlaySprite = NGUITools.AddWidget<UISprite>(rewardPanel.gameObject);
		overlaySprite.name = m_strStateName + "RewardOverlay";
		overlaySprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.background00);
		overlaySprite.spriteName = "overlay";
		overlaySprite.MakePixelPerfect();
		overlaySprite.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.x, CStateManager.fetch().m_v2EditorResolution.y);
		overlaySprite.transform.position = new Vector3(0.0f, 0.0f, -5.0f);
		
		backgroundSprite = NGUITools.AddWidget<UISprite>(rewardPanel.gameObject);
		backgroundSprite.name = m_strStateName + "RewardBackground";
		backgroundSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.background00);
		backgroundSprite.spriteName = "popup-2_pacr_juf_00";
		backgroundSprite.MakePixelPerfect();
		// Height is the popup width times the sprite's height-to-width ratio, which is the same
		// aspect-preserving rule written differently.
		backgroundSprite.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.x * 0.9f,
															CStateManager.fetch().m_v2EditorResolution.x * 0.9f * backgroundSprite.transform.localScale.y / backgroundSprite.transform.localScale.x, 0.0f);
		backgroundSprite.transform.position = new Vector3(0.0f, 0.0f, -6.0f);
		
		// Every widget is created for both reward types; the ones a type doesn't configure stay as
		// unnamed blank widgets.
		headerLabel = NGUITools.AddWidget<UILabel>(rewardPanel.gameObject);
		godraySprite = NGUITools.AddWidget<UISprite>(rewardPanel.gameObject);
		packLockLabel = NGUITools.AddWidget<UILabel>(rewardPanel.gameObject);
		ratingSprite = NGUITools.AddWidget<UISprite>(rewardPanel.gameObject);
		headingCongratulationLabel = NGUITools.AddWidget<UILabel>(rewardPanel.gameObject);
		descriptionLabel = NGUITools.AddWidget<UILabel>(rewardPanel.gameObject);
		recomendationSprite = NGUITools.AddWidget<UISprite>(rewardPanel.gameObject);
		laySprite = NGUITools.AddWidget<UISprite>(rewardPanel.gameObject);
		symbolSprite = NGUITools.AddWidget<UISprite>(rewardPanel.gameObject);
		nameLabel = NGUITools.AddWidget<UILabel>(rewardPanel.gameObject);
		cancelSprite = NGUITools.AddWidget<UISprite>(rewardPanel.gameObject);
		facebookSprite = NGUITools.AddWidget<UISprite>(rewardPanel.gameObject);
		twitterSprite = NGUITools.AddWidget<UISprite>(rewardPanel.gameObject);
		
		// The reward type string chosen by startVictory picks which widgets are filled in.
		switch (m_strRewardType)
		{
		case "IncreaseRating":
		
			
			///
			headerLabel.name = m_strStateName + "RewardHeader";
			headerLabel.font = m_fontHeader;
			headerLabel.text = CTextManager.fetch().getText("0118_PackageStarReachedHeader");
			// The header template's rating placeholder is replaced with the rating text chosen
			// above.
			headerLabel.text = headerLabel.text.Replace("[PACKAGE STAR RATING]", strRating);
			headerLabel.MakePixelPerfect();
			headerLabel.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.y * 0.035f,
															backgroundSprite.transform.localScale.y * 0.035f);
			headerLabel.transform.position = backgroundSprite.transform.position
											+ new Vector3(0.0f, backgroundSprite.transform.localScale.y * 0.385f, -1.0f);
			
			
			godraySprite.name = m_strStateName + "RewardGodray";
			godraySprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements02);
			godraySprite.spriteName = "reward-star_godray_pacr_juf_00";
			godraySprite.MakePixelPerfect();
			godraySprite.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.x * 0.9f,
																backgroundSprite.transform.localScale.x * 0.9f / (godraySprite.transform.localScale.x / godraySprite.transform.localScale.y));
			// The god-ray sprite is the anchor the pack layer, rating logo and description are
			// placed from.
			godraySprite.transform.position = backgroundSprite.transform.position
												+ new Vector3(0.0f, backgroundSprite.transform.localScale.y * 0.025f)
												- new Vector3(0.0f, 0.0f, 1.0f);
			
			
			// The pack map layer uses the colour chosen from the rating, with the pack symbol
			// drawn over it.
			laySprite.name = m_strStateName + "RewardPackLayer";
			laySprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements01);
			laySprite.spriteName = strRatingMap;
			laySprite.MakePixelPerfect();
			laySprite.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.x * 0.27f,
															backgroundSprite.transform.localScale.x * 0.27f / (laySprite.transform.localScale.x / laySprite.transform.localScale.y));
			laySprite.transform.position = godraySprite.transform.position
											- new Vector3(0.0f, backgroundSprite.transform.localScale.y * 0.040f, 1.0f);
			
			
			symbolSprite.name = m_strStateName + "RewardPackSymbol";
			symbolSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements01);
			symbolSprite.spriteName = strRatingAnimal;
			symbolSprite.transform.localScale = new Vector3(backgroundSprite.transform.localScale.x * 0.15f,
															backgroundSprite.transform.localScale.x * 0.15f / (symbolSprite.transform.localScale.x / symbolSprite.transform.localScale.y));
			symbolSprite.transform.position = laySprite.transform.position
												- new Vector3(0.0f, 0.0f, 1.0f);
			
			
			ratingSprite.name = m_strStateName + "RewardRating";
			ratingSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
			ratingSprite.spriteName = strRatingLogo;
			ratingSprite.MakePixelPerfect();
			ratingSprite.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.x * 0.35f,
																backgroundSprite.transform.localScale.x * 0.35f / (ratingSprite.transform.localScale.x / ratingSprite.transform.localScale.y));
			// The rating logo sits 17.6 percent of the popup height below the god-ray centre.
			ratingSprite.transform.position = godraySprite.transform.position
											- new Vector3(0.0f, backgroundSprite.transform.localScale.y * 0.176f, 1.0f);
			
			
			descriptionLabel.name = m_strStateName + "RewardDescription";
			descriptionLabel.font = m_fontContent;
			// The description is formatted through a text request carrying the pack name and the
			// pack's current rating.
			CTextManager.TextRequest textRequest = new CTextManager.TextRequest("0121_PackageStarReachedCongratulationText");
			textRequest.strPackName = CTextManager.fetch().getText(CDataManager.fetch().getPackName(m_iPackID));
			textRequest.ePackRating = CUnlockManager.fetch().getPackRating(m_iPackID);
			descriptionLabel.text = CTextManager.fetch().getText(textRequest);
			descriptionLabel.multiLine = true;
			descriptionLabel.maxLineCount = 4;
			descriptionLabel.lineWidth = Mathf.FloorToInt(backgroundSprite.transform.localScale.x * 0.8f);
			descriptionLabel.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.x * 0.04f,
																	backgroundSprite.transform.localScale.x * 0.04f);
			descriptionLabel.transform.position = godraySprite.transform.position
													+ new Vector3(0.0f, backgroundSprite.transform.localScale.y * 0.2f, 0.0f)
													- new Vector3(0.0f, 0.0f, 1.0f);
			
			
			
			
			cancelSprite.name = m_strStateName + "RewardCancel";
			cancelSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
			cancelSprite.spriteName = "button_cancel_pacr_juf_00";
			cancelSprite.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.x * 0.1f,
																backgroundSprite.transform.localScale.x * 0.1f);
			// The cancel button is placed from the popup's bottom-left corner; pressing it runs
			// the continuation chosen on the result popup.
			cancelSprite.transform.position = new Vector3(	backgroundSprite.transform.localScale.x / -2.0f,
															backgroundSprite.transform.localScale.y / -2.0f,
															backgroundSprite.transform.position.z)
												- new Vector3(0.0f, 0.0f, 1.0f)
												+ new Vector3(	cancelSprite.transform.localScale.x / 2.0f + backgroundSprite.transform.localScale.x * 0.1f, cancelSprite.transform.localScale.y / 2.0f + backgroundSprite.transform.localScale.x * 0.12f, 0.0f);
			cancelSprite.gameObject.AddComponent<BoxCollider>();
			
			twitterSprite.name = m_strStateName + "RewardRatingTwitter";
			twitterSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
			twitterSprite.spriteName = "button-big_twitter_pacr_juf_02";
			twitterSprite.MakePixelPerfect();
			twitterSprite.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.x * 0.17f,
																backgroundSprite.transform.localScale.x * 0.17f);
			// The Twitter button sits in the bottom-right. The Facebook button's x offset is 1.5
			// widths instead of 0.5, which puts it exactly one button width further left, edge to
			// edge.
			twitterSprite.transform.position = new Vector3(	backgroundSprite.transform.localScale.x / 2.0f,
															backgroundSprite.transform.localScale.y / -2.0f,
															backgroundSprite.transform.position.z)
												- new Vector3(	twitterSprite.transform.localScale.x / 2.0f + backgroundSprite.transform.localScale.x * 0.05f,
																(twitterSprite.transform.localScale.y / 2.0f + backgroundSprite.transform.localScale.x * 0.08f) * (-1.0f),
																1.0f);
			twitterSprite.gameObject.AddComponent<BoxCollider>();
			
			facebookSprite.name = m_strStateName + "RewardRatingFacebook";
			facebookSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
			facebookSprite.spriteName = "button-big_fb_pacr_juf_02";
			facebookSprite.MakePixelPerfect();
			facebookSprite.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.x * 0.17f,
																backgroundSprite.transform.localScale.x * 0.17f);
			facebookSprite.transform.position = new Vector3(	backgroundSprite.transform.localScale.x / 2.0f,
																backgroundSprite.transform.localScale.y / -2.0f,
																backgroundSprite.transform.position.z)
												- new Vector3(	twitterSprite.transform.localScale.x * 1.5f + backgroundSprite.transform.localScale.x * 0.05f,
																(twitterSprite.transform.localScale.y / 2.0f + backgroundSprite.transform.localScale.x * 0.08f) * (-1.0f),
																1.0f);
			facebookSprite.gameObject.AddComponent<BoxCollider>();
			
			break;
			
		case "PackUnlocked":
			///
			strRatingAnimal = "pack-symbol-bright-" + CDataManager.fetch().getPackageAnimal(m_iUnlockedPackID) + "_pacr_00";
			
			headerLabel.name = m_strStateName + "RewardHeader";
			headerLabel.font = m_fontHeader;
			headerLabel.text = CTextManager.fetch().getText("0117_PackageUnlockedHeader");
			headerLabel.MakePixelPerfect();
			headerLabel.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.y * 0.035f,
															backgroundSprite.transform.localScale.y * 0.035f);
			headerLabel.transform.position = backgroundSprite.transform.position
											+ new Vector3(0.0f, backgroundSprite.transform.localScale.y * 0.385f, -1.0f);
			
			
			godraySprite.name = m_strStateName + "RewardGodray";
			godraySprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements02);
			godraySprite.spriteName = "reward_pack-unlock_pacr_juf_00";
			godraySprite.MakePixelPerfect();
			godraySprite.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.x * 0.9f,
																backgroundSprite.transform.localScale.x * 0.9f / (godraySprite.transform.localScale.x / godraySprite.transform.localScale.y));
			godraySprite.transform.position = backgroundSprite.transform.position
												+ new Vector3(0.0f, backgroundSprite.transform.localScale.y * 0.025f)
												- new Vector3(0.0f, 0.0f, 1.0f);
			
			
			symbolSprite.name = m_strStateName + "RewardPackSymbol";
			symbolSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements01);
			symbolSprite.spriteName = strRatingAnimal;
			// The dark variant of the pack symbol is used by swapping "bright" for "dark" in the
			// sprite name.
			symbolSprite.spriteName = symbolSprite.spriteName.Replace("bright", "dark");
			symbolSprite.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.x * 0.17f,
																backgroundSprite.transform.localScale.x * 0.17f / (laySprite.transform.localScale.x / laySprite.transform.localScale.y));
			symbolSprite.transform.position = godraySprite.transform.position
												+ new Vector3(backgroundSprite.transform.localScale.x * 0.07f, 0.0f, 0.0f)
												- new Vector3(0.0f, backgroundSprite.transform.localScale.y * 0.040f, 1.0f);
			// The symbol is tilted by 14 degrees and moved right of the god-ray centre.
			symbolSprite.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, -14.0f));
			
			
			packLockLabel.name = m_strStateName + "RewardSymbolHeader";
			packLockLabel.font = m_fontContent;
			
			// A one-line caption placed above and to the left of the symbol.
			packLockLabel.text = CTextManager.fetch().getText("0119_YouEarnedText");
			packLockLabel.multiLine = true;
			packLockLabel.maxLineCount = 1;
			packLockLabel.lineWidth = Mathf.FloorToInt(backgroundSprite.transform.localScale.x * 0.3f);
			packLockLabel.transform.localScale = new Vector3(backgroundSprite.transform.localScale.x * 0.025f,
															backgroundSprite.transform.localScale.x * 0.025f);
			packLockLabel.transform.position = godraySprite.transform.position
												+ new Vector3(0.0f, backgroundSprite.transform.localScale.y * 0.085f, 0.0f)
												- new Vector3(backgroundSprite.transform.localScale.x * 0.3f, 0.0f, 1.0f);
			
			
			descriptionLabel.name = m_strStateName + "RewardDescription";
			descriptionLabel.font = m_fontContent;
			// The description names the pack just played and its rating; the name label below
			// shows the unlocked pack.
			textRequest = new CTextManager.TextRequest("0120_PackageUnlockedCongratulationText");
			textRequest.strPackName = CTextManager.fetch().getText(CDataManager.fetch().getPackName(m_iPackID));
			textRequest.eLevelRating = CUnlockManager.fetch().getPackRating(m_iPackID);
			descriptionLabel.text = CTextManager.fetch().getText(textRequest);
			descriptionLabel.multiLine = true;
			descriptionLabel.maxLineCount = 4;
			descriptionLabel.lineWidth = Mathf.FloorToInt(backgroundSprite.transform.localScale.x * 0.8f);
			descriptionLabel.transform.localScale = new Vector3(backgroundSprite.transform.localScale.x * 0.04f,
															backgroundSprite.transform.localScale.x * 0.04f);
			descriptionLabel.transform.position = godraySprite.transform.position
													+ new Vector3(0.0f, backgroundSprite.transform.localScale.y * 0.2f, 0.0f)
													- new Vector3(0.0f, 0.0f, 1.0f);
			
			
			nameLabel.name = m_strStateName + "RewardName";
			nameLabel.font = m_fontContent;
			// The unlocked pack's name is shown.
			nameLabel.text = CTextManager.fetch().getText(CDataManager.fetch().getPackName(m_iUnlockedPackID));
			nameLabel.MakePixelPerfect();
			nameLabel.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.y * 0.05f,
															backgroundSprite.transform.localScale.y * 0.05f);
			// The name label sits 20 percent of the popup height below centre and 2 units toward
			// -z, in front of the other layers.
			nameLabel.transform.position = backgroundSprite.transform.position
											- new Vector3(0.0f, backgroundSprite.transform.localScale.y * 0.2f, 2.0f);
			
			cancelSprite.name = m_strStateName + "RewardCancel";
			cancelSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
			cancelSprite.spriteName = "button_cancel_pacr_juf_00";
			cancelSprite.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.x * 0.1f,
																backgroundSprite.transform.localScale.x * 0.1f);
			cancelSprite.transform.position = new Vector3(	backgroundSprite.transform.localScale.x / -2.0f,
															backgroundSprite.transform.localScale.y / -2.0f,
															backgroundSprite.transform.position.z)
												- new Vector3(0.0f, 0.0f, 1.0f)
												+ new Vector3(	cancelSprite.transform.localScale.x / 2.0f + backgroundSprite.transform.localScale.x * 0.1f, cancelSprite.transform.localScale.y / 2.0f + backgroundSprite.transform.localScale.x * 0.12f, 0.0f);
			// The buttons are laid out exactly as in the rating case, so the cancel and share
			// handlers in input serve both types.
			cancelSprite.gameObject.AddComponent<BoxCollider>();
			
			twitterSprite.name = m_strStateName + "RewardRatingTwitter";
			twitterSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
			twitterSprite.spriteName = "button-big_twitter_pacr_juf_02";
			twitterSprite.MakePixelPerfect();
			twitterSprite.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.x * 0.17f,
																backgroundSprite.transform.localScale.x * 0.17f);
			twitterSprite.transform.position = new Vector3(	backgroundSprite.transform.localScale.x / 2.0f,
															backgroundSprite.transform.localScale.y / -2.0f,
															backgroundSprite.transform.position.z)
												- new Vector3(	twitterSprite.transform.localScale.x / 2.0f + backgroundSprite.transform.localScale.x * 0.05f,
																(twitterSprite.transform.localScale.y / 2.0f + backgroundSprite.transform.localScale.x * 0.08f) * (-1.0f),
																1.0f);
			twitterSprite.gameObject.AddComponent<BoxCollider>();
			
			facebookSprite.name = m_strStateName + "RewardRatingFacebook";
			facebookSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
			facebookSprite.spriteName = "button-big_fb_pacr_juf_02";
			facebookSprite.MakePixelPerfect();
			facebookSprite.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.x * 0.17f,
																backgroundSprite.transform.localScale.x * 0.17f);
			facebookSprite.transform.position = new Vector3(	backgroundSprite.transform.localScale.x / 2.0f,
																backgroundSprite.transform.localScale.y / -2.0f,
																backgroundSprite.transform.position.z)
												- new Vector3(	twitterSprite.transform.localScale.x * 1.5f + backgroundSprite.transform.localScale.x * 0.05f,
																(twitterSprite.transform.localScale.y / 2.0f + backgroundSprite.transform.localScale.x * 0.08f) * (-1.0f),
																1.0f);
			facebookSprite.gameObject.AddComponent<BoxCollider>();
			
			break;
		}
		
	}
	
	
	private void endReward()
	{
		// Does nothing when the reward popup isn't open.
		if (m_bReward)
		{
			m_bReward = false;
			
			GameObject.DestroyImmediate(m_goReward);
			m_goReward = null;
		}
	}
	
	private void startBuyInvitation(bool packView)
	{
		// Offers the first of bundles 1 and 2 that isn't ordered yet; the value 3 is the result
		// when both are ordered.
		int nextBundle = 3;
		if (!CUnlockManager.fetch().checkBundleOrderStatus(1))
		{
			nextBundle = 1;
		}
		else if (!CUnlockManager.fetch().checkBundleOrderStatus(2))
		{
			nextBundle = 2;
		}
		
		
		// Opening this popup doesn't clear m_bVictory; the callers close the victory popup first.
		m_bBuyInvitation = true;
		
		string strName = "BuyInvitation";
		m_goBuyInvitation = new GameObject();
		m_goBuyInvitation.name = m_strStateName + strName;
		m_goBuyInvitation.transform.parent = m_goInterfaceRoot.transform;
		
		///
		
		UISprite overlaySprite = NGUITools.AddChild<UISprite>(m_goBuyInvitation);
		overlaySprite.name = m_strStateName + strName + "Overlay";
		overlaySprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.background00);
		overlaySprite.spriteName = "overlay";
		overlaySprite.MakePixelPerfect();
		overlaySprite.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.x, CStateManager.fetch().m_v2EditorResolution.y);
		overlaySprite.transform.position = new Vector3(0.0f, 0.0f, -1.0f);
		
		UISprite backgroundSprite = NGUITools.AddChild<UISprite>(m_goBuyInvitation);
		backgroundSprite.name = m_strStateName + strName + "Background";
		backgroundSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.background00);
		backgroundSprite.spriteName = "popup-2_pacr_juf_00";
		backgroundSprite.MakePixelPerfect();
		backgroundSprite.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.x * 0.85f,
															CStateManager.fetch().m_v2EditorResolution.x * 0.85f / (backgroundSprite.transform.localScale.x / backgroundSprite.transform.localScale.y));
		backgroundSprite.transform.position = new Vector3(0.0f, 0.0f, -2.0f);
		
		UIPanel invitationPanel = NGUITools.AddChild<UIPanel>(m_goBuyInvitation);
		invitationPanel.name = m_strStateName + strName;
		// The panel is moved one unit in front of the popup background, so its widgets sit above
		// it.
		invitationPanel.transform.position = backgroundSprite.transform.position - new Vector3(0.0f, 0.0f, 1.0f);
		
		UILabel titleLabel = NGUITools.AddChild<UILabel>(invitationPanel.gameObject);
		titleLabel.name = m_strStateName + strName + "Header";
		titleLabel.font = m_fontHeader;
		titleLabel.text = CTextManager.fetch().getText("0176_BuyInvitationHeader");
		titleLabel.MakePixelPerfect();
		titleLabel.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.y * 0.04f,
														backgroundSprite.transform.localScale.y * 0.04f);
		titleLabel.transform.position = backgroundSprite.transform.position
											+ new Vector3(0.0f, backgroundSprite.transform.localScale.y / 2.0f, 0.0f)
											- new Vector3(0.0f, backgroundSprite.transform.localScale.y * 0.11f, 1.0f);
		
		UISprite bundleSprite = NGUITools.AddWidget<UISprite>(invitationPanel.gameObject);
		bundleSprite.name = m_strStateName + strName + "Bundle";
		bundleSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements03);
		bundleSprite.spriteName = "buy-invit_popup_frame-4_pacr_reh_00";
		bundleSprite.MakePixelPerfect();
		bundleSprite.transform.localScale = new Vector3(backgroundSprite.transform.localScale.x * 0.75f,
														backgroundSprite.transform.localScale.x * 0.75f / (bundleSprite.transform.localScale.x / bundleSprite.transform.localScale.y));
		// The bundle frame sits 5 percent of the popup height below the popup centre. Its collider
		// makes the whole frame a link to the shop.
		bundleSprite.transform.position = backgroundSprite.transform.position - new Vector3(0.0f, backgroundSprite.transform.localScale.y * (0.375f-0.325f), 0.0f);
		bundleSprite.gameObject.AddComponent<BoxCollider>();
		
		UILabel bundleLabel = NGUITools.AddWidget<UILabel>(invitationPanel.gameObject);
		bundleLabel.name = m_strStateName + strName + "BundleHeader";
		bundleLabel.font = m_fontContent;
		bundleLabel.multiLine = true;
		bundleLabel.maxLineCount = 1;
		bundleLabel.lineWidth = Mathf.FloorToInt(bundleSprite.transform.localScale.x * 0.9f);
		bundleLabel.lineHeight = Mathf.FloorToInt(bundleSprite.transform.localScale.y * 0.15f);
		// The bundle name and price share one text colour.
		bundleLabel.color = new Color32(39, 176, 186, 255);
		bundleLabel.MakePixelPerfect();
		bundleLabel.transform.localScale = new Vector3(bundleSprite.transform.localScale.y * 0.12f, bundleSprite.transform.localScale.y * 0.12f, 0.0f);
		bundleLabel.transform.position = bundleSprite.transform.position
											+ new Vector3(0.0f, bundleSprite.transform.localScale.y / 2.0f - bundleLabel.transform.localScale.y * 0.85f, 0.0f)
											- new Vector3(0.0f, 0.0f, 1.0f);
		
		UILabel textLabel = NGUITools.AddWidget<UILabel>(invitationPanel.gameObject);
		textLabel.name = m_strStateName + strName + "Content";
		textLabel.font = m_fontContent;
		textLabel.text = CTextManager.fetch().getText("0177_BuyInvitationDescription");
		textLabel.multiLine = true;
		textLabel.maxLineCount = 3;
		textLabel.lineWidth = Mathf.FloorToInt(backgroundSprite.transform.localScale.x * 0.8f);
		textLabel.lineHeight = Mathf.FloorToInt(backgroundSprite.transform.localScale.y * 0.14f);
		// The description wraps to three lines within 80 percent of the popup width.
		textLabel.transform.localScale = new Vector3(backgroundSprite.transform.localScale.x * 0.05f, backgroundSprite.transform.localScale.x * 0.05f, backgroundSprite.transform.localScale.x * 0.05f);
		textLabel.transform.position = backgroundSprite.transform.position
											+ new Vector3(0.0f, backgroundSprite.transform.localScale.y * 0.21f, 0.0f)
											- new Vector3(0.0f, 0.0f, 1.0f);
		
		UISprite packageSprite = NGUITools.AddWidget<UISprite>(invitationPanel.gameObject);
		packageSprite.name = m_strStateName + strName + "Pictures";
		packageSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
		packageSprite.MakePixelPerfect();
		// Height is 60 percent of the frame height, with width following the picture's aspect.
		packageSprite.transform.localScale = new Vector3(	bundleSprite.transform.localScale.y* 0.6f * packageSprite.transform.localScale.x / packageSprite.transform.localScale.y,
															bundleSprite.transform.localScale.y* 0.6f, 0.0f);
		packageSprite.transform.position = bundleSprite.transform.position - new Vector3(0.0f, 0.0f, 0.0f);

		
		UILabel amountLabel = NGUITools.AddWidget<UILabel>(invitationPanel.gameObject);
		amountLabel.name = m_strStateName + strName + "LevelAmount";
		amountLabel.font = m_fontContent;
		// The level-count caption is a fixed text key, whichever bundle is offered.
		amountLabel.text = CTextManager.fetch().getText("0005_18Levels");
		amountLabel.MakePixelPerfect();
		amountLabel.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.x * 0.04f,
														backgroundSprite.transform.localScale.x * 0.04f);
		amountLabel.transform.position = bundleSprite.transform.position
											- new Vector3(0.0f, bundleSprite.transform.localScale.y * 0.25f, 1.0f);
		
		
		
		UISprite buySprite = NGUITools.AddWidget<UISprite>(invitationPanel.gameObject);
		buySprite.name = m_strStateName + strName + "BuySprite";
		buySprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
		buySprite.spriteName = "buttons-big-special_purchase2_pacr_juf_01";
		buySprite.MakePixelPerfect();
		buySprite.transform.localScale = new Vector3(backgroundSprite.transform.localScale.x * 0.28f,
													backgroundSprite.transform.localScale.x * 0.28f / (buySprite.transform.localScale.x / buySprite.transform.localScale.y));
		// The buy sprite sits near the bottom of the frame. It has no collider, so clicks on it
		// reach the frame's collider behind it.
		buySprite.transform.position = bundleSprite.transform.position
										- new Vector3(0.0f, bundleSprite.transform.localScale.y / 2.0f - buySprite.transform.localScale.y * 0.2f, 1.0f);
		
		
		UILabel priceLabel = NGUITools.AddWidget<UILabel>(invitationPanel.gameObject);
		priceLabel.name = m_strStateName + strName + "PriceIndicator";
		priceLabel.font = m_fontContent;
		priceLabel.color = new Color32(39, 176, 186, 255);
		priceLabel.MakePixelPerfect();
		priceLabel.transform.localScale = new Vector3(buySprite.transform.localScale.y * 0.35f, buySprite.transform.localScale.y * 0.35f);
		// The price text runs rightward from a point slightly left of the buy sprite's centre.
		priceLabel.pivot = UIWidget.Pivot.Left;
		priceLabel.transform.position = buySprite.transform.position
										+ new Vector3(buySprite.transform.localScale.x * -0.1f, buySprite.transform.localScale.y * 0.0f, 0.0f)
										- new Vector3(0.0f, 0.0f, 1.0f);
		
		// The shop button in the bottom-right has the same effect as clicking the bundle frame.
		UISprite linkSprite = NGUITools.AddChild<UISprite>(invitationPanel.gameObject);
		linkSprite.name = m_strStateName + strName + "Link";
		linkSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
		linkSprite.spriteName = "buttons-big_shop_pacr_reh_01";
		linkSprite.MakePixelPerfect();
		linkSprite.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.x * 0.17f,
														backgroundSprite.transform.localScale.x * 0.17f);
		linkSprite.transform.position = new Vector3(	backgroundSprite.transform.localScale.x / 2.0f,
														backgroundSprite.transform.localScale.y / -2.0f,
														backgroundSprite.transform.position.z)
											- new Vector3(	linkSprite.transform.localScale.x / 2.0f + backgroundSprite.transform.localScale.x * 0.08f,
															(linkSprite.transform.localScale.y / 2.0f + backgroundSprite.transform.localScale.x * 0.08f) * (-1.0f),
															1.0f);
		linkSprite.gameObject.AddComponent<BoxCollider>();
		
		
		UISprite cancelSprite = NGUITools.AddChild<UISprite>(invitationPanel.gameObject);
		// The cancel button's name decides its effect in input: "Return" opens the level view,
		// "Cancel" switches to the remembered next level.
		if (packView)
		{
			cancelSprite.name = m_strStateName + strName + "Return";
		}
		else
		{
			cancelSprite.name = m_strStateName + strName + "Cancel";
		}
		cancelSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
		cancelSprite.spriteName = "button_cancel-small_pacr_juf_00";
		cancelSprite.transform.localScale = new Vector3(	backgroundSprite.transform.localScale.x * 0.1f,
															backgroundSprite.transform.localScale.x * 0.1f);
		cancelSprite.transform.position = new Vector3(	backgroundSprite.transform.localScale.x / -2.0f,
														backgroundSprite.transform.localScale.y / -2.0f,
														backgroundSprite.transform.position.z)
											- new Vector3(0.0f, 0.0f, 1.0f)
											+ new Vector3(	cancelSprite.transform.localScale.x / 2.0f + backgroundSprite.transform.localScale.x * 0.1f, cancelSprite.transform.localScale.y / 2.0f + backgroundSprite.transform.localScale.x * 0.12f, 0.0f);
		cancelSprite.gameObject.AddComponent<BoxCollider>();
		
		// The bundle name, picture and price are filled in only after all widgets exist.
		if (nextBundle == 1)
		{
			bundleLabel.text = CTextManager.fetch().getText("0003_BuyBundleName01");
			packageSprite.spriteName = "buybundle_symbol-package1_juf_00";
			priceLabel.text = CUnlockManager.fetch().getBundlePrice(1);
		}
		else if (nextBundle == 2)
		{
			bundleLabel.text = CTextManager.fetch().getText("0004_BuyBundleName02");
			packageSprite.spriteName = "buybundle_symbol-package2_juf_00";
			priceLabel.text = CUnlockManager.fetch().getBundlePrice(2);
		}
	}
	
	private void endBuyInvitation()
	{
		if (m_bBuyInvitation)
		{
			m_bBuyInvitation = false;
			
			GameObject.DestroyImmediate(m_goBuyInvitation);
			m_goBuyInvitation = null;
		}
	}
	
	public void update (float dt)
	{
		// While a Twitter login or post is pending, all four result flags are checked each frame,
		// and the early return skips every animation, countdown and gesture below.
		if (m_bWaitingForTwitter)
		{
			if (m_cTwitterTracker.LastLoginFailed)
			{
				CTrackingManager.fetch().socialPostEvent(CTrackingManager.SocialNetwork.Twitter, CTrackingManager.SocialPostResult.cancelled);
				m_bWaitingForTwitter = false;
			}
			// A successful login composes the message for the pack or the level and opens the
			// confirm popup. startTwitterPost clears the waiting flag itself.
			if (m_cTwitterTracker.LastLoginSucceeded)
			{
				m_bWaitingForTwitter = false;
				if (m_bPackCompleted)
				{
					composeTwitterMessage_packComplete();
				}
				else
				{
					composeTwitterMessage_levelComplete();
				}
				startTwitterPost();
			}
			// The post results come after the player confirms in the post popup, which sets the
			// waiting flag again.
			if (m_cTwitterTracker.LastPostFailed)
			{
				CTrackingManager.fetch().socialPostEvent(CTrackingManager.SocialNetwork.Twitter, CTrackingManager.SocialPostResult.cancelled);
				m_bWaitingForTwitter = false;
			}
			if (m_cTwitterTracker.LastPostSucceed)
			{
				CTrackingManager.fetch().socialPostEvent(CTrackingManager.SocialNetwork.Twitter, CTrackingManager.SocialPostResult.success);
				m_bWaitingForTwitter = false;
			}
			//if waiting for twitter
			return;
		}
		
		// Facebook is polled the same way. After a successful login the share dialog for the pack
		// or the level is opened, and waiting ends when a post result or a failure arrives.
		if (m_bWaitingForFacebook)
		{
			if (m_cFacebookTracker.LastLoginFailed)
			{
				CTrackingManager.fetch().socialPostEvent(CTrackingManager.SocialNetwork.Facebook, CTrackingManager.SocialPostResult.cancelled);
				m_bWaitingForFacebook = false;
			}
			if (m_cFacebookTracker.LastPostFailed)
			{
				CTrackingManager.fetch().socialPostEvent(CTrackingManager.SocialNetwork.Facebook, CTrackingManager.SocialPostResult.cancelled);
				m_bWaitingForFacebook = false;
			}
			if (m_cFacebookTracker.LastLoginSucceeded)
			{
				if (m_bPackCompleted)
				{
					postOnFacebook_packComplete();
				}
				else
				{
					postOnFacebook_levelComplete();
				}
			}
			if (m_cFacebookTracker.LastPostSucceed)
			{
				CTrackingManager.fetch().socialPostEvent(CTrackingManager.SocialNetwork.Facebook, CTrackingManager.SocialPostResult.success);
				m_bWaitingForFacebook = false;
			}
			//if waiting for facebook
			return;
		}
		
		
		// Counts down by Time.deltaTime rather than dt; when it runs out the result popup is
		// built.
		if (m_bDelayedVictory)
		{
			m_fVictoryTimer -= Time.deltaTime;
			if (m_fVictoryTimer <= 0.0f)
			{
				m_bDelayedVictory = false;
				startVictory();
			}
		}
		
		// The paper animates every frame, whether or not a popup is open.
		m_paperInstance.animate(dt);
		
		// Ping-pong: with direction 1 the timer falls from 1.5. Once it drops below 0 it is
		// clamped to 0 and the direction flips to -1, so it rises back to 1.5. One full pulse
		// takes 3 seconds.
		if (m_fTimer < 0.0f)
		{
			m_fDirection *= (-1.0f);
			m_fTimer = 0.0f;
		}
		if (m_fTimer > 1.5f)
		{
			m_fDirection *= (-1.0f);
			m_fTimer = 1.5f;
		}
		
		m_fTimer -= m_fDirection * dt;
		
		if (m_matHighlight != null)
		{
			// The opacity is interpolated from the timer: 1.5 gives the maximum of 1.0, and 0
			// gives the minimum of 0.0.
			Color newColor = new Color(1.0f, 1.0f, 1.0f, m_fMinOpacity + (m_fMaxOpacity - m_fMinOpacity) * (m_fTimer / 1.5f));
			m_matHighlight.color = newColor;
		}
		
		// Stars are revealed one per countdown until the shown count reaches the earned count,
		// each with a sound. With zero stars earned nothing is revealed.
		if (m_bVictory && m_iDisplayedStars < m_iAchievedStars)
		{
			m_fWinAnimationTimer -= dt;
			if (m_fWinAnimationTimer <= 0.0f)
			{
				m_fWinAnimationTimer = c_fWinAnimationTime;
				m_iDisplayedStars += 1;
				
				CSoundManager.fetch().playSound(CSoundManager.SFX.unlock_star);
				
				switch (m_iDisplayedStars)
				{
				case 1:
					m_spriteStarOne.spriteName = "winlose_star_pacr_juf_00";
					break;
				case 2:
					m_spriteStarTwo.spriteName = "winlose_star_pacr_juf_00";
					break;
				case 3:
					m_spriteStarThree.spriteName = "winlose_star_pacr_juf_00";
					break;
				}
			}
		}
		
		// Drag and swipe handling is skipped while the victory, options or post popup is open.
		if (m_bVictory || m_bOptions || m_bTwitterPost)
		{
			return;
		}
		
		if (m_bMouseDown)
		{
			// Both the pointer and the press point are converted to world units, so drag lengths
			// match the box coordinates.
			Vector2 v2CurrentPos = CStateManager.fetch().m_camPrimary.ScreenToWorldPoint(Input.mousePosition);
			Vector2 v2ClickPos = CStateManager.fetch().m_camPrimary.ScreenToWorldPoint(m_v2LastClick);
			// Folding needs a drag that began in the box and a fold budget that isn't used up yet.
			if (m_bFolding && m_paperInstance.FoldCount < m_iFoldActions)
			{
				// The target runs ahead of the pointer by half the drag, capped at 15. A drag of
				// (40, 0) gives (20, 0), which is capped to (15, 0), so the target is the pointer
				// plus 15 to the right.
				Vector2 v2Extrusion = (v2CurrentPos - v2ClickPos) * m_fExtrusionScale;
				
				if (v2Extrusion.magnitude > c_fMaxExtrusion)
				{
					v2Extrusion = v2Extrusion.normalized * c_fMaxExtrusion;
				}
				
				Vector2 v2NewPos = v2CurrentPos + v2Extrusion;
				
				// A target outside the folding box is pulled back by confinePoint, which takes the
				// press point and the target, before folding.
				if (m_recFoldingBox.Contains(v2NewPos))
				{
					m_paperInstance.fold(v2ClickPos, v2NewPos);
				}
				else
				{
					Vector2 v2CorrectPos = FoldingTools.confinePoint(v2ClickPos, v2NewPos, m_recFoldingBox);
					m_paperInstance.fold(v2ClickPos, v2CorrectPos);
				}
				
				// If the fold line is missing, either because Equals(null) reports it or because
				// calling Equals throws on a null reference, no preview is drawn.
				Line2D foldLine = m_paperInstance.FoldLine;
				bool bNoFoldLine;
				try
				{
					bNoFoldLine = foldLine.Equals(null);
				}
				catch(System.NullReferenceException)
				{
					bNoFoldLine = true;
				}
				
				if(!bNoFoldLine)
				{
					// Each end of the fold line is confined to the folding box, using the other
					// end as the reference point.
					Vector2 currentFoldingPointA = FoldingTools.confinePoint(foldLine.PointB, foldLine.PointA, m_recFoldingBox);
					Vector2 currentFoldingPointB = FoldingTools.confinePoint(foldLine.PointA, foldLine.PointB, m_recFoldingBox);
					
					// The vector line is given screen coordinates.
					currentFoldingPointA = CStateManager.fetch().m_camPrimary.WorldToScreenPoint(currentFoldingPointA);
					currentFoldingPointB = CStateManager.fetch().m_camPrimary.WorldToScreenPoint(currentFoldingPointB);
					
					Vector2[] vectors = {currentFoldingPointA, currentFoldingPointB};
					
					// The line material is loaded only when no line exists yet; otherwise the
					// previous frame's line is destroyed before a new one is built.
					if (m_vlFold == null)
					{
						m_matLine = Resources.Load<Material>("materials/foldLine");
					}
					else
					{
						Vectrosity.VectorLine.Destroy(ref m_vlFold);
					}
					// A two-point discrete line, 4 pixels wide, with the texture repeated at scale
					// 4.
					m_vlFold = new Vectrosity.VectorLine("FoldLine ", vectors, m_matLine, 4.0f, Vectrosity.LineType.Discrete, Vectrosity.Joins.None);
					m_vlFold.textureScale = 4.0f;
					m_vlFold.AddNormals();
					m_vlFold.Draw();
				}
			}
			else if (m_bSteps)
			{
				Vector2 v2Diff = v2CurrentPos - v2ClickPos;
				
				// A swipe counts once the pointer moves 5 world units. Clearing m_bSteps limits
				// each press to one undo or redo.
				if (v2Diff.magnitude >= 5.0f)
				{
					m_bSteps = false;
					
					// Sign(v) * v is the absolute value, so the swipe must be mostly horizontal. A
					// difference of (-8, 3) undoes one fold; (2, 6) does nothing.
					if (v2Diff.x < 0.0f && Mathf.Sign(v2Diff.x) * v2Diff.x > Mathf.Sign(v2Diff.y) * v2Diff.y)
					{
						if (m_paperInstance.undo())
						{
							CTrackingManager.fetch().sendActionUndoEvent(m_iPackID, m_iLevelId);
							
							// The band follows the fold count: after undoing to 3 folds the offset
							// becomes 0.7.
							float newOffset = 1.0f - 0.1f * m_paperInstance.FoldCount;
							m_matBand.mainTextureOffset = new Vector2(0.0f, newOffset);
							if (m_matHighlight != null)
							{
								m_matHighlight.mainTextureOffset = new Vector2(0.0f, newOffset);
							}
							
							CSoundManager.fetch().playSound(CSoundManager.SFX.undo);
							
							// An undo during the victory delay cancels the pending result popup.
							if (m_bDelayedVictory)
							{
								undoVictory();
							}
						}
					}
					else if (v2Diff.x > 0.0f && Mathf.Sign(v2Diff.x) * v2Diff.x > Mathf.Sign(v2Diff.y) * v2Diff.y && m_paperInstance.redo())
					{
						CTrackingManager.fetch().sendActionRedoEvent(m_iPackID, m_iLevelId);
						
						float newOffset = 1.0f - 0.1f * m_paperInstance.FoldCount;
						m_matBand.mainTextureOffset = new Vector2(0.0f, newOffset);
						m_matHighlight.mainTextureOffset = new Vector2(0.0f, newOffset);
						CSoundManager.fetch().playSound(CSoundManager.SFX.redo);
						
						// A redo that reaches the budget ends the level, just as a new fold does.
						if (m_paperInstance.FoldCount >= m_iFoldActions)
						{
							completeLevel();
						}
					}
				}
			}
		}
		
		// Stored as screen pixels after any gesture handling in this frame.
		m_v2Mouse = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
	}
	
	
	public void input()
	{
		// Clicks are ignored while a social request is pending; updateGUI dims the screen
		// meanwhile.
		if (m_bWaitingForFacebook || m_bWaitingForTwitter)
		{
			return;
		}
			
		// A new press is taken only after the previous press has been released.
		if (Input.GetMouseButtonDown(0) && !m_bMouseDown)
		{
			m_bMouseDown = true;
            m_v2LastClick = Input.mousePosition;
			
            // A press starts a fold only with no popup open and with the press point inside the
            // folding box; any other press is treated as a button press.
            if (!m_bReward && !m_bTwitterPost && !m_bVictory && !m_bOptions && !m_bBuyInvitation &&
				m_recFoldingBox.Contains(CStateManager.fetch().m_camPrimary.ScreenToWorldPoint(Input.mousePosition)))
			{
				m_bFolding = true;
			}
			else
			{
				// The ray starts at the pointer's world point and points toward +z, so it hits the
				// nearest widget collider in front.
				Ray ray = new Ray(CStateManager.fetch().m_camPrimary.ScreenToWorldPoint(Input.mousePosition), new Vector3(0.0f, 0.0f, 10.0f));
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit, Mathf.Infinity))
				{
					// The collider is remembered so the release can confirm the same button. A
					// press on the fold bar arms swipe detection instead.
					m_colLastClick = hit.collider;
					if (hit.collider.name == m_strStateName + "Turnbar")
					{
						m_bSteps = true;
					}
				}
			}
		}
		else if (Input.GetMouseButtonUp(0) && m_bMouseDown)
		{
			// Release ends any swipe and clears the press point before the release is routed.
			m_bMouseDown = false;
			m_bSteps = false;
			m_v2LastClick = Vector2.zero;
			
			
            if (m_bFolding)
            {
				m_bFolding = false;

				// The fold is committed only when the paper's FoldError flag is true and the
				// budget isn't used up; otherwise reset discards the preview.
				if (m_paperInstance.FoldError && m_paperInstance.FoldCount < m_iFoldActions)
				{
					CTrackingManager.fetch().sendActionFoldEvent(m_iPackID, m_iLevelId);
					
	                m_paperInstance.finalizeFold();
					CSoundManager.fetch().playSound(CSoundManager.SFX.foldPaper);
					
					Vectrosity.VectorLine.Destroy(ref m_vlFold);
					
					// With 4 folds the offset becomes 0.6. The clamp keeps the offset at or below
					// 1.0.
					float newOffset = 1.0f - 0.1f * m_paperInstance.FoldCount;
					if (newOffset > 1.0f) { newOffset = 1.0f; }
	                m_matBand.mainTextureOffset = new Vector2(0.0f, newOffset);
					
					if (m_matHighlight != null)
					{
						m_matHighlight.mainTextureOffset = new Vector2(0.0f, newOffset);
					}
					
					// The fold that uses up the budget starts the delayed victory.
					if (m_paperInstance.FoldCount >= m_iFoldActions)
					{
						completeLevel();
					}
				}
				else
				{
					m_paperInstance.reset();
					Vectrosity.VectorLine.Destroy(ref m_vlFold);
				}
            }
			else if (!m_bTwitterPost && m_bVictory)
			{
				// Result-popup buttons are matched by name with the state prefix removed, and only
				// when the press and the release hit the same collider.
				Ray ray = new Ray(CStateManager.fetch().m_camPrimary.ScreenToWorldPoint(Input.mousePosition), new Vector3(0.0f, 0.0f, 10.0f));
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit, Mathf.Infinity))
				{
					if (hit.collider == m_colLastClick && hit.collider.name.Replace(m_strStateName, string.Empty) == "VictoryMenu")
					{
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						
						// The menu, next and return buttons advance the counter that decides when
						// the buy invitation is shown.
						CUnlockManager.fetch().increaseBuyBundleCounter();
						
						m_iNextPackID = m_iPackID;
						m_iNextLevelId = m_iLevelId;
						
						// A pending reward is shown first; closing it continues to the home
						// destination.
						if (m_strRewardType != null)
						{
							endVictory();
							startReward(VictoryContinue.home);
						}
						else
						{
							// The buy invitation appears when the counter is at its limit, bundle
							// 1 or 2 isn't ordered yet, and bundle 3 isn't ordered.
							if (CUnlockManager.fetch().isCounterAtLimit() && (!CUnlockManager.fetch().checkBundleOrderStatus(1) || !CUnlockManager.fetch().checkBundleOrderStatus(2)) && !CUnlockManager.fetch().checkBundleOrderStatus(3))
							{
								endVictory();
								startBuyInvitation(false);
							}
							else
							{
								// Returns to the state and pack recorded by the state manager as
								// the previous ones, at level 0.
								CStateManager.fetch().switchState(CStateManager.fetch().m_strLastState, CStateManager.fetch().m_iLastPack, 0);
							}
						}
					}
					else if (hit.collider == m_colLastClick && hit.collider.name.Replace(m_strStateName, string.Empty) == "VictoryReplay")
					{
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						
						// Replay is reported as an undo. The band is first set from the current
						// count, before the fold is taken back.
						CTrackingManager.fetch().sendActionUndoEvent(m_iPackID, m_iLevelId);
						
						float newOffset = 1.0f - 0.1f * m_paperInstance.FoldCount;
						m_matBand.mainTextureOffset = new Vector2(0.0f, newOffset);
						if (m_matHighlight != null)
						{
							m_matHighlight.mainTextureOffset = new Vector2(0.0f, newOffset);
						}
						
						// The band highlight is given m_matHighlight again.
						m_rendPaperHighlight.material = m_matHighlight;					
						
						CSoundManager.fetch().playSound(CSoundManager.SFX.undo);
						
						// Both branches close the popup, undo one fold, move the band to the new
						// count and cancel the pending victory, so play resumes one fold before
						// the end.
						if (CUnlockManager.fetch().isCounterAtLimit() && m_strRewardType == null)
						{
							m_iNextPackID = m_iPackID;
							m_iNextLevelId = m_iLevelId;
							endVictory();
							
							m_paperInstance.undo();
							
							newOffset = 1.0f - 0.1f * m_paperInstance.FoldCount;
							m_matBand.mainTextureOffset = new Vector2(0.0f, newOffset);
							if (m_matHighlight != null)
							{
								m_matHighlight.mainTextureOffset = new Vector2(0.0f, newOffset);
							}
							
							undoVictory();
						}
						else
						{
							endVictory();
							m_paperInstance.undo();
							
							
							newOffset = 1.0f - 0.1f * m_paperInstance.FoldCount;
							m_matBand.mainTextureOffset = new Vector2(0.0f, newOffset);
							if (m_matHighlight != null)
							{
								m_matHighlight.mainTextureOffset = new Vector2(0.0f, newOffset);
							}
							
							CSoundManager.fetch().playSound(CSoundManager.SFX.undo);
							undoVictory();
						}
					}
					else if (hit.collider == m_colLastClick && hit.collider.name.Replace(m_strStateName, string.Empty) == "VictoryFacebook")
					{
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						
						// The Facebook tracker is created once and reused for later shares.
						if (m_cFacebookTracker == null)
						{
							GameObject goFacebookTracker = new GameObject();
							m_cFacebookTracker = goFacebookTracker.AddComponent<CFacebookTracker>();
						}
						m_bPackCompleted = false;

						// With a valid session the share dialog opens at once; otherwise a login
						// with the public_profile permission starts, and update posts after it
						// succeeds.
						if (FacebookCombo.isSessionValid())
						{
							postOnFacebook_levelComplete();
						}
						else
						{
							string[] permissions = { "public_profile" };
							FacebookCombo.loginWithReadPermissions(permissions);
						}
						m_bWaitingForFacebook = true;
					}
					else if (hit.collider == m_colLastClick && hit.collider.name.Replace(m_strStateName, string.Empty) == "VictoryTwitter")
					{
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						
						// Any previous Twitter tracker is destroyed and replaced by a new one for
						// each share attempt.
						if (m_cTwitterTracker != null)
						{
							GameObject.Destroy(m_cTwitterTracker.gameObject);
						}
						GameObject goTwitterTracker = new GameObject();
						m_cTwitterTracker = goTwitterTracker.AddComponent<CTwitterTracker>();
						m_bPackCompleted = false;
						
						// When already logged in, the post popup opens at once; otherwise the
						// login dialog is shown and update waits for its result.
						if (TwitterCombo.isLoggedIn())
						{
							composeTwitterMessage_levelComplete();
							startTwitterPost();
						}
						else
						{
							TwitterCombo.showLoginDialog();
							m_bWaitingForTwitter = true;
						}
					}
					else if (hit.collider == m_colLastClick && hit.collider.name.Replace(m_strStateName, string.Empty) == "VictoryNext")
					{
						CSoundManager.fetch().playSound(CSoundManager.SFX.level_select);
						
						CUnlockManager.fetch().increaseBuyBundleCounter();
						
						// The next level is the following index in this pack, but level 5 moves on
						// to level 0 of the next pack.
						m_iNextPackID = m_iPackID;
						m_iNextLevelId = m_iLevelId +1;
						if (m_iLevelId == 5)
						{
							m_iNextLevelId = 0;
							m_iNextPackID = m_iPackID +1;
						}
						
						if (m_strRewardType != null)
						{
							endVictory();
							startReward(VictoryContinue.next);
						}
						else
						{
							if (CUnlockManager.fetch().isCounterAtLimit() && (!CUnlockManager.fetch().checkBundleOrderStatus(1) || !CUnlockManager.fetch().checkBundleOrderStatus(2)) && !CUnlockManager.fetch().checkBundleOrderStatus(3))
							{
								endVictory();
								startBuyInvitation(false);
							}
							else
							{
								CStateManager.fetch().switchState(m_strStateName, m_iNextPackID, m_iNextLevelId);
							}
						}
					}
					else if (hit.collider == m_colLastClick && hit.collider.name.Replace(m_strStateName, string.Empty) == "VictoryReset")
					{
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						
						// With a reward pending, the restart continuation is stored; closing the
						// reward popup then reloads this level through the default case.
						if (m_strRewardType != null)
						{
							endVictory();
							startReward(VictoryContinue.restart);
						}
						else
						{
							m_iNextPackID = m_iPackID;
							m_iNextLevelId = m_iLevelId;
							CStateManager.fetch().switchState(m_strStateName, m_iNextPackID, m_iNextLevelId);
						}
					}
					else if (hit.collider == m_colLastClick && hit.collider.name.Replace(m_strStateName, string.Empty) == "VictoryReturn")
					{
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						
						// The return button also counts towards the buy invitation, and leads to
						// the level view of this pack.
						CUnlockManager.fetch().increaseBuyBundleCounter();
						
						m_iNextPackID = m_iPackID;
						m_iNextLevelId = m_iLevelId;
						
						if (m_strRewardType != null)
						{
							endVictory();
							startReward(VictoryContinue.packview);
						}
						else
						{
							if (CUnlockManager.fetch().isCounterAtLimit() && (!CUnlockManager.fetch().checkBundleOrderStatus(1) || !CUnlockManager.fetch().checkBundleOrderStatus(2)) && !CUnlockManager.fetch().checkBundleOrderStatus(3))
							{
								endVictory();
								startBuyInvitation(true);
							}
							else
							{
								CStateManager.fetch().switchState("LevelView", m_iNextPackID, 0);
							}
						}
					}
				}
			}
			else if (m_bOptions)
			{
				Ray ray = new Ray(CStateManager.fetch().m_camPrimary.ScreenToWorldPoint(Input.mousePosition), new Vector3(0.0f, 0.0f, 10.0f));
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit, Mathf.Infinity))
				{
					// Options buttons check the pressed collider's name and require the release to
					// hit that same collider.
					if (m_colLastClick.name == m_strStateName + "OptionsMusicIcon" && hit.collider == m_colLastClick)
					{
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						
						// Toggles the music mute, then updates the icon and finds the label by its
						// object name to match.
						CSoundManager.fetch().MuteMusic = !CSoundManager.fetch().MuteMusic;
						if (CSoundManager.fetch().MuteMusic)
						{
							hit.collider.gameObject.GetComponent<UISprite>().spriteName = "button_music-off_pacr_juf_00";
							GameObject.Find(m_strStateName + "OptionsMusicText").GetComponent<UILabel>().text = CTextManager.fetch().getText("0148_MusicOff");
						}
						else
						{
							hit.collider.gameObject.GetComponent<UISprite>().spriteName = "button_music-on_pacr_juf_00";
							GameObject.Find(m_strStateName + "OptionsMusicText").GetComponent<UILabel>().text = CTextManager.fetch().getText("0149_MusicOn");
						}
						
					}
					else if (m_colLastClick.name == m_strStateName + "OptionsSoundIcon" && hit.collider == m_colLastClick)
					{
						// The sound effects setting is toggled before the click sound is played,
						// unlike the music button.
						CSoundManager.fetch().MuteSFX = !CSoundManager.fetch().MuteSFX;
						if (CSoundManager.fetch().MuteSFX)
						{
							hit.collider.gameObject.GetComponent<UISprite>().spriteName = "button_sound-off_pacr_juf_00";
							GameObject.Find(m_strStateName + "OptionsSoundText").GetComponent<UILabel>().text = CTextManager.fetch().getText("0146_SoundOff");
						}
						else
						{
							hit.collider.gameObject.GetComponent<UISprite>().spriteName = "button_sound-on_pacr_juf_00";
							GameObject.Find(m_strStateName + "OptionsSoundText").GetComponent<UILabel>().text = CTextManager.fetch().getText("0147_SoundOn");
						}
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
					}
					else if (m_colLastClick.name == m_strStateName + "OptionsHome" && hit.collider == m_colLastClick)
					{
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						
						// Leaves the level for the pack view, without sending the abort event that
						// Escape sends.
						CStateManager.fetch().switchState("PackView", 0, 0);
					}
					else if (m_colLastClick.name == m_strStateName + "OptionsConfirm" && hit.collider == m_colLastClick)
					{
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						
						endOptions();
					}
				}
			}
			else if (m_bTwitterPost)
			{
				Ray ray = new Ray(CStateManager.fetch().m_camPrimary.ScreenToWorldPoint(Input.mousePosition), new Vector3(0.0f, 0.0f, 10.0f));
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit, Mathf.Infinity))
				{
					// Confirming closes the popup, sends the post and waits for the result in
					// update.
					if (m_colLastClick.name == m_strStateName + "TwitterPostConfirm" && hit.collider == m_colLastClick)
					{
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						
						endTwitterPost();
						
						postOnTwitter();
						m_bWaitingForTwitter = true;
					}
					else if (m_colLastClick.name == m_strStateName + "TwitterPostDecline" && hit.collider == m_colLastClick)
					{
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						
						endTwitterPost();
					}
				}
			}
			else if (m_bReward)
			{
				Ray ray = new Ray(CStateManager.fetch().m_camPrimary.ScreenToWorldPoint(Input.mousePosition), new Vector3(0.0f, 0.0f, 10.0f));
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit, Mathf.Infinity))
				{
					// Cancel closes the reward popup, then continues as chosen on the result
					// popup.
					if (m_colLastClick.name == m_strStateName + "RewardCancel" && hit.collider == m_colLastClick)
					{
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						
						endReward();
						switch (m_victoryContinue)
						{
						// The default case, which covers restart, reloads the same level.
						default:
							CStateManager.fetch().switchState(m_strStateName, m_iPackID, m_iLevelId);
							break;
						// Goes to the remembered next level, which may be in the next pack.
						case VictoryContinue.next:
							CStateManager.fetch().switchState(m_strStateName, m_iNextPackID, m_iNextLevelId);
							break;
						// Takes one fold back and resumes play, as the replay button does.
						case VictoryContinue.undo:
							m_paperInstance.undo();
							float newOffset = 1.0f - 0.1f * m_paperInstance.FoldCount;
							m_matBand.mainTextureOffset = new Vector2(0.0f, newOffset);
							if (m_matHighlight != null)
							{
								m_matHighlight.mainTextureOffset = new Vector2(0.0f, newOffset);
							}
							
							CSoundManager.fetch().playSound(CSoundManager.SFX.undo);
							undoVictory();
							break;
						case VictoryContinue.home:
							CStateManager.fetch().switchState(CStateManager.fetch().m_strLastState, CStateManager.fetch().m_iLastPack, 0);
							break;
						case VictoryContinue.packview:
							CStateManager.fetch().switchState("LevelView", m_iNextPackID, 0);
							break;
						}
					}
					else if (m_colLastClick.name == m_strStateName + "RewardRatingFacebook" && hit.collider == m_colLastClick)
					{
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						
						if (m_cFacebookTracker == null)
						{
							GameObject goFacebookTracker = new GameObject();
							m_cFacebookTracker = goFacebookTracker.AddComponent<CFacebookTracker>();
						}
						m_bPackCompleted = true;

						if (FacebookCombo.isSessionValid())
						{
							postOnFacebook_packComplete();
						}
						else
						{
							string[] permissions = { "public_profile"};
							FacebookCombo.loginWithReadPermissions(permissions);
						}
						m_bWaitingForFacebook = true;
					}
					else if (m_colLastClick.name == m_strStateName + "RewardRatingTwitter" && hit.collider == m_colLastClick)
					{
						if (m_cTwitterTracker != null)
						{
							GameObject.Destroy(m_cTwitterTracker.gameObject);
						}
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
					
						GameObject goTwitterTracker = new GameObject();
						m_cTwitterTracker = goTwitterTracker.AddComponent<CTwitterTracker>();
						m_bPackCompleted = true;
						
						if (TwitterCombo.isLoggedIn())
						{
							composeTwitterMessage_packComplete();
							startTwitterPost();
						}
						else
						{
							TwitterCombo.showLoginDialog();
							m_bWaitingForTwitter = true;
						}
					}
					else if (m_colLastClick.name == m_strStateName + "RewardUnlockFacebook" && hit.collider == m_colLastClick)
					{
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						
						if (m_cFacebookTracker == null)
						{
							GameObject goFacebookTracker = new GameObject();
							m_cFacebookTracker = goFacebookTracker.AddComponent<CFacebookTracker>();
						}
						m_bPackCompleted = true;

						if (FacebookCombo.isSessionValid())
						{
							postOnFacebook_packComplete();
						}
						else
						{
							string[] permissions = { "public_profile"};
							FacebookCombo.loginWithReadPermissions(permissions);
						}
						m_bWaitingForFacebook = true;
					}
					else if (m_colLastClick.name == m_strStateName + "RewardUnlockTwitter" && hit.collider == m_colLastClick)
					{
						if (m_cTwitterTracker != null)
						{
							GameObject.Destroy(m_cTwitterTracker.gameObject);
						}
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						
						GameObject goTwitterTracker = new GameObject();
						m_cTwitterTracker = goTwitterTracker.AddComponent<CTwitterTracker>();
						m_bPackCompleted = false;

						composeTwitterMessage_packComplete();
						startTwitterPost();		
					}
				}
			}
			else if (m_bBuyInvitation)
			{
				Ray ray = new Ray(CStateManager.fetch().m_camPrimary.ScreenToWorldPoint(Input.mousePosition), new Vector3(0.0f, 0.0f, 10.0f));
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit, Mathf.Infinity))
				{
					// The shop link and the bundle frame both open the shop.
					if ((hit.collider.name == m_strStateName + "BuyInvitationLink" || hit.collider.name == m_strStateName + "BuyInvitationBundle") && m_colLastClick == hit.collider)
					{
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						
						CStateManager.fetch().switchState("Shop", 0, 0);
					}
					else if (hit.collider.name == m_strStateName + "BuyInvitationCancel" && m_colLastClick == hit.collider)
					{
						// Cancel goes to the level remembered when the invitation opened.
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						
						CStateManager.fetch().switchState(m_strStateName, m_iNextPackID, m_iNextLevelId);
					}
					else if (hit.collider.name == m_strStateName + "BuyInvitationReturn" && m_colLastClick == hit.collider)
					{
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						
						// Return opens the level view of the remembered pack.
						CStateManager.fetch().switchState("LevelView", m_iNextPackID, 0);
					}
				}
			}
			else
			{
				Ray ray = new Ray(CStateManager.fetch().m_camPrimary.ScreenToWorldPoint(Input.mousePosition), new Vector3(0.0f, 0.0f, 10.0f));
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit, Mathf.Infinity))
				{
					//Touchscreenbutton
					if (hit.collider.name == m_strStateName + "Options" && m_colLastClick == hit.collider)
					{
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						
						// Options can't open while the result popup is pending.
						if (!m_bDelayedVictory)
						{
							startOptions();
						}
					}
	                else if (hit.collider.name == m_strStateName + "Finish" && m_colLastClick == hit.collider)
	                {
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						
						// Reported as a finish, then the level ends with the folds made so far.
						CTrackingManager.fetch().sendActionFinishEvent(m_iPackID, m_iLevelId);
						
	                    completeLevel();
	                }
		            else if (hit.collider.name == m_strStateName + "ResetFolds" && m_colLastClick == hit.collider)
		            {
		                CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						
						CTrackingManager.fetch().sendActionFinishEvent(m_iPackID, m_iLevelId);
						
						// Restarts by switching to this same state for the same level, which runs
						// endState and builds everything again.
						CStateManager.fetch().switchState(m_strStateName, m_iPackID, m_iLevelId);
		            }
				}
			}
		}
	}
	
	
	public void updateGUI ()
	{
		if (m_bWaitingForFacebook || m_bWaitingForTwitter)
		{
			// A 1x1 texture stretched across the screen dims everything at 80% black while a
			// social request runs. It is made once, on the first such call.
			if (m_texDimmer == null)
			{
				m_texDimmer = new Texture2D(1, 1);
				m_texDimmer.SetPixel(0, 0, new Color(0.0f,0.0f,0.0f,0.8f));
				m_texDimmer.Apply();
			}
			Rect screenRect = new Rect(0.0f, 0.0f, Screen.width, Screen.height);
			GUI.DrawTexture(screenRect, m_texDimmer);
			
			// The spinner is a square 20 percent of the screen width, centred and rotated by 100
			// degrees per second of real time, which ignores the time scale.
			if (m_texLoadingIcon != null)
			{
				Vector2 v2Middle = new Vector2(Screen.width / 2, Screen.height / 2);
				float sideLength = Screen.width * 0.20f;
				
				Rect r = new Rect(v2Middle.x - sideLength / 2.0f, v2Middle.y - sideLength / 2.0f, sideLength, sideLength);
				
				// The rotation applies inside this group, which EndGroup closes.
				GUI.BeginGroup(new Rect(0, 0, Screen.width, Screen.height));
				GUIUtility.RotateAroundPivot(Time.realtimeSinceStartup * 100.0f, v2Middle);
				GUI.DrawTexture(r, m_texLoadingIcon, ScaleMode.ScaleToFit, true, 0.0f);
				GUI.EndGroup();
			}
		}
		
		// The paper draws its own GUI after the dimmer and spinner.
		if (m_paperInstance != null)
		{
			m_paperInstance.updateGUI();
		}
		
		// One press of Escape closes the options popup if it is open; otherwise it reports an
		// abort and leaves for the previous state.
		if (Input.GetKeyDown(KeyCode.Escape) && !m_bReturnButton)
		{
			m_bReturnButton = true;
			
			if (m_bOptions)
			{
				endOptions();
			}
			else
			{
				CTrackingManager.fetch().sendLevelAbortedEvent(m_iPackID, m_iLevelId);
				CStateManager.fetch().switchState(CStateManager.fetch().m_strLastState, CStateManager.fetch().m_iLastPack, 0);
			}
		}
		// Releasing Escape re-arms the latch for the next press.
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			m_bReturnButton = false;
		}
		
		// On Windows builds and in the Windows editor, keypad plus adds ten to the fold budget.
		if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
		{
	        if (Input.GetKeyDown(KeyCode.KeypadPlus))
	        {
				m_iFoldActions +=10;
			}
		}
	}
	
	
	/// <summary>
	/// Only the first pack (m_iPackID &lt; 1) gets tutorial overlays, and only for levels 0, 1 and
	/// 2.
	/// </summary>
	public void createDummyTutorial(int iLevel)
	{
		UISprite tutorialSprite;
		
		if (m_iPackID < 1)
		{
			if (iLevel <= 2)
			{
				// The panel gets its own new parent object, which deleteDummyTutorial destroys to
				// remove the whole tutorial.
				m_tutorialPanel = NGUITools.AddChild<UIPanel>(new GameObject());
				m_tutorialPanel.name = "TutorialPanel";
					
				/////
				
				tutorialSprite = NGUITools.AddChild<UISprite>(m_tutorialPanel.gameObject);
				tutorialSprite.name = "Tutorial_overlay";
				tutorialSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
				
				// Level 0 shows a drag hint tilted by -45 degrees, with its caption tilted by +45
				// degrees next to it.
				if (iLevel == 0)
				{
					tutorialSprite.spriteName = "tutorial_drag-to-fold_pacr_juf_00";
					tutorialSprite.MakePixelPerfect();
					
					tutorialSprite.transform.localScale = new Vector3(	CStateManager.fetch().m_v2EditorResolution.x * 0.13f,
																		CStateManager.fetch().m_v2EditorResolution.x * 0.13f / (tutorialSprite.transform.localScale.x / tutorialSprite.transform.localScale.y));
					tutorialSprite.transform.position = new Vector3(	CStateManager.fetch().m_v2EditorResolution.x * -0.02f,
																		CStateManager.fetch().m_v2EditorResolution.y * 0.04f, 0.0f);
					tutorialSprite.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, -45.0f));
					 
					UILabel messageLabel = NGUITools.AddChild<UILabel>(m_tutorialPanel.gameObject);
					messageLabel.name = m_strStateName + "TutorialMessage";
					messageLabel.font = m_fontContent;
					messageLabel.text = CTextManager.fetch().getText("0008_TutorialWindow_Level001");
					messageLabel.multiLine = true;
					messageLabel.maxLineCount = 1;
					messageLabel.lineWidth = Mathf.FloorToInt(CStateManager.fetch().m_v2EditorResolution.y * 0.4f);
					messageLabel.lineHeight = Mathf.FloorToInt(CStateManager.fetch().m_v2EditorResolution.y * 0.05f);
					messageLabel.MakePixelPerfect();
					messageLabel.transform.localScale = new Vector3(3.5f, 3.5f, 3.5f);
					messageLabel.transform.position = new Vector3(	CStateManager.fetch().m_v2EditorResolution.x * -0.08f,
																	CStateManager.fetch().m_v2EditorResolution.y * 0.08f, 0.0f);
					messageLabel.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 45.0f));
				}
				
				// Levels 1 and 2 show a speech bubble in the lower screen area with three lines of
				// text; only the text key and a small vertical offset differ.
				if (iLevel == 1)
				{
					tutorialSprite.spriteName = "tutorial_speechbubble_two-lines_pacr_juf_00";
					tutorialSprite.MakePixelPerfect();
					
					tutorialSprite.transform.localScale = new Vector3(	CStateManager.fetch().m_v2EditorResolution.x * 0.9f,
																		CStateManager.fetch().m_v2EditorResolution.y * 0.2f);
					tutorialSprite.transform.position = new Vector3(0.0f, CStateManager.fetch().m_v2EditorResolution.y * -0.3f, 0.0f);
					
					UILabel messageLabel = NGUITools.AddChild<UILabel>(m_tutorialPanel.gameObject);
					messageLabel.name = m_strStateName + "TutorialMessage";
					messageLabel.font = m_fontContent;
					messageLabel.text = CTextManager.fetch().getText("0009_TutorialWindow_Level002");
					messageLabel.multiLine = true;
					messageLabel.maxLineCount = 3;
					messageLabel.lineWidth = Mathf.FloorToInt(CStateManager.fetch().m_v2EditorResolution.x * 0.85f);
					messageLabel.lineHeight = Mathf.FloorToInt(CStateManager.fetch().m_v2EditorResolution.y * 0.095f);
					messageLabel.MakePixelPerfect();
					messageLabel.transform.localScale = new Vector3(2.8f, 2.8f, 2.8f);
					messageLabel.transform.position = tutorialSprite.transform.position
													+ new Vector3(0.0f, CStateManager.fetch().m_v2EditorResolution.x * 0.03f, -1.0f);
				}
				
				if (iLevel == 2)
				{
					tutorialSprite.spriteName = "tutorial_speechbubble_two-lines_pacr_juf_00";
					tutorialSprite.MakePixelPerfect();
					
					tutorialSprite.transform.localScale = new Vector3(	CStateManager.fetch().m_v2EditorResolution.x * 0.9f,
																		CStateManager.fetch().m_v2EditorResolution.y * 0.2f);
					tutorialSprite.transform.position = new Vector3(0.0f, CStateManager.fetch().m_v2EditorResolution.y * -0.3f, 0.0f);
					
					UILabel messageLabel = NGUITools.AddChild<UILabel>(m_tutorialPanel.gameObject);
					messageLabel.name = m_strStateName + "TutorialMessage";
					messageLabel.font = m_fontContent;
					messageLabel.text = CTextManager.fetch().getText("0010_TutorialWindow_Level003");
					messageLabel.multiLine = true;
					messageLabel.maxLineCount = 3;
					messageLabel.lineWidth = Mathf.FloorToInt(CStateManager.fetch().m_v2EditorResolution.x * 0.85f);
					messageLabel.lineHeight = Mathf.FloorToInt(CStateManager.fetch().m_v2EditorResolution.y * 0.095f);
					messageLabel.MakePixelPerfect();
					messageLabel.transform.localScale = new Vector3(2.8f, 2.8f, 2.8f);
					messageLabel.transform.position = tutorialSprite.transform.position
													+ new Vector3(0.0f, CStateManager.fetch().m_v2EditorResolution.y * 0.031f, -1.0f);
				}
			}
		}
	}
	
	public void deleteDummyTutorial()
	{
		if(m_tutorialPanel != null)
		{
			// Destroys the parent object created with the panel, so the panel and all its children
			// go with it.
			GameObject.Destroy(m_tutorialPanel.transform.parent.gameObject);
		}
	}
	
	/// <summary>
	/// Opens a Facebook share dialog for the level result. The title, description template and
	/// picture follow m_rating, and any rating other than one to three stars leaves all three
	/// empty.
	/// </summary>
	private void postOnFacebook_levelComplete()
	{
		string strTitle;
		string strDescription;
		string strIcon;
		
		StarRating achievedStarRating = m_rating;
		
		switch (achievedStarRating)
		{
		case StarRating.stars_1:
			strTitle = CTextManager.fetch().getText("0151_LevelOneStar");
			strDescription = "0157_PostCompletedLevel1Star";
			strIcon = c_strIcon_1star;
			break;
		case StarRating.stars_2:
			strTitle = CTextManager.fetch().getText("0152_LevelTwoStars");
			strDescription = "0158_PostCompletedLevel2Stars";
			strIcon = c_strIcon_2star;
			break;
		case StarRating.stars_3:
			strTitle = CTextManager.fetch().getText("0153_LevelThreeStars");
			strDescription = "0159_PostCompletedLevel3Stars";
			strIcon = c_strIcon_3star;
			break;
		default:
			strTitle = string.Empty;
			strDescription = string.Empty;
			strIcon = string.Empty;
			break;
		}
		
		// The template is filled with the player's Facebook name, the level name, the rating and
		// the score rounded down.
		CTextManager.TextRequest textRequest = new CTextManager.TextRequest(strDescription);
		textRequest.strPlayername = m_cFacebookTracker.Me;
		textRequest.strLevelName = CDataManager.fetch().getLevelName(m_iPackID, m_iLevelId);
		textRequest.eLevelRating = achievedStarRating;
		textRequest.iScorePercent = Mathf.FloorToInt(m_paperInstance.Percent * 100.0f);
		strDescription = CTextManager.fetch().getText(textRequest);
		
		// These are the share dialog fields: link, name, caption, description and picture.
		Dictionary<string,object> parameters = new Dictionary<string, object>();
		parameters.Add("link", c_strShopAdress);
		parameters.Add("name", "PaperCraft");
		parameters.Add("caption", strTitle);
		parameters.Add("description", strDescription);
		parameters.Add("picture", strIcon);
		FacebookCombo.showFacebookShareDialog(parameters);
	}
	
	/// <summary>
	/// Like the level post, but the rating is the pack's current rating and the picture comes from
	/// the data manager's pack icon address for that rating.
	/// </summary>
	private void postOnFacebook_packComplete()
	{
		string strTitle;
		string strDescription;
		string strIcon;
		
		StarRating achievedStarRating = CUnlockManager.fetch().getPackRating(m_iPackID);
		
		string strTag;
		switch (achievedStarRating)
		{
		case StarRating.stars_1:
			strTag = "0154_PostCompletedPackage1Star";
			strTitle = CTextManager.fetch().getText("0151_LevelOneStar");
			break;
		case StarRating.stars_2:
			strTag = "0155_PostCompletedPackage2Stars";
			strTitle = CTextManager.fetch().getText("0152_LevelTwoStars");
			break;
		case StarRating.stars_3:
			strTag = "0156_PostCompletedPackage3Stars";
			strTitle = CTextManager.fetch().getText("0153_LevelThreeStars");
			break;
		default:
			strTag = string.Empty;
			strTitle = string.Empty;
			break;
		}
		
		// The pack rating fills both the pack and the level rating fields of the text request.
		CTextManager.TextRequest textRequest = new CTextManager.TextRequest(strTag);
		textRequest.ePackRating = achievedStarRating;
		textRequest.eLevelRating = achievedStarRating;
		textRequest.strPlayername = m_cFacebookTracker.Me;
		textRequest.strPackName = CTextManager.fetch().getText(CDataManager.fetch().getPackName(m_iPackID));
		textRequest.iScorePercent = Mathf.FloorToInt(m_paperInstance.Percent * 100.0f);
		strDescription = CTextManager.fetch().getText(textRequest);
		
		strIcon = CDataManager.fetch().getPackIconAdress(m_iPackID, false, achievedStarRating);
		
		Dictionary<string,object> parameters = new Dictionary<string, object>();
		parameters.Add("link", c_strShopAdress);
		parameters.Add("name", "PaperCraft");
		parameters.Add("caption", strTitle);
		parameters.Add("description", strDescription);
		parameters.Add("picture", strIcon);
		FacebookCombo.showFacebookShareDialog(parameters);
	}
	
	
	
	/// <summary>
	/// Prepares the level result message and picture for the Twitter post popup. Both are stored in
	/// fields until postOnTwitter sends them.
	/// </summary>
	private void composeTwitterMessage_levelComplete()
	{
		string strDescription;
		string strIcon;
		
		StarRating achievedStarRating = m_rating;
		
		switch (achievedStarRating)
		{
		case StarRating.stars_1:
			strDescription = "0157_PostCompletedLevel1Star";
			strIcon = c_strIcon_1star;
			break;
		case StarRating.stars_2:
			strDescription = "0158_PostCompletedLevel2Stars";
			strIcon = c_strIcon_2star;
			break;
		case StarRating.stars_3:
			strDescription = "0159_PostCompletedLevel3Stars";
			strIcon = c_strIcon_3star;
			break;
		default:
			strDescription = string.Empty;
			strIcon = string.Empty;
			break;
		}
		
		CTextManager.TextRequest textRequest = new CTextManager.TextRequest(strDescription);
		// The player's name comes from the Twitter tracker, which input creates before calling
		// this.
		textRequest.strPlayername = m_cTwitterTracker.Username;
		textRequest.strLevelName = CDataManager.fetch().getLevelName(m_iPackID, m_iLevelId);
		textRequest.eLevelRating = achievedStarRating;
		textRequest.iScorePercent = Mathf.FloorToInt(m_paperInstance.Percent * 100.0f);
		m_strTwitterMessage = CTextManager.fetch().getText(textRequest);
		
		m_strTwitterIcon = strIcon;
		
		// Writes the composed message to the Unity log.
		Debug.Log(m_strTwitterMessage);
	}
	
	/// <summary>
	/// Prepares the pack result message in the same way, with the picture taken from the pack icon
	/// address. Any rating without a template uses "-" as the text key.
	/// </summary>
	private void composeTwitterMessage_packComplete()
	{
		string strContent;
		
		StarRating achievedStarRating = CUnlockManager.fetch().getPackRating(m_iPackID);
		
		switch (achievedStarRating)
		{
		case StarRating.stars_1:
			strContent = "0154_PostCompletedPackage1Star";
			break;
		case StarRating.stars_2:
			strContent = "0155_PostCompletedPackage2Stars";
			break;
		case StarRating.stars_3:
			strContent = "0156_PostCompletedPackage3Stars";
			break;
		default:
			strContent = "-";
			break;
		}
		
		CTextManager.TextRequest textRequest = new CTextManager.TextRequest(strContent);
		textRequest.ePackRating = achievedStarRating;
		textRequest.eLevelRating = achievedStarRating;
		textRequest.strPlayername = m_cTwitterTracker.Username;
		textRequest.strPackName = CTextManager.fetch().getText(CDataManager.fetch().getPackName(m_iPackID));
		textRequest.iScorePercent = Mathf.FloorToInt(m_paperInstance.Percent * 100.0f);
		m_strTwitterMessage = CTextManager.fetch().getText(textRequest);
		
		m_strTwitterIcon = CDataManager.fetch().getPackIconAdress(m_iPackID, false, achievedStarRating);
	}
	
	private void postOnTwitter()
	{
		// Nothing is posted while no picture address has been composed.
		if (m_strTwitterIcon != null)
		{
			string strTwitterMessage = "PaperCraft: " + m_strTwitterMessage;
			// The 12-character name prefix plus the picture address must stay under 140
			// characters. For example, a 90-character message becomes 102, and a 30-character
			// address brings it to 132, which is posted. A longer message is replaced by a short
			// fixed text with the same picture.
			if (strTwitterMessage.Length + m_strTwitterIcon.Length < 140)
			{
				TwitterCombo.postStatusUpdate(strTwitterMessage, m_strTwitterIcon);
			}
			else
			{
				TwitterCombo.postStatusUpdate("PaperCraft!", m_strTwitterIcon);
			}
		}
	}
}
