/*
 * Runs the pack-selection menu as a state object. startState loads game data and builds three
 * layers. The first is a fixed background with an options button. The second is a grid of pack
 * tiles. The third is a scrolling list of the levels of every unlocked pack, placed one screen
 * width to the right of the grid; the grid and the list share one root that is moved sideways to
 * switch between them. input() records the collider under a press and acts on release only if the
 * release hits the same collider and the press was a short, undecided gesture. update() drags and
 * springs the root, scrolls either panel with inertia, polls the store and Facebook login, and
 * rebuilds both screens once the unlock manager finishes setup. The shop, options and notification
 * popups are built on demand under the root; the m_bShop, m_bNotification and m_bOptions flags
 * decide where a release is routed, and updateGUI draws the waiting overlay, handles Escape and
 * shows the code text field.
 */
using System;
using System.Collections.Generic;
using Vectrosity;
using UnityEngine;

/// <summary>
/// Implements IState through startState, endState, update, input and updateGUI. The per-frame
/// methods dereference the roots and panels that startState creates, so they depend on startState
/// having run first. Popup state lives in plain bool flags rather than in separate objects, so
/// opening or closing a popup is always a pair of calls that set or clear its flag and create or
/// destroy its GameObject.
/// </summary>
public class CStatePackView : IState
{
	// STATICS
	private enum NotificationType : int
	{
		// error notifications 0-3
		error,
		/// <summary>
		/// Shared tail of every error popup: error_connection and error_billing set their own text
		/// and then jump here with goto for the error header and the confirm button. The plain
		/// error value has no case of its own in startNotification and falls to default.
		/// </summary>
		error_empty,
		/// <summary>
		/// Used when the store stays unavailable past c_fShopCallTimerMax, when a tapped buy-bundle
		/// tile finds no store, or when a purchase answers -3. It adds an error pictogram and
		/// positions its own text.
		/// </summary>
		error_connection,
		/// <summary>
		/// Used only when a purchase answers -4; it sets its text and falls through to error_empty.
		/// </summary>
		error_billing,
		
		// Unlock types 4-8
		unlock_rate,
		/// <summary>
		/// Opened from locked tile 3. The popup offers a Facebook login that grants the social
		/// bonus.
		/// </summary>
		unlock_social,
		/// <summary>
		/// Opened from locked tile 5. This is the only kind that sets m_bInput, which makes
		/// updateGUI draw a text field and makes the confirm button submit the typed code.
		/// </summary>
		unlock_code,
		/// <summary>
		/// Opened from any locked standard tile other than 3 to 6, 9 and 12. startNotification
		/// receives the tile number minus one and writes that pack's name into the text.
		/// </summary>
		unlock_package,
		/// <summary>
		/// Opened from the locked bonus tile 12; it shows an explanation and a confirm button only.
		/// </summary>
		unlock_bonuspack
	}

    // TIMINGS
    private const float c_fScrollScale = 0.1f;				// as percent of screenwidth

    // TIMERS
    private const float c_fShopCallTimerMax = 1.7f;

    /// <summary>
    /// Store page opened by the rate button of the unlock_rate popup; the rate bonus is granted in
    /// the same tap.
    /// </summary>
    private const string c_strShopAdress = "market://details?id=com.nordero.papercraft";
    /// <summary>
    /// Opened on release after a press on the Facebook button of the grid screen.
    /// </summary>
    private const string c_strFacebookLike = "https://www.facebook.com/PaperCraftGame";
    /// <summary>
    /// Opened on release after a press on the Twitter button of the grid screen.
    /// </summary>
    private const string c_strTwitterLike = "https://twitter.com/PaperCraftGame";

    /// <summary>
    /// Prefix of every GameObject name this state creates. input() identifies buttons by comparing
    /// collider names with this prefix plus a suffix, and switchState with this same name restarts
    /// the screen so that it is rebuilt from current unlock data.
    /// </summary>
    private string m_strStateName = "PackView";

    // show/hide flags
    private bool m_bShopCall;
    /// <summary>
    /// True while the shop popup exists. Releases go to the shop handlers first, and the drag and
    /// scroll code in update() is skipped while it is set.
    /// </summary>
    private bool m_bShop;
    /// <summary>
    /// Set when orderBundle returns a product. While it is true, input() ignores all touches,
    /// update() returns right after checking m_currentProduct each frame, and updateGUI draws the
    /// dimming overlay with the spinning icon.
    /// </summary>
    private bool m_bWaitingForShopResponse;
    /// <summary>
    /// Set after a Facebook login is started from the social popup. update() then polls
    /// m_cFacebookTracker until it reports success or failure, and input() ignores touches
    /// meanwhile.
    /// </summary>
    private bool m_bWaitingForFacebook;
    /// <summary>
    /// True while the options popup exists; the Escape handler closes it only when neither the shop
    /// nor a notification is open.
    /// </summary>
    private bool m_bOptions;
    /// <summary>
    /// True while a notification popup exists; drags are suspended and releases are matched against
    /// the notification buttons.
    /// </summary>
    private bool m_bNotification;
    /// <summary>
    /// True only while the unlock_code popup is open. endNotification clears it together with
    /// m_bNotification, which stops the text field in updateGUI.
    /// </summary>
    private bool m_bInput;
    /// <summary>
    /// Escape latch: it is set when the key goes down and cleared when it comes up, so one press
    /// triggers one action. startState seeds it with the key state of its own frame, so an Escape
    /// press in that frame is not handled again by this screen.
    /// </summary>
    private bool m_bReturnButton;
    /// <summary>
    /// Press state between the button-down and button-up frames. The drag code in update() runs
    /// only while it is set and no popup is open.
    /// </summary>
    private bool m_bMouseDown;
    /// <summary>
    /// Which screen the press landed on, from the two rectangles tested in input(). It decides
    /// which panel a vertical drag scrolls and which name scheme a tap is matched against.
    /// </summary>
    private bool m_bClickedStandart;
    /// <summary>
    /// Set once the pointer has moved more than 12 pixels from the press point. It fixes the
    /// gesture as a swipe or a vertical scroll for the rest of the press, and a release with this
    /// flag set is never treated as a tap.
    /// </summary>
    private bool m_bDecidedInput;
    /// <summary>
    /// True while the grid panel is being dragged or is coasting after release. update() clears it
    /// when the panel reaches a limit or its speed drops to 5 or less.
    /// </summary>
    private bool m_bPanelStandart;
    /// <summary>
    /// Same role as m_bPanelStandart, for the level list panel.
    /// </summary>
    private bool m_bPanelOverview;
    /// <summary>
    /// True while the current press drags the root sideways; the snap code clears it when the root
    /// reaches either limit.
    /// </summary>
    private bool m_bSwipe;
    /// <summary>
    /// Which end the root last reached: true after it was clamped at the right limit (grid shown),
    /// false after the left limit (list shown). It moves the release threshold that decides whether
    /// the root springs back or onward.
    /// </summary>
    private bool m_bSwipeAnchoredLeft;
    /// <summary>
    /// Cleared in startState and set after the one-time rebuild in update(). The rebuild happens on
    /// the first frame in which CUnlockManager reports SetupComplete, so the tiles reflect unlock
    /// data that was not ready when startState ran.
    /// </summary>
    private bool m_bConnectionChecked;

    // DEBUG
    private bool m_bUnlockAll;
    private bool m_bShowDebug;
    private int m_iDebugLanguage;
    private string m_strDebugMessage = string.Empty;

    /// <summary>
    /// World units per second the released root travels toward a limit. At 160 a full switch across
    /// a width of 1536 takes about 9.6 seconds at most, but a swipe usually leaves the root close
    /// to its target.
    /// </summary>
    private float m_fSwipeSpeed = 160.0f;
    /// <summary>
    /// Units per second taken off the coasting speed every second. For example, a release speed of
    /// 45 falls to the stop threshold of 5 after (45 - 5) / 80 = 0.5 seconds.
    /// </summary>
    private float m_fScrollSpeedDeceleration = 80.0f;

    /// <summary>
    /// Press duration, reset on press. A release counts as a tap only if it comes before 0.6
    /// seconds.
    /// </summary>
    private float m_fTimeSinceMouseDown;
    /// <summary>
    /// Minus the editor resolution width, set in createBackgroundUI. With the root at this x, the
    /// level list, which is built one width to the right, fills the screen.
    /// </summary>
    private float m_fRootLimitLeft;
    /// <summary>
    /// Not assigned anywhere here, so it keeps its default of 0, the root position at which the
    /// pack grid is centred.
    /// </summary>
    private float m_fRootLimitRight;
    /// <summary>
    /// While dragging, this holds the vertical pointer movement of the last frame in pixels. After
    /// release update() uses the same number as the coasting speed per second; its sign gives the
    /// direction.
    /// </summary>
    private float m_fScrollSpeedCurrent;
    /// <summary>
    /// Highest y the grid panel may reach, set at the end of createStandartUI. The lower limit is
    /// 0, the position the panel is built at.
    /// </summary>
    private float m_fPanelStandartLimitUpper;
    /// <summary>
    /// Always 0: the grid panel cannot be pulled below its built position.
    /// </summary>
    private float m_fPanelStandartLimitLower;
	/// <summary>
	/// Highest y the level list panel may reach, set at the end of createOverviewUI and clamped to
	/// 0 when the list fits on screen.
	/// </summary>
	private float m_fPanelOverviewLimitUpper;
    /// <summary>
    /// Always 0, the list panel's built position.
    /// </summary>
    private float m_fPanelOverviewLimitLower;
    /// <summary>
    /// Seconds spent waiting for the store after callShop; it is reset when the shop opens or when
    /// the connection error popup is shown.
    /// </summary>
    private float m_fShopCallTimer;

    /// <summary>
    /// Text of the code field. startNotification seeds it with a localized prompt, the first press
    /// on the field clears it while it still equals that prompt, updateGUI edits it, and confirm
    /// passes it to enterBonusCode.
    /// </summary>
    private string m_strInput = string.Empty;
	
	/// <summary>
	/// Press position in screen pixels, used for the 12-pixel gesture threshold.
	/// </summary>
	private Vector2 m_v2MouseOrigin = Vector2.zero;
	/// <summary>
	/// Pointer position of the previous frame, used to compute the per-frame deltas that move the
	/// root or a panel.
	/// </summary>
	private Vector2 m_v2Mouse = Vector2.zero;

    /// <summary>
    /// Miniatures built for played levels; each one is also parented to the list panel, so it
    /// scrolls with it and is destroyed along with it.
    /// </summary>
    private List <GameObject> m_lgoMiniatures = new List <GameObject> ();
    /// <summary>
    /// Connector lines between grid tiles. Each line's vectorObject is parented to the grid panel
    /// so that it scrolls with the tiles, and the list is replaced each time createStandartUI runs.
    /// </summary>
    private List <VectorLine> m_connectionLines;

    /// <summary>
    /// Collider under the press, assigned only when the press point lies inside one of the two
    /// screen rectangles. Release actions require the release ray to hit this same collider; it is
    /// reset to null only after a release with no popup open.
    /// </summary>
    private Collider m_colClickedButton;

    /// <summary>
    /// Invalid-code marker in the code popup. It is created with alpha 0, raised to 1 when
    /// enterBonusCode returns a negative value, and hidden again by updateGUI when the typed text
    /// changes.
    /// </summary>
    private UISprite m_uiCheckGraphic;
    /// <summary>
    /// Message paired with m_uiCheckGraphic; its alpha always follows the marker's.
    /// </summary>
    private UILabel m_uiCheckLabel;

    /// <summary>
    /// Pending purchase returned by orderBundle. update() waits for Status, reports Track and
    /// Response to tracking, branches on Response, and then sets it back to null.
    /// </summary>
    private CProduct m_currentProduct;
    /// <summary>
    /// Component on a helper GameObject created when a Facebook login starts. update() reads
    /// LastLoginSucceeded and LastLoginFailed from it, and both the next login attempt and endState
    /// destroy its GameObject.
    /// </summary>
    private CFacebookTracker m_cFacebookTracker;

    /// <summary>
    /// Spinner drawn by updateGUI over the dimming overlay; the drawing step is skipped when the
    /// resource is not found.
    /// </summary>
    private UnityEngine.Texture2D m_texLoadingIcon;
    /// <summary>
    /// One-pixel dark texture created on demand in updateGUI and kept for the life of this object.
    /// </summary>
    private UnityEngine.Texture2D m_texOverlay;
	
	// CONTAINERS
    private GameObject m_goInterfaceRoot;
    /// <summary>
    /// Fixed layer that is not a child of m_goInterfaceRoot, so the background, the frame overlay
    /// and the options button stay in place during swipes.
    /// </summary>
    private GameObject m_goInterfaceBackground;
    /// <summary>
    /// Vertical scroll target of the grid; update() moves and clamps its world y.
    /// </summary>
    private GameObject m_goPanelStandart;
    /// <summary>
    /// Vertical scroll target of the level list.
    /// </summary>
    private GameObject m_goPanelOverview;
    /// <summary>
    /// Shop popup root, a child of m_goInterfaceRoot, so it moves with the root position at which
    /// it was opened.
    /// </summary>
    private GameObject m_goShop;
    /// <summary>
    /// Options popup root; it exists only between startOptions and endOptions.
    /// </summary>
    private GameObject m_goOptions;
    /// <summary>
    /// Notification popup root; it exists only between startNotification and endNotification.
    /// </summary>
    private GameObject m_goNotification;
    /// <summary>
    /// Code field sprite of the unlock_code popup. updateGUI derives the on-screen rectangle of the
    /// text field from its position and scale.
    /// </summary>
    private GameObject m_goFieldGraphic;
    /// <summary>
    /// Grid screen root under m_goInterfaceRoot. update() destroys and rebuilds it while keeping
    /// its local position.
    /// </summary>
    private GameObject m_goStandartUI;
    /// <summary>
    /// List screen root under m_goInterfaceRoot; it is rebuilt together with m_goStandartUI.
    /// </summary>
    private GameObject m_goOverViewUI;

	// FONTS
    private UIFont m_fontHeader;
    /// <summary>
    /// Font for body text, tile labels and prices; m_fontHeader is used for popup and list headers.
    /// </summary>
    private UIFont m_fontContent;
	
	// REFERENCES
    public CStatePackView()
    {
        // The spinner and fonts are loaded once here rather than in startState, and endState does
        // not release them.
        m_texLoadingIcon = (UnityEngine.Texture2D)Resources.Load("gui/loading_image", typeof(UnityEngine.Texture2D));

        // Resources.Load returns null when the path is missing, which would leave the labels
        // without a font.
        m_fontHeader = (UIFont)Resources.Load("Fonts/RussoOne-Regular", typeof(UIFont));
        m_fontContent = (UIFont)Resources.Load("Fonts/Play-Bold", typeof(UIFont));
    }

	// START
    public void startState()
    {
		// Seeds the Escape latch so that an Escape press in this frame does not immediately close
		// a popup or quit.
		m_bReturnButton = Input.GetKeyDown(KeyCode.Escape);

		// Menu music starts on every entry, including the restarts this state triggers on itself
		// after unlocks.
		CSoundManager.fetch().playTrack(CSoundManager.BGM.menu);
		
        // Game and level data are reloaded before building, because the grid and the list read
        // unlock state, ratings and level names during construction.
        CDataManager.fetch().loadGameData();
        // Level data supplies the target shapes and names read while building the list.
        CDataManager.fetch().loadLevelData();

        // Bundle status is reset and then refreshed at once; update() refreshes it again every
        // frame.
        CUnlockManager.fetch().resetBuyBundleStatus();
        CUnlockManager.fetch().updateBuyBundleStatus();
        // Arms the one-time rebuild in update().
        m_bConnectionChecked = false;

        // Progress is reported on every entry into this screen.
        CTrackingManager.fetch().sendUserProgressEvent();
        CTrackingManager.fetch().sendMenuEnterEvent();

        // Order matters: createBackgroundUI creates m_goInterfaceRoot, which the other two
        // builders parent their screens to.
        createBackgroundUI();
        // The grid is built before the list; each builder computes its own scroll limits at its
        // end.
        createStandartUI();	
        createOverviewUI();
    }

	// END
    public void endState()
    {
        // Destroying the root also removes the grid, the list, the connector lines and any open
        // popup, since all of them are its descendants.
        UnityEngine.Object.DestroyImmediate(m_goInterfaceRoot);
        m_goInterfaceRoot = null;

        // The background layer is destroyed separately because it is not under the root.
        UnityEngine.Object.DestroyImmediate(m_goInterfaceBackground);
        m_goInterfaceBackground = null;

        // A tracker left over from an unfinished Facebook login is destroyed with its GameObject.
        if (m_cFacebookTracker != null)
        {
            UnityEngine.Object.Destroy(m_cFacebookTracker.gameObject);
        }
    }

    /// <summary>
    /// Creates the fixed background, frame overlay and options button, and the empty root that both
    /// moving screens attach to. It must run before createStandartUI and createOverviewUI.
    /// </summary>
    private void createBackgroundUI()
    {
        // create root for background interface
        m_fRootLimitLeft = CStateManager.fetch().m_v2EditorResolution.x * -1.0f;

        // Root of both moving screens; its x is the swipe position, kept between m_fRootLimitLeft
        // and m_fRootLimitRight.
        m_goInterfaceRoot = new GameObject();
        m_goInterfaceRoot.name = m_strStateName + "Root";

        // Fixed layer, deliberately not parented to the root.
        m_goInterfaceBackground = new GameObject();
        m_goInterfaceBackground.name = m_strStateName + "Background";

        // One panel holds all fixed widgets, so the options button shares it with the background
        // sprites.
        UIPanel panel = NGUITools.AddChild <UIPanel>(m_goInterfaceBackground);
        panel.name = m_strStateName + "Panel";

        UISprite background = NGUITools.AddChild <UISprite>(panel.gameObject);
        background.gameObject.name = m_strStateName + "Background";
        background.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.background00);
        background.spriteName = "background_1536x2048_papercraft_juf_00";
        background.MakePixelPerfect();
        // Stretched to the full editor resolution. Its z of 5 places it furthest along the +z rays
        // that input() casts, behind everything else.
        background.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.x, CStateManager.fetch().m_v2EditorResolution.y);
        // The grid and list content is built around z 4, so the background lies behind it.
        background.transform.position = new Vector3(0.0f, 0.0f, 5.0f);
        
        UISprite overlay = NGUITools.AddChild <UISprite>(panel.gameObject);
        overlay.gameObject.name = m_strStateName + "Bounds";
        overlay.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.background01);
        overlay.spriteName = "overlay_1536x2048_papercraft_juf";
        overlay.MakePixelPerfect();
        // Same size as the background; z -1 puts the frame overlay in front of the moving content.
        overlay.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.x, CStateManager.fetch().m_v2EditorResolution.y);
        overlay.transform.position = new Vector3(0.0f, 0.0f, -1.0f);

        // The options button sits on the fixed panel, so it stays in the corner during swipes. Its
        // collider name ends in "Options", which input() matches.
        UISprite options = NGUITools.AddWidget <UISprite>(panel.gameObject);
        options.gameObject.name = m_strStateName + "Options";
        options.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
        options.spriteName = "button_options_pacr_juf_00";
        options.MakePixelPerfect();
        // Height is fixed at 10 units, and the width keeps the aspect ratio that MakePixelPerfect
        // set from the sprite.
        options.transform.localScale = new Vector3(10.0f * options.transform.localScale.x / options.transform.localScale.y, 10.0f);
        // Starts from the top-right corner and moves inward by 0.58 of the button size. The
        // button's centre therefore sits 0.08 of its size further in than its half-size, so it is
        // fully on screen.
        options.transform.position = new Vector3(CStateManager.fetch().m_v2EditorResolution.x / 2.0f, CStateManager.fetch().m_v2EditorResolution.y / 2.0f, -2.0f)
            - new Vector3(options.transform.localScale.x * 0.58f, options.transform.localScale.y * 0.58f, 0.0f);
        // The collider lets the press raycast find the button.
        options.gameObject.AddComponent <BoxCollider>();    
    }

    /// <summary>
    /// Builds the pack grid: the logo, the Continue button, the social buttons, the side tab, and
    /// sixteen tile slots with connector lines. It ends by computing the scroll limit of the grid.
    /// It assumes m_goInterfaceRoot already exists.
    /// </summary>
    private void createStandartUI()
    {
        // create root object for every interface element
        GameObject interfaceStandart = new GameObject();
        // Kept so that update() can destroy and rebuild this screen.
        m_goStandartUI = interfaceStandart;
        interfaceStandart.name = m_strStateName + "StandartUI";
        // Parented to the root so that the grid moves with swipes.
        interfaceStandart.transform.parent = m_goInterfaceRoot.transform;
        
        // All sizes below are fractions of the editor resolution, so the layout scales with it.
        float fResolutionWidth = CStateManager.fetch().m_v2EditorResolution.x;
        float fResolutionHeight = CStateManager.fetch().m_v2EditorResolution.y;

        // The social buttons sit at x = -0.78 × 0.55 ≈ -0.43 of the width, near the left edge.
        float fFacebookTweakX = fResolutionWidth * 0.78f;

        // The logo is a quarter of the height tall, and the small buttons are 8% of the height
        // tall.
        float fLogoHeightLimit = fResolutionHeight * 0.25f;
        float fButtonHeightLimit = fResolutionHeight * 0.08f;
        // Tile width is a quarter of the screen width; the column spacer is zero, so the three
        // columns touch.
        float fWidthLimitButton = CStateManager.fetch().m_v2EditorResolution.x * 0.25f;
        // The vertical spacer between rows is 1% of the width, not the height.
        float fHeightSpacer = CStateManager.fetch().m_v2EditorResolution.x * 0.01f;
        float fWidthLevelSpacer = CStateManager.fetch().m_v2EditorResolution.x * 0.000f;
        
        // Top edge of the screen at z -3; the logo hangs below this point.
        Vector3 v3LevelLimiter = new Vector3(0.0f, CStateManager.fetch().m_v2EditorResolution.y / 2.0f, -3.0f);
        // Cursor for the grid. It starts one tile width left of centre (column 0), at y = top -
        // 0.37 × height - half a tile, and z 4. For example, with a 1536 × 2048 resolution the
        // tile width is 384, so x = -384 and y = 1024 - 757.76 - 192 = 74.24. The loop moves it
        // down row by row, while v3IncreaseCounter adds each tile's column offset.
        Vector3 v3PositionCounter = new Vector3(0.0f - fWidthLimitButton - fWidthLevelSpacer, 0.0f, 0.0f)
            + new Vector3(0.0f, CStateManager.fetch().m_v2EditorResolution.y / 2.0f, 4.0f)
            - new Vector3(0.0f, CStateManager.fetch().m_v2EditorResolution.y * 0.37f + fWidthLimitButton * 0.50f, 0.0f);
        // Column offset added to the cursor for the current tile; it is reset at the start of each
        // loop pass.
        Vector3 v3IncreaseCounter = Vector3.zero;

        // create title sprite
        UISprite title = NGUITools.AddChild <UISprite>(interfaceStandart);
        // The name matters only for lookups by name; no tap handler matches "Title".
        title.name = m_strStateName + "Title";
        title.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.logos);
        title.spriteName = "logo_1536x2048_papercraft_juf";

        // Holiday stuff
        List<string> logolist = CHolidayManager.fetch().getHolidayLogos();
        // A non-null list replaces the default logo. Random.Range with int bounds excludes the
        // upper bound, so every index is valid, but the list must hold at least one name.
        if(logolist != null){
            title.spriteName = logolist[UnityEngine.Random.Range(0, logolist.Count)];
        }

        title.MakePixelPerfect();
        // Height is fixed to the logo limit, and the width keeps the sprite's aspect ratio.
        title.transform.localScale = new Vector3(fLogoHeightLimit * title.transform.localScale.x / title.transform.localScale.y, fLogoHeightLimit);
        // The logo's centre sits half its height below the top edge, so its top touches the edge.
        title.transform.position = v3LevelLimiter - new Vector3(0.0f, title.transform.localScale.y / 2.0f, 0.0f);
        title.gameObject.AddComponent <BoxCollider>();

        // create cementary social links
        // facebook
        UISprite facebook = NGUITools.AddChild <UISprite>(interfaceStandart);
        facebook.name = m_strStateName + "FacebookLike";
        facebook.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
        facebook.spriteName = "button-small_fb_pacr_juf_02";
        facebook.MakePixelPerfect();
        // Scaled to the small-button height while keeping its aspect ratio.
        facebook.transform.localScale = new Vector3(fButtonHeightLimit * facebook.transform.localScale.x / facebook.transform.localScale.y, fButtonHeightLimit);
        // At 45% of the height above centre, near the top-left corner.
        facebook.transform.position = new Vector3(-fFacebookTweakX * 0.55f, fResolutionHeight * 0.45f, 0.0f);
        facebook.gameObject.AddComponent <UnityEngine.BoxCollider>();

        // twitter
        UISprite twitter = NGUITools.AddChild <UISprite>(interfaceStandart);
        twitter.name = m_strStateName + "TwitterLike";
        twitter.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
        twitter.spriteName = "button-small_twitter_pacr_juf_02";
        twitter.MakePixelPerfect();
        twitter.transform.localScale = new Vector3(fButtonHeightLimit * twitter.transform.localScale.x / twitter.transform.localScale.y, fButtonHeightLimit);
        // One tenth of the screen height below the Facebook button.
        twitter.transform.position = new Vector3(-fFacebookTweakX * 0.55f, fResolutionHeight * 0.35f, 0.0f);
        twitter.gameObject.AddComponent <UnityEngine.BoxCollider>();

        // Button continue
        UISprite buttonContinue = NGUITools.AddChild <UISprite>(interfaceStandart);
        buttonContinue.name = m_strStateName + "Continue";
        buttonContinue.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
        buttonContinue.spriteName = "button_continue_leveloverview_pacr_juf_00";
        buttonContinue.MakePixelPerfect();
        // Same height as the social buttons.
        buttonContinue.transform.localScale = new Vector3(fButtonHeightLimit * buttonContinue.transform.localScale.x / buttonContinue.transform.localScale.y, fButtonHeightLimit);
        // Placed directly below the logo, so the two touch.
        buttonContinue.transform.position = title.transform.position - new Vector3(0.0f,
                                            title.transform.localScale.y / 2.0f + buttonContinue.transform.localScale.y / 2.0f, 0.0f);
        // A release on this collider starts the Fold state with the last played pack and level.
        buttonContinue.gameObject.AddComponent <BoxCollider>();

        // Button scroll
        UISprite buttonScroll = NGUITools.AddChild <UISprite>(interfaceStandart);
        buttonScroll.name = m_strStateName + "Slide";
        buttonScroll.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
        buttonScroll.spriteName = "screen_switch_pacr_juf_02";
        buttonScroll.MakePixelPerfect();
        // The width is 10% of the screen width (c_fScrollScale is reused as a size factor here),
        // and the height follows the sprite's aspect ratio.
        buttonScroll.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.x * c_fScrollScale, CStateManager.fetch().m_v2EditorResolution.x * c_fScrollScale * buttonScroll.transform.localScale.y / buttonScroll.transform.localScale.x);
        // Placed flush against the right edge of the grid screen at z -2.
        buttonScroll.transform.position = new Vector3(CStateManager.fetch().m_v2EditorResolution.x / 2.0f - buttonScroll.transform.localScale.x / 2.0f, 0.0f, -2.0f);

        UILabel scrollText = NGUITools.AddChild <UILabel>(interfaceStandart);
        scrollText.name = m_strStateName + "SlideText";
        scrollText.font = m_fontContent;
        // The same text key is used by the list header on the other screen.
        scrollText.text = CTextManager.fetch().getText("0095_LevelList");
        scrollText.multiLine = true;
        scrollText.maxLineCount = 1;
        // lineWidth uses the tab's height and lineHeight its width, because the label is rotated
        // 90 degrees below to run along the tall tab.
        scrollText.lineWidth = Mathf.FloorToInt(buttonScroll.transform.localScale.y * 0.85f);
        scrollText.lineHeight = Mathf.FloorToInt(buttonScroll.transform.localScale.x);
        scrollText.MakePixelPerfect();
        scrollText.transform.localScale = new Vector3(4.5f, 4.5f, 4.5f);
        // The horizontal offset is scaled by m_fAspect.
        scrollText.transform.position = buttonScroll.transform.position + new Vector3(CStateManager.fetch().m_v2EditorResolution.x * 0.037f * CStateManager.fetch().m_fAspect, 0.0f, -1.0f);
        scrollText.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 90.0f));
        
        // Scroll container for all tiles and connector lines; update() moves only this object for
        // vertical scrolling.
        UIPanel panel = NGUITools.AddChild <UIPanel>(interfaceStandart);
        panel.name = m_strStateName + "Panel";
        m_goPanelStandart = panel.gameObject;

        // The full-screen collider gives a press on empty space something to hit. Without a hit,
        // input() would not record which screen was pressed, and a vertical drag would scroll
        // whichever panel was pressed before.
        BoxCollider panelCollider = panel.gameObject.AddComponent <BoxCollider>();
        panelCollider.size = new Vector3(CStateManager.fetch().m_v2EditorResolution.x,
                                         CStateManager.fetch().m_v2EditorResolution.y);

        // This moves the panel itself to z 5. The tiles are positioned afterwards in world
        // coordinates near z 4, so their colliders are hit before the panel's.
        panelCollider.transform.position = new Vector3(0.0f, 0.0f, 5.0f);

        // The connector lines are drawn in 3D with the primary camera, the same camera input()
        // uses to cast rays.
        VectorLine.SetCamera(CStateManager.fetch().m_camPrimary);
        VectorLine.SetCamera3D(CStateManager.fetch().m_camPrimary);

        // Edge points carried across loop passes: the right edge of the left tile, both edges of
        // the middle tile, and the left edge of the right tile. They form two line segments per
        // row.
        Vector3 v3FirstTileEdge = new Vector3();
        Vector3 v3ChildLeft = new Vector3();
        Vector3 v3ChildRight = new Vector3();
        Vector3 v3ThirdTileEdge = new Vector3();

        // A new list on every build; the lines of an earlier build are destroyed with their old
        // panel.
        m_connectionLines = new List <VectorLine> ();

        // Sixteen slots. Slots 0–11 are standard packs in rows of three, slot 12 is the bonus pack
        // in a row of its own, and slots 13–15 are placeholders in the last row. A locked
        // buy-bundle tile at 6 or 9 fills its row and advances i past the next two slots.
        for (int i = 0; i < 16; ++i)
        {
            // add border
            UISprite border = NGUITools.AddWidget <UISprite>(panel.gameObject);
            // Only some tiles create these parts; the shared positioning step further down checks
            // each one for null.
            UISprite inlayPacks = null;
            UISprite animalIcon = null;
            UILabel buyLabel = null;
            UILabel moreBundleText = null;

            // Cleared so that a branch that sets no offset leaves the tile at the cursor.
            v3IncreaseCounter = Vector3.zero;

            // Slots 0–12 are real packs indexed by i; unlocked and locked packs get different name
            // patterns.
            if (i < 13)
            {
                // Standard packs
                if (CUnlockManager.fetch().checkPackUnlock(i))
                {
                    // Input() strips the digits from this name to classify the tile and then
                    // parses the number as the pack index for LevelView.
                    border.name = m_strStateName + "Element" + i + "Border";
                    border.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements03);

                    inlayPacks = NGUITools.AddWidget <UISprite>(panel.gameObject);
                    inlayPacks.name = m_strStateName + "Element" + i + "Inlay";
                    inlayPacks.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements01);

                    animalIcon = NGUITools.AddWidget <UISprite>(panel.gameObject);
                    animalIcon.name = m_strStateName + "Element" + i + "Animal";
                    animalIcon.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements01);

                    Debug.Log("Element: " + i + "starRating: " + CUnlockManager.fetch().getPackRating(i));

                    // The nested checks pick the frame, inlay and icon from the pack's star count:
                    // below 1 gives the 0-star set, 1 gives the 1-star set, 2 the 2-star set, and
                    // 3 or more the 3-star set. Only the 0-star set uses the dark animal icon.
                    if (CRatingUtility.star2int(CUnlockManager.fetch().getPackRating(i)) < 3)
                    {
                        if (CRatingUtility.star2int(CUnlockManager.fetch().getPackRating(i)) < 2)
                        {
                            if (CRatingUtility.star2int(CUnlockManager.fetch().getPackRating(i)) < 1)
                            {
                                border.spriteName = "packageoverview_lockstate_frame-0-star_pacr_juf_01";
                                inlayPacks.spriteName = "packageoverview_lockstate_0-white_pacr_juf_01";
                                animalIcon.spriteName = "pack-symbol-dark-" + CDataManager.fetch().getPackageAnimal(i) + "_pacr_00";
                            }
                            else
                            {
                                border.spriteName = "packageoverview_lockstate_frame-1-star_pacr_juf_01";
                                inlayPacks.spriteName = "packageoverview_lockstate_1-orange_pacr_juf_01";
                                animalIcon.spriteName = "pack-symbol-bright-" + CDataManager.fetch().getPackageAnimal(i) + "_pacr_00";
                            }
                        }
                        else
                        {
                            border.spriteName = "packageoverview_lockstate_frame-2-star_pacr_juf_01";
                            inlayPacks.spriteName = "packageoverview_lockstate_2-yellow_pacr_juf_01";
                            animalIcon.spriteName = "pack-symbol-bright-" + CDataManager.fetch().getPackageAnimal(i) + "_pacr_00";
                        }
                    }
                    else
                    {
                        border.spriteName = "packageoverview_lockstate_frame-3-star_pacr_juf_01";
                        inlayPacks.spriteName = "packageoverview_lockstate_3-blue_pacr_juf_01";
                        animalIcon.spriteName = "pack-symbol-bright-" + CDataManager.fetch().getPackageAnimal(i) + "_pacr_00";
                    }

                    // The bonus pack keeps the star choice made above but switches atlas and
                    // rewrites the sprite names with Replace into its bonus variants. It depends
                    // on the names chosen above containing those substrings.
                    if (i == 12)
                    {
                        border.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements02);
                        border.spriteName = border.spriteName.Replace("lockstate_frame", "lockstate_bonus_frame");
                        inlayPacks.spriteName = inlayPacks.spriteName.Replace("lockstate_", "lockstate_bonus-");
                    }

                    // MakePixelPerfect sets the native sprite size first, so the aspect ratios
                    // read below are those of the sprites.
                    border.MakePixelPerfect();
                    inlayPacks.MakePixelPerfect();
                    animalIcon.MakePixelPerfect();

                    // The bonus tile is 1.14 times a normal tile.
                    if (i == 12)
                    {
                        // The inlay takes its aspect ratio from the border that has just been
                        // rescaled.
                        border.transform.localScale = new Vector3(fWidthLimitButton * 1.14f * (border.transform.localScale.x / border.transform.localScale.y), fWidthLimitButton * 1.14f);
                        inlayPacks.transform.localScale = new Vector3(fWidthLimitButton * 1.14f * (border.transform.localScale.x / border.transform.localScale.y), fWidthLimitButton * 1.14f);
                        animalIcon.transform.localScale = new Vector3(fWidthLimitButton * 0.52f * (animalIcon.transform.localScale.x / animalIcon.transform.localScale.y), fWidthLimitButton * 0.52f, fWidthLimitButton * 0.55f);

                        // One tile width places the bonus tile in the centre column.
                        v3IncreaseCounter = new Vector3(fWidthLimitButton + fWidthLevelSpacer, 0.0f, 0.0f);
                    }
                    else
                    {
                        // A normal tile is one tile width tall, with the width taken from the
                        // sprite's aspect ratio.
                        border.transform.localScale = new Vector3(fWidthLimitButton * (border.transform.localScale.x / border.transform.localScale.y), fWidthLimitButton, fWidthLimitButton);
                        inlayPacks.transform.localScale = new Vector3(fWidthLimitButton * (inlayPacks.transform.localScale.x / inlayPacks.transform.localScale.y), fWidthLimitButton, fWidthLimitButton);
                        animalIcon.transform.localScale = new Vector3(fWidthLimitButton * 0.52f * (animalIcon.transform.localScale.x / animalIcon.transform.localScale.y), fWidthLimitButton * 0.52f, fWidthLimitButton * 0.55f);

                        // Column offset (i % 3) × width: slots 0, 3, 6 and 9 go left, 1, 4, 7 and
                        // 10 go centre, and 2, 5, 8 and 11 go right of the cursor, which starts
                        // one width left of centre.
                        v3IncreaseCounter = new Vector3((i % 3) * fWidthLimitButton + fWidthLevelSpacer, 0.0f, 0.0f);
                    }

                    // Only the border carries a collider; the inlay and icon are display only.
                    border.gameObject.AddComponent <BoxCollider>();
                }
                else
                {
                    // Locked tiles are named Locked<i>Border. Input() parses the number to choose
                    // which unlock popup or shop to open.
                    border.name = m_strStateName + "Locked" + i + "Border";

                    // special lock states
                    if (i >= 3 && i <= 5)
                    {
                        // Slots 3–5 are unlocked by actions rather than progress: input() maps 3
                        // to social, 4 to rating and 5 to code.
                        border.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements03);
                        // The sprite name includes the pack's animal, so each of the three slots
                        // gets its own picture.
                        border.spriteName = "packageoverview_lockstate_viral-" + CDataManager.fetch().getPackageAnimal(i) + "_pacr_juf_01";
                    }
                    else if (i == 6 || i == 9)
                    {
                        // Slots 6 and 9 stand for whole purchasable bundles of three packs.
                        border.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements02);

                        if (i == 6)
                        {
                            border.spriteName = "packageoverview_lockstate_buybundle-a_pacr_juf_01";
                        }
                        else
                        {
                            border.spriteName = "packageoverview_lockstate_buybundle-b_pacr_juf_01";
                        }
							
                        // A label placed on the bundle tile below the centre by the shared
                        // positioning step.
                        buyLabel = NGUITools.AddWidget <UILabel>(panel.gameObject);
                        buyLabel.name = m_strStateName + "Element" + i + "BuyIndicator";
                        buyLabel.font = m_fontContent;
                        buyLabel.text = CTextManager.fetch().getText("0002_BundleLockedText");
                        buyLabel.MakePixelPerfect();
                    }
                    else if (i == 12)
                    {
                        // The name is set to the Element pattern and then to the Locked pattern.
                        // The later assignment is the one input() reads, so a tap opens the
                        // unlock_bonuspack popup.
                        border.name = m_strStateName + "Element" + i + "Border";
                        border.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements02);
                        border.spriteName = "packageoverview_lockstate_bonus-locked_pacr_juf_01";

                        border.name = m_strStateName + "Locked" + i + "Border";

                        border.MakePixelPerfect();
                    }
                    else
                    {
                        // The remaining locked slots are progression locks; a tap on one opens the
                        // unlock_package popup for the previous pack.
                        border.name = m_strStateName + "Locked" + i + "Border";
                        border.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements03);
                        border.spriteName = "packageoverview_lockstate_prog-" + CDataManager.fetch().getPackageAnimal(i) + "_pacr_juf_01";
                        border.MakePixelPerfect();
                    }

                    // This second call leaves the native size unchanged, so the scaling below
                    // reads the same aspect ratio.
                    border.MakePixelPerfect();

                    // Adjust this special lock case
                    if (i == 6 || i == 9 || i == 12)
                    {
                        // The special lock tiles are drawn 1.14 times larger, like the unlocked
                        // bonus tile.
                        border.transform.localScale = new Vector3(fWidthLimitButton * 1.14f * (border.transform.localScale.x / border.transform.localScale.y), fWidthLimitButton * 1.14f);

                        if (i == 6 || i == 9)
                        {
                            // The label height is 15% of the tile height.
                            buyLabel.transform.localScale = new Vector3(border.transform.localScale.y * 0.15f, border.transform.localScale.y * 0.15f);
                            // Moves the cursor down for the row start now, because the shared
                            // row-start check below tests i, which the next line changes.
                            v3PositionCounter -= new Vector3(0.0f, border.transform.localScale.y / 2.0f, 0.0f);
                            // Jumps to the row's last slot (8 or 11), so the shared row-end step
                            // closes the row and the loop continues with the next row. Slots 7–8
                            // or 10–11 are not built.
                            i += 2;
                        }

                        // One tile width puts the wide tile in the centre column.
                        v3IncreaseCounter = new Vector3(fWidthLimitButton + fWidthLevelSpacer, 0.0f, 0.0f);
                    }
                    else
                    {
                        border.transform.localScale = new Vector3(fWidthLimitButton * (border.transform.localScale.x / border.transform.localScale.y), fWidthLimitButton);
                        // Same column rule as for unlocked tiles.
                        v3IncreaseCounter = new Vector3((i % 3) * fWidthLimitButton + fWidthLevelSpacer, 0.0f, 0.0f);
                    }

                    // Every locked tile gets a collider so that tapping it can open its popup or
                    // the shop.
                    border.gameObject.AddComponent <BoxCollider>();
                }
            }
            else
            {
                // Other interface elements
                border.name = m_strStateName + "Ghosts" + i + "Border";
                // Placeholder tiles are named Ghosts<i>Border and get no collider, so a press on
                // them reaches the panel collider behind them.
                border.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements03);
                border.spriteName = "packageoverview_lockstate_more-levels-coming_pacr_juf_01";
                border.MakePixelPerfect();
                border.transform.localScale = new Vector3(fWidthLimitButton * (border.transform.localScale.x / border.transform.localScale.y), fWidthLimitButton);
                // The shared step below sets the final position from the cursor and
                // v3IncreaseCounter; only the scale set here carries over.
                border.transform.position = v3PositionCounter + new Vector3((i % 3) * (fWidthLimitButton + fWidthLevelSpacer), 0.0f, 0.0f);

                if (i == 13)
                {
                    // The text belongs to the whole placeholder row and is created only once, for
                    // slot 13.
                    moreBundleText = NGUITools.AddWidget <UILabel>(panel.gameObject);
                    moreBundleText.name = m_strStateName + "MoreBundles";
                    moreBundleText.font = m_fontContent;
                    moreBundleText.text = CTextManager.fetch().getText("0093_MoreLevelsComingText");
                    moreBundleText.MakePixelPerfect();
                    // Its height is 15% of the tile height, like the buy label.
                    moreBundleText.transform.localScale = new Vector3(border.transform.localScale.y * 0.15f, border.transform.localScale.y * 0.15f);
                }
            }
				
            // Start of a row: the cursor drops half a tile so that the row's tile centres sit half
            // a tile below the previous row's end.
            if (i == 3 || i == 6 || i == 9 || i == 12 || i == 13)
            {
                v3PositionCounter -= new Vector3(0.0f, border.transform.localScale.y / 2.0f, 0.0f);
            }
						
            // Slot 14 goes in the centre column of the placeholder row.
            if (i == 14)
            {
                v3IncreaseCounter = new Vector3(fWidthLimitButton + fWidthLevelSpacer, 0.0f, 0.0f);
            }

            // Slot 15 goes two columns right of the cursor, in the right column.
            if (i == 15)
            {
                v3IncreaseCounter = new Vector3((fWidthLimitButton + fWidthLevelSpacer) * 2.0f, 0.0f, 0.0f);
            }

            // Every tile gets its final position from the cursor plus its column offset.
            border.transform.position = v3PositionCounter + v3IncreaseCounter;

            if (inlayPacks != null)
            {
                // The inlay shares the border's centre.
                inlayPacks.transform.position = v3PositionCounter + v3IncreaseCounter;
            }

            if (animalIcon != null)
            {
                // The icon is raised by 3% of the tile height.
                animalIcon.transform.position = v3PositionCounter + v3IncreaseCounter + new Vector3(0.0f, border.transform.localScale.y * 0.03f, 0.0f);
            }

            if (buyLabel != null)
            {
                // The label sits 28% of the tile height below its centre and one unit nearer on z,
                // so it is drawn in front.
                buyLabel.transform.position = border.transform.position - new Vector3(0.0f, border.transform.localScale.y * 0.28f, 1.0f);
            }

            if (moreBundleText != null)
            {
                // x = 0 centres the text across the whole placeholder row rather than on slot 13.
                moreBundleText.transform.position = new Vector3(0.0f, border.transform.position.y, border.transform.position.z - 1.0f);
            }
            
            // End of a row: the cursor drops another half tile plus the spacer. Together with the
            // row-start drop, rows are one tile height plus the spacer apart.
            if (i == 2 || i == 5 || i == 8 || i == 11 || i == 12)
            {
                v3PositionCounter -= new Vector3(0.0f, border.transform.localScale.y / 2.0f + fHeightSpacer, 0.0f);
            }

            if (i == 0 || i == 3 || i == 6 || i == 9)
            {
                // The right edge of the left tile sits 0.39 of the tile width from its centre,
                // slightly inside the sprite.
                v3FirstTileEdge = border.transform.position + new Vector3(border.transform.localScale.x * 0.39f, 0.0f, 0.0f);
            }

            if (i == 1 || i == 4 || i == 7 || i == 10)
            {
                // The middle tile supplies both inner end points.
                v3ChildLeft = border.transform.position - new Vector3(border.transform.localScale.x * 0.39f, 0.0f, 0.0f);
                v3ChildRight = border.transform.position + new Vector3(border.transform.localScale.x * 0.39f, 0.0f, 0.0f);
            }
            if (i == 2 || i == 5 || i == 8 || i == 11)
            {
                // The left edge of the right tile ends the second segment.
                v3ThirdTileEdge = border.transform.position - new Vector3(border.transform.localScale.x * 0.39f, 0.0f, 0.0f);
            }
				
            // This runs when the row's right tile has been placed. Rows 0–2 and 3–5 always get
            // lines; rows 6–8 and 9–11 get them only when bundle 1 or bundle 2 is ordered, because
            // otherwise those rows show a single locked tile.
            if (i == 2 || i == 5 || (i == 8 && CUnlockManager.fetch().checkBundleOrderStatus(1)) || (i == 11 && CUnlockManager.fetch().checkBundleOrderStatus(2)))
            {
                // The line width is the tile width divided by 3.5, and the name records the two
                // slots it joins.
                m_connectionLines.Add(new VectorLine("ConnectorLineFrom" + (i - 2) + "-" + (i - 1), new Vector3[] {v3FirstTileEdge,v3ChildLeft}, (Material)Resources.Load("materials/connectionLine", typeof(Material)), border.transform.localScale.x / 3.5f, LineType.Discrete, Joins.None));
                // Parented to the panel so that the line scrolls with the tiles and is destroyed
                // with them.
                m_connectionLines[m_connectionLines.Count - 1].vectorObject.transform.parent = panel.transform;
                // Draw3D places the line in world space, using the camera set above.
                m_connectionLines[m_connectionLines.Count - 1].Draw3D();

                m_connectionLines.Add(new VectorLine("ConnectorLineFrom" + (i - 1) + "-" + (i), new Vector3[] {v3ChildRight,v3ThirdTileEdge}, (Material)Resources.Load("materials/connectionLine", typeof(Material)), border.transform.localScale.x / 3.5f, LineType.Discrete, Joins.None));
                m_connectionLines[m_connectionLines.Count - 1].vectorObject.transform.parent = panel.transform;    
                m_connectionLines[m_connectionLines.Count - 1].Draw3D();
            }
        }
	
		// The panel starts at y 0 and cannot be pulled below it.
		m_fPanelStandartLimitLower = 0.0f;
        // The visible height below the grid's starting point is the screen height minus 37% for
        // the header area and 5% at the bottom, that is 0.58 of the height.
        float fFooterHeigt = CStateManager.fetch().m_v2EditorResolution.y - CStateManager.fetch().m_v2EditorResolution.y * 0.37f - CStateManager.fetch().m_v2EditorResolution.y * 0.05f;

        // Found by name, so pack 0 must be unlocked for this lookup to return an object.
        GameObject goBorderTop = GameObject.Find(m_strStateName + "Element0Border");
        // By creation order the second-to-last child is the slot-14 placeholder, which lies in the
        // bottom row.
        GameObject goBorderBottom = panel.transform.GetChild(panel.transform.childCount - 2).gameObject;

        // The limit is the distance from the first row to the bottom row, plus one tile height and
        // a 5% margin, minus the visible height. The panel can therefore be raised until the
        // bottom row appears above the footer.
        m_fPanelStandartLimitUpper = goBorderTop.transform.position.y - goBorderBottom.transform.position.y - fFooterHeigt + goBorderBottom.transform.localScale.y + CStateManager.fetch().m_v2EditorResolution.y * 0.05f;

        // If everything fits on screen, the limit is set to 0 and the grid cannot scroll.
        if (m_fPanelStandartLimitUpper < 0.0f)
        {
            m_fPanelStandartLimitUpper = m_fPanelStandartLimitLower;
        }

        // Assigns layer 11 to the grid and all its descendants.
        CDataManager.fetch().recursiveLayerAssignment(interfaceStandart.transform, 11);
    }

    /// <summary>
    /// Builds the level list screen one width to the right of the grid. For every unlocked pack it
    /// adds a caption, the pack symbol and six level rows; each row shows a frame, a miniature or a
    /// not-played marker, a name and three stars. It ends by setting the list's scroll limit.
    /// </summary>
    private void createOverviewUI()
    {
        // create root object for every interface element
        GameObject interfaceOverview = new GameObject();
        // Kept so that update() can rebuild the list while keeping its offset.
        m_goOverViewUI = interfaceOverview;
        interfaceOverview.name = m_strStateName + "OverviewUI";
        // Parented to the root so that the list slides in when the root moves left.
        interfaceOverview.transform.parent = m_goInterfaceRoot.transform;

        UILabel header = NGUITools.AddChild <UILabel>(interfaceOverview);
        header.name = m_strStateName + "Header";
        header.font = m_fontHeader;
        header.text = CTextManager.fetch().getText("0095_LevelList");
        header.multiLine = true;
        header.maxLineCount = 2;
        header.lineWidth = Mathf.FloorToInt(CStateManager.fetch().m_v2EditorResolution.x * 0.65f);
        header.MakePixelPerfect();
        // The header is 6.5% of the height tall, in the header font.
        header.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.y * 0.065f, CStateManager.fetch().m_v2EditorResolution.y * 0.065f);
        // The list screen is centred at x = width, so 0.95 × width is just left of its centre.
        header.transform.position = new Vector3(CStateManager.fetch().m_v2EditorResolution.x * 0.95f, CStateManager.fetch().m_v2EditorResolution.y / 2.0f * 0.7f, -2.0f);
        // Tilted by 8 degrees.
        header.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 8.0f);
            
        UISprite buttonScroll = NGUITools.AddChild <UISprite>(interfaceOverview);
        buttonScroll.name = m_strStateName + "Slide";
        buttonScroll.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
        buttonScroll.spriteName = "screen_switch_pacr_juf_02";
        buttonScroll.MakePixelPerfect();

        // The same 10%-of-width size as the tab on the grid.
        buttonScroll.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.x * c_fScrollScale, CStateManager.fetch().m_v2EditorResolution.x * c_fScrollScale * buttonScroll.transform.localScale.y / buttonScroll.transform.localScale.x);
        // Placed against the left edge of the list screen, next to the grid's tab.
        buttonScroll.transform.position = new Vector3(CStateManager.fetch().m_v2EditorResolution.x / 2.0f + buttonScroll.transform.localScale.x / 2.0f, 0.0f, 0.0f);
        // Rotated 180 degrees so that the tab points back toward the grid.
        buttonScroll.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 180.0f));

        UILabel scrollText = NGUITools.AddChild <UILabel>(interfaceOverview);
        scrollText.name = m_strStateName + "SlideText";
        scrollText.font = m_fontContent;
        scrollText.text = CTextManager.fetch().getText("0131_ExitLevelList");
        scrollText.multiLine = true;
        scrollText.maxLineCount = 1;
        // lineWidth and lineHeight are swapped here too, because the label is rotated 90 degrees.
        scrollText.lineWidth = Mathf.FloorToInt(buttonScroll.transform.localScale.y);
        scrollText.lineHeight = Mathf.FloorToInt(buttonScroll.transform.localScale.x);
        scrollText.MakePixelPerfect();
        scrollText.transform.localScale = new Vector3(4.5f , 4.5f, 4.5f);
        // The offset is 0.8% of the width, without the aspect factor used on the grid's label.
        scrollText.transform.position = buttonScroll.transform.position + new Vector3(CStateManager.fetch().m_v2EditorResolution.x * 0.008f, 0.0f, -1.0f);
        scrollText.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 90.0f));

        // create ui panel to enable scrolling
        UIPanel panel = NGUITools.AddChild <UIPanel>(interfaceOverview);
        // Scroll container for every element of the list.
        panel.name = m_strStateName + "Panel";
        m_goPanelOverview = panel.gameObject;

        // A full-screen collider so that a press on empty space still records the list as the
        // pressed screen.
        BoxCollider panelCollider = panel.gameObject.AddComponent <BoxCollider>();
        panelCollider.size = new Vector3(CStateManager.fetch().m_v2EditorResolution.x,
            CStateManager.fetch().m_v2EditorResolution.y);
        // The panel sits at the origin while its content is one width to the right, so the
        // collider centre is moved there.
        panelCollider.center = new Vector3(CStateManager.fetch().m_v2EditorResolution.x, 0.0f, 5.0f);

        // Both limits start at 0 and are recomputed after the rows are built.
        m_fPanelOverviewLimitLower = 0.0f;

        m_fPanelOverviewLimitUpper = 0.0f;

        // Create the elements for the page
        Vector3 v3PositionCounter = new Vector3(CStateManager.fetch().m_v2EditorResolution.x, CStateManager.fetch().m_v2EditorResolution.y / 2.0f - CStateManager.fetch().m_v2EditorResolution.y * 0.34f, 4.0f);
        // Pack rows are 14% of the height; level rows use 60% of that.
        float fPackHeight = CStateManager.fetch().m_v2EditorResolution.y * 0.14f;
        float fLevelHeight = fPackHeight * 0.6f;

        // The cursor starts at x = width (the centre of the list), 34% of the height below the
        // top, and one level height lower.
        v3PositionCounter -= new Vector3(0.0f, fLevelHeight, 0.0f);

        // Unlike the grid, this spacer is taken from the height.
        float fHeightSpacer = CStateManager.fetch().m_v2EditorResolution.y * 0.01f;

        // Counts only the levels that are shown. Miniature colours therefore follow display order
        // rather than pack index.
        int levelCounter = 0;
        // Packs are enumerated by index, and locked ones are skipped.
        for (int pack = 0; pack < CDataManager.fetch().getPackCount(); ++pack)
        {
            if (!CUnlockManager.fetch().checkPackUnlock(pack))
            {
                continue;
            }

            // Each pack after index 0 gets an extra half level height above its caption.
            if (pack != 0)
            {
                v3PositionCounter -= new Vector3(0.0f, fLevelHeight / 2.0f, 0.0f);
            }

            UILabel packCaption = NGUITools.AddWidget <UILabel>(panel.gameObject);
            // Captions are named PackIndicator<pack>; input() has no match for this name.
            packCaption.name = m_strStateName + "PackIndicator" + pack.ToString();
            packCaption.font = m_fontContent;
            // getPackName returns a text key, which CTextManager translates.
            packCaption.text = CTextManager.fetch().getText(CDataManager.fetch().getPackName(pack));
            packCaption.multiLine = true;
            packCaption.maxLineCount = 1;
            packCaption.lineWidth = Mathf.CeilToInt(CStateManager.fetch().m_v2EditorResolution.x * 0.68f);
            packCaption.lineHeight = Mathf.CeilToInt(fLevelHeight);
            packCaption.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.y * 0.040f, CStateManager.fetch().m_v2EditorResolution.y * 0.040f);
            packCaption.transform.position = v3PositionCounter - new Vector3(0.0f, CStateManager.fetch().m_v2EditorResolution.y * 0.032f);
            // Left pivot, so the caption grows to the right.
            packCaption.pivot = UIWidget.Pivot.Left;

            UISprite packSymbol = NGUITools.AddWidget <UISprite>(panel.gameObject);
            packSymbol.name = m_strStateName + "PackSymbol" + pack.ToString();
            packSymbol.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements01);
            packSymbol.spriteName = "pack-symbol-bright-" + CDataManager.fetch().getPackageAnimal(pack) + "_pacr_00";
            packSymbol.MakePixelPerfect();
            // The symbol is 9% of the height tall, with the width from the sprite's aspect ratio.
            packSymbol.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.y * 0.09f * (packSymbol.transform.localScale.x / packSymbol.transform.localScale.y), CStateManager.fetch().m_v2EditorResolution.y * 0.09f);
            // Placed 27% of the width right of centre and 3% of the height above the caption.
            packSymbol.transform.position = new Vector3(v3PositionCounter.x + CStateManager.fetch().m_v2EditorResolution.x * 0.27f, packCaption.transform.position.y + CStateManager.fetch().m_v2EditorResolution.y * 0.03f, 0.00f);

            // Steps down past the caption and a spacer before the first level row.
            v3PositionCounter -= new Vector3(0.0f, fLevelHeight / 2.0f + fHeightSpacer, 0.0f);
            
            // Each pack is assumed to hold six levels, which also fixes the label name index pack
            // × 6 + level.
            for (int level = 0; level < 6; ++level)
            {
                // Incremented before use, so the first colour index is 1.
                ++levelCounter;
                // Moves down half a level height to the row centre. The step after the frame adds
                // 0.4 of the frame height, completing the row pitch.
                v3PositionCounter -= new Vector3(0.0f, fLevelHeight / 2.0f, 0.0f);

                // Create the level bounding frame
                UISprite levelFrame = NGUITools.AddWidget <UISprite>(panel.gameObject);
                // Name pattern Element<pack>_<level>. input() strips the digits and underscores to
                // classify the frame and splits on '_' to read the pack and level for the Fold
                // state.
                levelFrame.name = m_strStateName + "Element" + pack + "_" + level;
                levelFrame.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
                levelFrame.spriteName = "overview_box_1536x2048_papercraft_juf";
                levelFrame.MakePixelPerfect();
                // The frame is 75% of the screen width wide; its height comes from the sprite's
                // aspect ratio.
                levelFrame.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.x * 0.75f,
                                                              CStateManager.fetch().m_v2EditorResolution.x * 0.75f / (levelFrame.transform.localScale.x / levelFrame.transform.localScale.y));
                levelFrame.transform.position = v3PositionCounter;
                // The frame is the only clickable part of a row.
                levelFrame.gameObject.AddComponent <BoxCollider>();

                // Row advance: 0.4 of the frame height, on top of the half level height stepped
                // before.
                v3PositionCounter -= new Vector3(0.0f, levelFrame.transform.localScale.y * 0.4f);

                // If level is not played so far -> display question marks
                if (PlayerPrefs.HasKey("PlayedLevel" + pack + "." + level))
                {
                    // Square area 0.58 × 0.95 of the frame height, for example 0.551 × 60 = 33.06
                    // units in a 60-unit frame.
                    Vector3 size = new Vector3(levelFrame.transform.localScale.y * 0.58f * 0.95f, levelFrame.transform.localScale.y * 0.58f * 0.95f);

                    // The miniature sits at the left end of the frame: frame centre minus half its
                    // width, plus a 5% margin, plus half of 0.95 of the frame height, and one unit
                    // nearer on z.
                    Vector3 v3MiniaturePosition = levelFrame.transform.position - new Vector3(levelFrame.transform.localScale.x / 2.0f - levelFrame.transform.localScale.y * 0.05f - levelFrame.transform.localScale.y * 0.95f / 2.0f, 0.0f, 1.0f);

                    // A level's target shape is a set of outlines; only the first outline is
                    // drawn.
                    Vector2[][] v2TargetShape = CDataManager.fetch().getLevelTargetShape(pack, level);

                    // Generate miniature
                    List <Vector3> miniatureVertices = new List <Vector3>();

                    // An empty shape array leaves the vertex list empty, and createMiniature then
                    // receives no points.
                    if (v2TargetShape.Length > 0)
                    {
                        for (int index = 0; index < v2TargetShape[0].Length; ++index)
                        {
                            miniatureVertices.Add(new Vector3(v2TargetShape[0][index].x, v2TargetShape[0][index].y));
                        }
                    }

                    // Drawn at 65% of the square area, with the colour selected by levelCounter,
                    // at the computed left position.
                    GameObject miniature = FoldingTools.createMiniature(miniatureVertices.ToArray(), new Vector2(size.x, size.y) * 0.65f, CColorManager.fetch().getColorMaterial(levelCounter), new Vector2(v3MiniaturePosition.x, v3MiniaturePosition.y));
                    miniature.name = "Mini_" + level;
                    // Parented to the list panel so that the miniature scrolls and is destroyed
                    // with it.
                    miniature.transform.parent = panel.transform;
                       
                    m_lgoMiniatures.Add(miniature);
                }
                else
                {
                    // Marker for a level without the PlayedLevel<pack>.<level> key.
                    UISprite notPlayed = NGUITools.AddWidget <UISprite>(panel.gameObject);
                    notPlayed.name = m_strStateName + "Miniature" + pack + "_" + level;
                    notPlayed.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements01);
                    notPlayed.spriteName = "level-selection_not-played_pacr_reh_01";
                    // Same square size and left position as the miniature; no MakePixelPerfect
                    // call is made for it.
                    notPlayed.transform.localScale = new Vector3(levelFrame.transform.localScale.y * 0.58f * 0.95f, levelFrame.transform.localScale.y * 0.58f * 0.95f);
                    notPlayed.transform.position = levelFrame.transform.position - new Vector3(levelFrame.transform.localScale.x / 2.0f - levelFrame.transform.localScale.y * 0.05f - levelFrame.transform.localScale.y * 0.95f / 2.0f, 0.0f, 1.0f);
                }

                // Create the level indicator
                UILabel levelLabel = NGUITools.AddWidget <UILabel>(panel.gameObject);
                // The name index is pack × 6 + level, consistent with the six-level loop.
                levelLabel.name = m_strStateName + "ElementLevelLabel" + (pack * 6 + level).ToString();
                levelLabel.font = m_fontContent;
                levelLabel.text = CDataManager.fetch().getLevelName(pack, level);
                levelLabel.multiLine = true;
                levelLabel.maxLineCount = 2;
                // The text may wrap to two lines within 42% of the frame width.
                levelLabel.lineWidth = Mathf.FloorToInt(levelFrame.transform.localScale.x * 0.42f);
                levelLabel.lineHeight = Mathf.FloorToInt(levelFrame.transform.localScale.y * 0.5f);
                // The text height is the frame height divided by 5.5.
                levelLabel.transform.localScale = new Vector3(levelFrame.transform.localScale.y / 5.5f, levelFrame.transform.localScale.y / 5.5f, levelFrame.transform.localScale.y / 5.5f);
                levelLabel.pivot = UIWidget.Pivot.Left;
                // Left-pivoted 30% of the frame width left of centre, just right of the miniature,
                // and two units nearer on z.
                levelLabel.transform.position = levelFrame.transform.position - new Vector3(levelFrame.transform.localScale.x * 0.3f, 0.0f, 2.0f);

                UISprite star1 = NGUITools.AddWidget <UISprite>(panel.gameObject);
                UISprite star2 = NGUITools.AddWidget <UISprite>(panel.gameObject);
                UISprite star3 = NGUITools.AddWidget <UISprite>(panel.gameObject);

                // Star names carry only the level index, so they repeat across packs; nothing
                // looks them up.
                star1.name = m_strStateName + "ElementStarLeft" + level;
                star2.name = m_strStateName + "ElementStarMiddle" + level;
                star3.name = m_strStateName + "ElementStarRight" + level;

                star1.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
                star2.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
                star3.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);

                // Star n is filled when the rating converts to n or more: a rating of 2 fills the
                // left and middle stars and leaves the right one empty.
                if (CRatingUtility.star2int(CUnlockManager.fetch().getLevelRating(pack, level)) < 1)
                {
                    star1.spriteName = "leveloverview_star-empty_pacr_juf_00";
                }
                else
                {
                    star1.spriteName = "leveloverview_star_pacr_juf_00";
                }

                if (CRatingUtility.star2int(CUnlockManager.fetch().getLevelRating(pack, level)) < 2)
                {
                    star2.spriteName = "leveloverview_star-empty_pacr_juf_00";
                }
                else
                {
                    star2.spriteName = "leveloverview_star_pacr_juf_00";
                }

                if (CRatingUtility.star2int(CUnlockManager.fetch().getLevelRating(pack, level)) < 3)
                {
                    star3.spriteName = "leveloverview_star-empty_pacr_juf_00";
                }
                else
                {
                    star3.spriteName = "leveloverview_star_pacr_juf_00";
                }

                star1.MakePixelPerfect();
                star2.MakePixelPerfect();
                star3.MakePixelPerfect();

                // Aspect ratio of the star sprite, measured after MakePixelPerfect.
                float fStarRelation = star1.transform.localScale.x / star1.transform.localScale.y;
                // Each star is 0.6 × 0.7 = 0.42 of the frame height wide, and the height keeps the
                // star's aspect ratio.
                star1.transform.localScale = new Vector3(levelFrame.transform.localScale.y * 0.6f * 0.7f, (levelFrame.transform.localScale.y * 0.6f * 0.7f) / fStarRelation);
                star2.transform.localScale = new Vector3(levelFrame.transform.localScale.y * 0.6f * 0.7f, (levelFrame.transform.localScale.y * 0.6f * 0.7f) / fStarRelation);
                star3.transform.localScale = new Vector3(levelFrame.transform.localScale.y * 0.6f * 0.7f, (levelFrame.transform.localScale.y * 0.6f * 0.7f) / fStarRelation);

                // Stars are right-aligned. The right star's centre sits 0.425 of the frame width
                // right of centre minus half a star; the middle and left stars are one and two
                // star widths further left.
                star1.transform.position = levelFrame.transform.position + new Vector3(levelFrame.transform.localScale.x * 0.85f / 2.0f - star1.transform.localScale.x / 2.0f, 0.0f, 0.0f) - new Vector3(star1.transform.localScale.x * 2.0f, 0.0f, 1.0f);
                star2.transform.position = levelFrame.transform.position + new Vector3(levelFrame.transform.localScale.x * 0.85f / 2.0f - star1.transform.localScale.x / 2.0f, 0.0f, 0.0f) - new Vector3(star1.transform.localScale.x * 1.0f, 0.0f, 1.0f);
                star3.transform.position = levelFrame.transform.position + new Vector3(levelFrame.transform.localScale.x * 0.85f / 2.0f - star1.transform.localScale.x / 2.0f, 0.0f, 0.0f) - new Vector3(star1.transform.localScale.x * 0.0f, 0.0f, 1.0f);
            }     
        }

        // Same limit scheme as the grid, using a footer of 0.58 of the height.
        m_fPanelOverviewLimitLower = 0.0f;
        float fFooterHeigt = CStateManager.fetch().m_v2EditorResolution.y - CStateManager.fetch().m_v2EditorResolution.y * 0.37f - CStateManager.fetch().m_v2EditorResolution.y * 0.05f;

        // Found by name, so pack 0 must be unlocked and its first row built for this lookup to
        // return an object.
        GameObject goBorderTop = GameObject.Find(m_strStateName + "Element0_0");
        // Each level row adds six children to the panel (frame, miniature or marker, label and
        // three stars), so childCount - 6 is the frame of the last row.
        GameObject goBorderBottom = panel.transform.GetChild(panel.transform.childCount - 6).gameObject;

        // Distance from the first to the last row, plus one frame height and an 8% margin, minus
        // the visible height.
        m_fPanelOverviewLimitUpper = goBorderTop.transform.position.y - goBorderBottom.transform.position.y - fFooterHeigt + goBorderBottom.transform.localScale.y + CStateManager.fetch().m_v2EditorResolution.y * 0.08f;

        if (m_fPanelOverviewLimitUpper < 0.0f)
        {
            // A list that fits on screen cannot scroll.
            m_fPanelOverviewLimitUpper = m_fPanelOverviewLimitLower;
        }
    }
	
	// SHOP
	public void startShop()
	{
        // Set first, so that input() routes the next release to the shop handlers.
        m_bShop = true;
		
		// The shop root sits under the root, so it is destroyed by endState if still open.
		m_goShop = new GameObject();
		m_goShop.transform.parent = m_goInterfaceRoot.transform;
		m_goShop.name = m_strStateName + "Shop";

        // create global overlay
        UISprite overlayShopBackground = NGUITools.AddChild<UISprite>(m_goShop);
        // Full-screen dimming at z -5, in front of both screens.
        overlayShopBackground.name = m_strStateName + "ShopOverlay";
        overlayShopBackground.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.background00);
        overlayShopBackground.spriteName = "overlay";
        overlayShopBackground.MakePixelPerfect();
        overlayShopBackground.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.x, CStateManager.fetch().m_v2EditorResolution.y);
        overlayShopBackground.transform.position = new Vector3(0.0f, 0.0f, -5.0f);

        UISprite shopBackground = NGUITools.AddChild<UISprite>(m_goShop);
        shopBackground.name = m_strStateName + "ShopBackground";
        shopBackground.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.background00);
        shopBackground.spriteName = "buybundle_background_pacr_juf_00";
        shopBackground.MakePixelPerfect();
        // The popup is 90% of the width wide, with the height from the sprite's aspect ratio.
        shopBackground.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.x * 0.9f, CStateManager.fetch().m_v2EditorResolution.x * 0.9f * shopBackground.transform.localScale.y / shopBackground.transform.localScale.x, 0.0f);
        shopBackground.transform.position = new Vector3(0.0f, 0.0f, -6.0f);

        // create world
        UIPanel shopPanel = NGUITools.AddChild <UIPanel>(m_goShop);
        shopPanel.name = m_strStateName + "ShopPanel";
        // The panel sits one unit in front of the popup background.
        shopPanel.transform.position = shopBackground.transform.position - new Vector3(0.0f, 0.0f, 1.0f);

        UILabel Header = NGUITools.AddWidget <UILabel>(shopPanel.gameObject);
        Header.name = m_strStateName + "ShopHeader";
        Header.font = m_fontHeader;
        Header.text = CTextManager.fetch().getText("0137_UnlockablePopUpHeader");
        Header.MakePixelPerfect();
        Header.transform.localScale = new Vector3(shopBackground.transform.localScale.y * 0.05f, shopBackground.transform.localScale.y * 0.05f);
        // The header sits 9% of the popup height below its top edge.
        Header.transform.position = shopBackground.transform.position + new Vector3(0.0f, shopBackground.transform.localScale.y/2.0f, 0.0f) - new Vector3(0.0f, shopBackground.transform.localScale.y * 0.09f, 1.0f);

        // buybundle background
        UISprite buyBundle1Background = NGUITools.AddWidget <UISprite>(shopPanel.gameObject);
        // The collider names ShopBundle1 to ShopBundle3 are decoded by input(): it strips the
        // digits 1–3 to match the category and parses the remaining digit as the bundle id.
        buyBundle1Background.name = m_strStateName + "ShopBundle1";
        buyBundle1Background.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
        buyBundle1Background.spriteName = "buybundle_frame_pacr_juf_00";
        buyBundle1Background.MakePixelPerfect();
        // Each frame is 75% of the popup width wide, with the height from the sprite.
        buyBundle1Background.transform.localScale = new Vector3(shopBackground.transform.localScale.x * 0.75f,
                                                                shopBackground.transform.localScale.x * 0.75f / (buyBundle1Background.transform.localScale.x / buyBundle1Background.transform.localScale.y));

        UISprite buyBundle2Background = NGUITools.AddWidget <UISprite>(shopPanel.gameObject);
        buyBundle2Background.name = m_strStateName + "ShopBundle2";
        buyBundle2Background.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
        buyBundle2Background.spriteName = "buybundle_frame_pacr_juf_00";
        buyBundle2Background.MakePixelPerfect();
        buyBundle2Background.transform.localScale = new Vector3(shopBackground.transform.localScale.x * 0.75f,
                                                                shopBackground.transform.localScale.x * 0.75f / (buyBundle2Background.transform.localScale.x / buyBundle2Background.transform.localScale.y));

        UISprite buyBundle3Background = NGUITools.AddWidget <UISprite>(shopPanel.gameObject);
        buyBundle3Background.name = m_strStateName + "ShopBundle3";
        buyBundle3Background.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
        // The third frame uses one of two sprites, depending on whether bundle 3 is already
        // ordered.
        if (!CUnlockManager.fetch().checkBundleOrderStatus (3)) {
		    buyBundle3Background.spriteName = "buybundle_frame-special_bestvalue_pacr_juf_00";
        } else {
		    buyBundle3Background.spriteName = "buybundle_frame-special_pacr_juf_00";
        }
        
        buyBundle3Background.MakePixelPerfect();
        buyBundle3Background.transform.localScale = new Vector3(shopBackground.transform.localScale.x * 0.75f,
                                                                shopBackground.transform.localScale.x * 0.75f / (buyBundle3Background.transform.localScale.x / buyBundle3Background.transform.localScale.y));

        // The gap between frames is 2% of the popup height.
        float fBundleSpace = shopBackground.transform.localScale.y * 0.02f;
        // The total stack height is used to centre the three frames vertically on the popup.
        float fBundlesHeight = buyBundle1Background.transform.localScale.y + buyBundle2Background.transform.localScale.y + buyBundle3Background.transform.localScale.y + fBundleSpace * 2.0f;
		
        // With frame height h and gap s, the first centre lands at (3h + 2s)/2 - h/2 = h + s above
        // the popup centre, the second at 0 and the third at -(h + s).
        buyBundle1Background.transform.position = shopBackground.transform.position + new Vector3(0.0f, fBundlesHeight / 2.0f, 0.0f) - new Vector3(0.0f, buyBundle1Background.transform.localScale.y / 2.0f, 1.0f);
        buyBundle2Background.transform.position = buyBundle1Background.transform.position - new Vector3(0.0f, buyBundle1Background.transform.localScale.y / 2.0f + buyBundle2Background.transform.localScale.y / 2.0f + fBundleSpace, 0.0f);
        buyBundle3Background.transform.position = buyBundle2Background.transform.position - new Vector3(0.0f, buyBundle2Background.transform.localScale.y / 2.0f + buyBundle3Background.transform.localScale.y / 2.0f + fBundleSpace, 0.0f);
		
		// Taps anywhere on a frame start the purchase; the buy button and price drawn on it have
		// no colliders of their own.
		buyBundle1Background.gameObject.AddComponent <BoxCollider>();
		buyBundle2Background.gameObject.AddComponent <BoxCollider>();
		buyBundle3Background.gameObject.AddComponent <BoxCollider>();
		
		// buyBundle descriptions
		UILabel buyBundle1Header = NGUITools.AddWidget <UILabel>(shopPanel.gameObject);
		buyBundle1Header.name = m_strStateName + "ShopBundleHeader1";
		buyBundle1Header.font = m_fontContent;
		buyBundle1Header.text = CTextManager.fetch().getText("0003_BuyBundleName01");
        // The same RGB color (39, 176, 186) is used for every bundle header and price.
        buyBundle1Header.color = new Color32(39, 176, 186, 255);
        buyBundle1Header.MakePixelPerfect();
		buyBundle1Header.transform.localScale = new Vector3(buyBundle1Background.transform.localScale.y * 0.20f, buyBundle1Background.transform.localScale.y * 0.20f, 0.0f);
		// Left-aligned inside the frame: its centre is placed half its rendered width
		// (relativeSize × scale) plus 2% of the frame width in from the left edge.
		buyBundle1Header.transform.position = buyBundle1Background.transform.position + new Vector3(0.0f, buyBundle1Background.transform.localScale.y / 2.0f - buyBundle1Header.transform.localScale.y * 0.70f, 0.0f)
                                                                                       - new Vector3(buyBundle1Background.transform.localScale.x / 2.0f - buyBundle1Header.transform.localScale.x / 2.0f * buyBundle1Header.relativeSize.x - buyBundle1Background.transform.localScale.x * 0.02f, 0.0f, 1.0f);
		
		UISprite buyBundle1Picture = NGUITools.AddWidget <UISprite>(shopPanel.gameObject);
		buyBundle1Picture.name = m_strStateName + "ShopPictures1";
		buyBundle1Picture.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
		buyBundle1Picture.spriteName = "buybundle_symbol-package1_juf_00";
		buyBundle1Picture.MakePixelPerfect();
        buyBundle1Picture.transform.localScale = new Vector3(buyBundle1Background.transform.localScale.y * 0.6f * buyBundle1Picture.transform.localScale.x / buyBundle1Picture.transform.localScale.y, buyBundle1Background.transform.localScale.y * 0.6f, 0.0f);
        // The picture is drawn in the lower left quarter of the frame.
        buyBundle1Picture.transform.position = buyBundle1Background.transform.position - new Vector3(buyBundle1Background.transform.localScale.x * 0.25f, buyBundle1Background.transform.localScale.y * 0.2f, 0.0f);

        // An ordered bundle shows a purchased marker with text in place of the amount, buy button
        // and price.
        if (CUnlockManager.fetch().checkBundleOrderStatus(1))
        {
            UISprite buyBundle1UnlockSprite = NGUITools.AddWidget <UISprite>(shopPanel.gameObject);
            buyBundle1UnlockSprite.name = m_strStateName + "ShopUnlockSprite1";
            buyBundle1UnlockSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
            buyBundle1UnlockSprite.spriteName = "buybundle_symbol-purchased_juf_00";
            buyBundle1UnlockSprite.MakePixelPerfect();
            buyBundle1UnlockSprite.transform.localScale = new Vector3(shopBackground.transform.localScale.x * 0.12f,
                                                                       shopBackground.transform.localScale.x * 0.12f / (buyBundle1UnlockSprite.transform.localScale.x / buyBundle1UnlockSprite.transform.localScale.y));
            buyBundle1UnlockSprite.transform.position = buyBundle1Background.transform.position + new Vector3(buyBundle1Background.transform.localScale.x * 0.25f, 0.0f, 0.0f) - new Vector3(0.0f, buyBundle1Background.transform.localScale.y * 0.05f, 1.0f);

            UILabel buyBundle1UnlockLabel = NGUITools.AddWidget <UILabel>(shopPanel.gameObject);
            buyBundle1UnlockLabel.name = m_strStateName + "ShopUnlockLabel1";
            buyBundle1UnlockLabel.font = m_fontContent;
            buyBundle1UnlockLabel.text = CTextManager.fetch().getText("0174_PurchasedText");
            buyBundle1UnlockLabel.MakePixelPerfect();
            buyBundle1UnlockLabel.transform.localScale = new Vector3(shopBackground.transform.localScale.y * 0.03f, shopBackground.transform.localScale.y * 0.03f);
            // The text hangs just under the marker, 40% of the marker height below its centre.
            buyBundle1UnlockLabel.transform.position = buyBundle1UnlockSprite.transform.position - new Vector3(0.00f, buyBundle1UnlockSprite.transform.localScale.y * 0.40f + buyBundle1UnlockLabel.transform.localScale.y / 2.00f, 0.0f);
        }
        else
        {
            // For an unordered bundle, the level amount, buy button and price share the right half
            // of the frame.
            UILabel buyBundle1AmountOverview = NGUITools.AddWidget <UILabel>(shopPanel.gameObject);
            buyBundle1AmountOverview.name = m_strStateName + "ShopAmountIndicator1";
            buyBundle1AmountOverview.font = m_fontContent;
            buyBundle1AmountOverview.text = CTextManager.fetch().getText("0005_18Levels");
            buyBundle1AmountOverview.MakePixelPerfect();
            buyBundle1AmountOverview.transform.localScale = new Vector3(shopBackground.transform.localScale.x * 0.04f, shopBackground.transform.localScale.x * 0.04f);
            buyBundle1AmountOverview.transform.position = buyBundle1Background.transform.position + new Vector3(buyBundle1Background.transform.localScale.x * 0.25f, 0.0f, 0.0f) 
                                                                                                   - new Vector3(0.0f, buyBundle1Background.transform.localScale.y * 0.05f, 1.0f);

            UISprite buyBundle1Buy = NGUITools.AddWidget <UISprite>(shopPanel.gameObject);
            buyBundle1Buy.name = m_strStateName + "ShopBuyButton1";
            buyBundle1Buy.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
            buyBundle1Buy.spriteName = "buttons-big-special_purchase2_pacr_juf_01";
            buyBundle1Buy.MakePixelPerfect();
            buyBundle1Buy.transform.localScale = new Vector3(shopBackground.transform.localScale.x * 0.28f, 
                                                             shopBackground.transform.localScale.x * 0.28f / (buyBundle1Buy.transform.localScale.x / buyBundle1Buy.transform.localScale.y));
            // Aligned to the right edge of the frame (0.49 of its width) and to its bottom, two
            // units nearer on z.
            buyBundle1Buy.transform.position = buyBundle1Background.transform.position + new Vector3(buyBundle1Background.transform.localScale.x * 0.49f - buyBundle1Buy.transform.localScale.x / 2.0f, 0.0f, 0.0f) 
                                                                                       - new Vector3(0.0f, buyBundle1Background.transform.localScale.y / 2.0f - buyBundle1Buy.transform.localScale.y * 0.20f, 2.0f);
            UILabel buyBundle1PriceLabel = NGUITools.AddWidget <UILabel>(shopPanel.gameObject);
            buyBundle1PriceLabel.name = m_strStateName + "ShopPriceIndicator1";
            buyBundle1PriceLabel.font = m_fontContent;
            // The price string comes from CUnlockManager as is.
            buyBundle1PriceLabel.text = CUnlockManager.fetch().getBundlePrice(1);
            buyBundle1PriceLabel.color = new Color32(39, 176, 186, 255);
            buyBundle1PriceLabel.MakePixelPerfect();
            buyBundle1PriceLabel.transform.localScale = new Vector3(buyBundle1Buy.transform.localScale.y * 0.35f, buyBundle1Buy.transform.localScale.y * 0.35f);
            buyBundle1PriceLabel.pivot = UIWidget.Pivot.Left;
            // The price starts 10% of the button width left of the button centre.
            buyBundle1PriceLabel.transform.position = buyBundle1Buy.transform.position + new Vector3(buyBundle1Buy.transform.localScale.x * -0.10f, buyBundle1Buy.transform.localScale.y * 0.00f, 0.00f) - new Vector3(0.0f, 0.0f, 1.0f);
        }

        // Bundle 2
        UILabel buyBundle2Header = NGUITools.AddWidget <UILabel>(shopPanel.gameObject);
        buyBundle2Header.name = m_strStateName + "ShopBundleHeader2";
        buyBundle2Header.font = m_fontContent;
        buyBundle2Header.text = CTextManager.fetch().getText("0004_BuyBundleName02");
        buyBundle2Header.color = new Color32( 39, 176, 186, 255);
        buyBundle2Header.MakePixelPerfect();
        buyBundle2Header.transform.localScale = new Vector3(buyBundle2Background.transform.localScale.y * 0.20f, buyBundle2Background.transform.localScale.y * 0.20f, 0.0f);
        buyBundle2Header.transform.position = buyBundle2Background.transform.position + new Vector3(0.0f, buyBundle2Background.transform.localScale.y / 2.0f - buyBundle2Header.transform.localScale.y * 0.70f, 0.0f) - new Vector3(buyBundle2Background.transform.localScale.x / 2.0f - buyBundle2Header.transform.localScale.x / 2.0f * buyBundle2Header.relativeSize.x - buyBundle2Background.transform.localScale.x * 0.02f, 0.0f, 1.0f);

        UISprite buyBundle2Picture = NGUITools.AddWidget <UISprite>(shopPanel.gameObject);
        buyBundle2Picture.name = m_strStateName + "ShopPictures2";
        buyBundle2Picture.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
        buyBundle2Picture.spriteName = "buybundle_symbol-package2_juf_00";
        buyBundle2Picture.MakePixelPerfect();
        buyBundle2Picture.transform.localScale = new Vector3(buyBundle2Background.transform.localScale.y * 0.6f * buyBundle2Picture.transform.localScale.x / buyBundle2Picture.transform.localScale.y, 
                                                             buyBundle2Background.transform.localScale.y * 0.6f, 0.0f);
        buyBundle2Picture.transform.position = buyBundle2Background.transform.position - new Vector3(buyBundle2Background.transform.localScale.x * 0.25f, buyBundle2Background.transform.localScale.y * 0.20f, 0.0f);

        // Bundle 2 follows the same layout rules as bundle 1.
        if (CUnlockManager.fetch().checkBundleOrderStatus(2))
        {

            UISprite buyBundle2UnlockSprite = NGUITools.AddWidget <UISprite>(shopPanel.gameObject);
            buyBundle2UnlockSprite.name = m_strStateName + "ShopUnlockSprite2";
            buyBundle2UnlockSprite.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
            buyBundle2UnlockSprite.spriteName = "buybundle_symbol-purchased_juf_00";
            buyBundle2UnlockSprite.MakePixelPerfect();
            buyBundle2UnlockSprite.transform.localScale = new Vector3(shopBackground.transform.localScale.x * 0.12f,
                                                                       shopBackground.transform.localScale.x * 0.12f / (buyBundle2UnlockSprite.transform.localScale.x / buyBundle2UnlockSprite.transform.localScale.y));
            buyBundle2UnlockSprite.transform.position = buyBundle2Background.transform.position + new Vector3(buyBundle2Background.transform.localScale.x * 0.25f, 0.0f, 0.0f) - new Vector3(0.0f, buyBundle2Background.transform.localScale.y * 0.05f, 1.0f);

            UILabel buyBundle2UnlockLabel = NGUITools.AddWidget <UILabel>(shopPanel.gameObject);
            buyBundle2UnlockLabel.name = m_strStateName + "ShopUnlockLabel2";
            buyBundle2UnlockLabel.font = m_fontContent;
            buyBundle2UnlockLabel.text = CTextManager.fetch().getText("0174_PurchasedText");
            buyBundle2UnlockLabel.MakePixelPerfect();
            buyBundle2UnlockLabel.transform.localScale = new Vector3(shopBackground.transform.localScale.y * 0.03f, shopBackground.transform.localScale.y * 0.03f);
            // This text hangs 48% of the marker height below its centre.
            buyBundle2UnlockLabel.transform.position = buyBundle2UnlockSprite.transform.position - new Vector3(0.00f, buyBundle2UnlockSprite.transform.localScale.y * 0.48f + buyBundle2UnlockLabel.transform.localScale.y / 2.00f, 0.0f);
        }
        else
        {
            UILabel buyBundle2AmountOverview = NGUITools.AddWidget <UILabel>(shopPanel.gameObject);
            buyBundle2AmountOverview.name = m_strStateName + "ShopAmountIndicator2";
            buyBundle2AmountOverview.font = m_fontContent;
            buyBundle2AmountOverview.text = CTextManager.fetch().getText("0005_18Levels");
            buyBundle2AmountOverview.MakePixelPerfect();
            buyBundle2AmountOverview.transform.localScale = new Vector3(shopBackground.transform.localScale.x * 0.04f, shopBackground.transform.localScale.x * 0.04f);
            buyBundle2AmountOverview.transform.position = buyBundle2Background.transform.position + new Vector3(buyBundle2Background.transform.localScale.x * 0.25f, 0.0f, 0.0f) 
                                                                                                   - new Vector3(0.0f, buyBundle2Background.transform.localScale.y * 0.05f, 1.0f);

            UISprite buyBundle2Buy = NGUITools.AddWidget <UISprite>(shopPanel.gameObject);
            buyBundle2Buy.name = m_strStateName + "ShopBuyButton2";
            buyBundle2Buy.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
            buyBundle2Buy.spriteName = "buttons-big-special_purchase2_pacr_juf_01";
            buyBundle2Buy.MakePixelPerfect();
            buyBundle2Buy.transform.localScale = new Vector3(shopBackground.transform.localScale.x * 0.28f, 
                                                             shopBackground.transform.localScale.x * 0.28f / (buyBundle2Buy.transform.localScale.x / buyBundle2Buy.transform.localScale.y));
            buyBundle2Buy.transform.position = buyBundle2Background.transform.position + new Vector3(buyBundle2Background.transform.localScale.x * 0.49f - buyBundle2Buy.transform.localScale.x / 2.0f, 0.0f, 0.0f) 
                                                                                       - new Vector3(0.0f, buyBundle2Background.transform.localScale.y / 2.0f - buyBundle2Buy.transform.localScale.y * 0.20f, 2.0f);

            UILabel buyBundle2PriceLabel = NGUITools.AddWidget <UILabel>(shopPanel.gameObject);
            buyBundle2PriceLabel.name = m_strStateName + "ShopPriceIndicator2";
            buyBundle2PriceLabel.font = m_fontContent;
            buyBundle2PriceLabel.text = CUnlockManager.fetch().getBundlePrice(2);
            buyBundle2PriceLabel.color = new Color32( 39, 176, 186, 255);
            buyBundle2PriceLabel.MakePixelPerfect();
            buyBundle2PriceLabel.transform.localScale = new Vector3(buyBundle2Buy.transform.localScale.y * 0.35f, buyBundle2Buy.transform.localScale.y * 0.35f);
            buyBundle2PriceLabel.pivot = UIWidget.Pivot.Left;
            buyBundle2PriceLabel.transform.position = buyBundle2Buy.transform.position + new Vector3(buyBundle2Buy.transform.localScale.x * -0.10f, buyBundle2Buy.transform.localScale.y * 0.00f, 0.00f) - new Vector3(0.0f, 0.0f, 1.0f);
        }

        // Bundle 3
        UILabel buyBundle3Header = NGUITools.AddWidget <UILabel>(shopPanel.gameObject);
        buyBundle3Header.name = m_strStateName + "ShopBundleHeader3";
        buyBundle3Header.font = m_fontContent;
        buyBundle3Header.text = CTextManager.fetch().getText("0162_BuyBundleName01and02");
        buyBundle3Header.color = new Color32( 39, 176, 186, 255);
        buyBundle3Header.MakePixelPerfect();
        // Header and picture of bundle 3 are sized from bundle 1's frame height.
        buyBundle3Header.transform.localScale = new Vector3(buyBundle1Background.transform.localScale.y * 0.20f, buyBundle1Background.transform.localScale.y * 0.20f, 0.0f);
        buyBundle3Header.transform.position = buyBundle3Background.transform.position + new Vector3(0.0f, buyBundle3Background.transform.localScale.y / 2.0f - buyBundle3Header.transform.localScale.y * 0.70f, 0.0f) - new Vector3(buyBundle3Background.transform.localScale.x / 2.0f - buyBundle3Header.transform.localScale.x / 2.0f * buyBundle3Header.relativeSize.x - buyBundle1Background.transform.localScale.x * 0.02f, 0.0f, 1.0f);

        UISprite buyBundle3Picture = NGUITools.AddWidget <UISprite>(shopPanel.gameObject);
        buyBundle3Picture.name = m_strStateName + "ShopPictures3";
        buyBundle3Picture.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
        buyBundle3Picture.spriteName = "buybundle_symbol-package3_juf_00";
        buyBundle3Picture.MakePixelPerfect();
        buyBundle3Picture.transform.localScale = new Vector3(buyBundle1Background.transform.localScale.y * 0.6f * buyBundle3Picture.transform.localScale.x / buyBundle3Picture.transform.localScale.y, 
                                                             buyBundle1Background.transform.localScale.y * 0.6f, 0.0f);
        // Placed 10% of the frame height down rather than 20%.
        buyBundle3Picture.transform.position = buyBundle3Background.transform.position - new Vector3(buyBundle3Background.transform.localScale.x * 0.25f, buyBundle3Background.transform.localScale.y * 0.1f, 0.0f);

        // If the bundle is already bought addiotional information will be provided
        if (CUnlockManager.fetch().checkBundleOrderStatus(3))
        {
            // Bundle 3 has three states: bought shows purchased text, bundle 1 or 2 bought shows
            // an explanation without a price, and otherwise it shows the amount, buy button and
            // price. input() refuses to order bundle 3 in the first two states.
            UILabel buyBundle3UnlockLabel = NGUITools.AddWidget <UILabel>(shopPanel.gameObject);
            buyBundle3UnlockLabel.name = m_strStateName + "ShopUnlockLabel3";
            buyBundle3UnlockLabel.font = m_fontContent;
            buyBundle3UnlockLabel.text = CTextManager.fetch().getText("0174_PurchasedText");
            buyBundle3UnlockLabel.multiLine = true;
            buyBundle3UnlockLabel.maxLineCount = 3;
            buyBundle3UnlockLabel.lineWidth = Mathf.FloorToInt(shopBackground.transform.localScale.x * 0.30f);
            buyBundle3UnlockLabel.lineHeight = Mathf.FloorToInt(shopBackground.transform.localScale.y * 0.12f);
            buyBundle3UnlockLabel.MakePixelPerfect();
            buyBundle3UnlockLabel.transform.localScale = new Vector3(shopBackground.transform.localScale.y * 0.03f, shopBackground.transform.localScale.y * 0.03f);
            buyBundle3UnlockLabel.transform.position = buyBundle3Background.transform.position + new Vector3(buyBundle3Background.transform.localScale.x * 0.25f, 0.00f, 0.00f) - new Vector3(0.0f, buyBundle3Background.transform.localScale.y * 0.05f, 1.0f);
        }
        else if (CUnlockManager.fetch().checkBundleOrderStatus(2) || CUnlockManager.fetch().checkBundleOrderStatus(1))
        {
            UILabel buyBundle3UnlockLabel = NGUITools.AddWidget <UILabel>(shopPanel.gameObject);
            buyBundle3UnlockLabel.name = m_strStateName + "ShopUnlockLabel3";
            buyBundle3UnlockLabel.font = m_fontContent;
            // The explanation wraps to at most three lines within 30% of the popup width.
            buyBundle3UnlockLabel.text = CTextManager.fetch().getText("0173_AlreadyOwnBundleExplanation");
            buyBundle3UnlockLabel.multiLine = true;
            buyBundle3UnlockLabel.maxLineCount = 3;
            buyBundle3UnlockLabel.lineWidth = Mathf.FloorToInt(shopBackground.transform.localScale.x * 0.30f);
            buyBundle3UnlockLabel.lineHeight = Mathf.FloorToInt(shopBackground.transform.localScale.y * 0.12f);
            buyBundle3UnlockLabel.MakePixelPerfect();
            buyBundle3UnlockLabel.transform.localScale = new Vector3(shopBackground.transform.localScale.y * 0.03f, shopBackground.transform.localScale.y * 0.03f);
            buyBundle3UnlockLabel.transform.position = buyBundle3Background.transform.position + new Vector3(buyBundle3Background.transform.localScale.x * 0.25f, 0.00f, 0.00f) - new Vector3(0.0f, buyBundle3Background.transform.localScale.y * 0.20f, 1.0f);
        }
        else
        {
            // Offered only when no bundle has been ordered yet.
            UILabel buyBundle3AmountOverview = NGUITools.AddWidget <UILabel>(shopPanel.gameObject);
            buyBundle3AmountOverview.name = m_strStateName + "ShopAmountIndicator3";
            buyBundle3AmountOverview.font = m_fontContent;
            buyBundle3AmountOverview.text = CTextManager.fetch().getText("0163_36Levels");
            buyBundle3AmountOverview.MakePixelPerfect();
            buyBundle3AmountOverview.transform.localScale = new Vector3(shopBackground.transform.localScale.x * 0.04f, shopBackground.transform.localScale.x * 0.04f);
            buyBundle3AmountOverview.transform.position = buyBundle3Background.transform.position + new Vector3(buyBundle3Background.transform.localScale.x * 0.25f, 0.0f, 0.0f) 
                                                                                                   - new Vector3(0.0f, buyBundle3Background.transform.localScale.y * 0.05f, 1.0f);

            UISprite buyBundle3Buy = NGUITools.AddWidget <UISprite>(shopPanel.gameObject);
            buyBundle3Buy.name = m_strStateName + "ShopBuyButton3";
            buyBundle3Buy.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
            buyBundle3Buy.spriteName = "buttons-big-special_purchase2_pacr_juf_01";
            buyBundle3Buy.MakePixelPerfect();
            buyBundle3Buy.transform.localScale = new Vector3(shopBackground.transform.localScale.x * 0.28f, 
                                                             shopBackground.transform.localScale.x * 0.28f / (buyBundle3Buy.transform.localScale.x / buyBundle3Buy.transform.localScale.y));
            buyBundle3Buy.transform.position = buyBundle3Background.transform.position + new Vector3(buyBundle3Background.transform.localScale.x * 0.49f - buyBundle3Buy.transform.localScale.x / 2.0f, 0.0f, 0.0f) 
                                                                                       - new Vector3(0.0f, buyBundle3Background.transform.localScale.y / 2.0f - buyBundle3Buy.transform.localScale.y * 0.20f, 2.0f);
            UILabel buyBundle3PriceLabel = NGUITools.AddWidget <UILabel>(shopPanel.gameObject);
            buyBundle3PriceLabel.name = m_strStateName + "ShopPriceIndicator3";
            buyBundle3PriceLabel.font = m_fontContent;
            // The price of the combined bundle comes from CUnlockManager.
            buyBundle3PriceLabel.text = CUnlockManager.fetch().getBundlePrice(3);
            buyBundle3PriceLabel.color = new Color32( 39, 176, 186, 255);
            buyBundle3PriceLabel.MakePixelPerfect();
            buyBundle3PriceLabel.transform.localScale = new Vector3(buyBundle3Buy.transform.localScale.y * 0.35f, buyBundle3Buy.transform.localScale.y * 0.35f);
            buyBundle3PriceLabel.pivot = UIWidget.Pivot.Left;
            buyBundle3PriceLabel.transform.position = buyBundle3Buy.transform.position + new Vector3(buyBundle3Buy.transform.localScale.x * -0.10f, buyBundle3Buy.transform.localScale.y * 0.00f, 0.00f) - new Vector3(0.0f, 0.0f, 1.0f);
        }
        
        // Exit shop
        UISprite exitShop = NGUITools.AddWidget <UISprite>(shopPanel.gameObject);
        // input() matches this name to close the shop.
        exitShop.name = m_strStateName + "ShopExit";
        exitShop.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
        exitShop.spriteName = "button_cancel-small_pacr_juf_00";
        exitShop.MakePixelPerfect();
        exitShop.transform.localScale = new Vector3(shopBackground.transform.localScale.x * 0.13f, shopBackground.transform.localScale.x * 0.13f);
        // The button is placed at the popup's bottom-right corner and moved inward by half its
        // size plus 5% of the popup width in both directions.
        exitShop.transform.position = new Vector3(shopBackground.transform.localScale.x / 2f, shopBackground.transform.localScale.y / -2f, shopBackground.transform.position.z)
            - new Vector3(exitShop.transform.localScale.x / 2.0f + shopBackground.transform.localScale.x * 0.05f, (exitShop.transform.localScale.y / 2.0f + shopBackground.transform.localScale.x * 0.05f) * -1.0f, 1.00f);
        // The only shop collider besides the three frames.
        exitShop.gameObject.AddComponent<BoxCollider>();
	}
	
	/// <summary>
	/// Closes the shop. With bRestart true it restarts this state; with false the state is kept, so
	/// the caller can open a fresh shop or an error popup straight away.
	/// </summary>
	private void endShop(bool bRestart = true)
	{
		// The guard makes repeated calls harmless, so Escape and the response handlers can call
		// this without checking m_bShop themselves.
		if (m_bShop)
		{
            // A close is reported only when a shop was actually open.
            CTrackingManager.fetch().sendShopCloseEvent();

			m_bShop = false;
	        // DestroyImmediate removes the popup in the same frame, before a possible startShop
	        // builds its replacement.
	        UnityEngine.Object.DestroyImmediate(m_goShop);
	        m_goShop = null;
			
			// Switching to this state's own name restarts the screen, so the pack grid reflects
			// any purchase made in the shop. Without bRestart this state stays, so a store answer
			// can still show on it.
			if (bRestart)
			{
				// Restarting rebuilds the grid from current unlock data.
				CStateManager.fetch().switchState(m_strStateName);
			}
		}
    }

    /// <summary>
    /// Public entry that opens the shop with a delay. update() checks isStoreAvailable each frame
    /// for up to c_fShopCallTimerMax seconds and then opens the shop or a connection error;
    /// updateGUI dims the screen meanwhile.
    /// </summary>
    public void callShop()
    {
        // Read at the top of update(), which returns early while this flag is set.
        m_bShopCall = true;
    }
	
	// OPTIONS
	private void startOptions()
	{
        // Set first so that input() routes releases to the option buttons.
        m_bOptions = true;
        // Opening the options is reported to tracking with the PackView screen id.
        CTrackingManager.fetch().sendSoundMenuEnterEvent(CTrackingManager.Screen.PackView);

		m_goOptions = new GameObject();
		// Under the root, so it is destroyed with the screen if still open.
		m_goOptions.transform.parent = m_goInterfaceRoot.transform;
		m_goOptions.name = m_strStateName + "OptionsRoot";
		
        UIPanel optionsPanel = NGUITools.AddChild <UIPanel>(m_goOptions);
        optionsPanel.name = m_strStateName + "OptionsPanel";

        UISprite optionsOverlay = NGUITools.AddWidget<UISprite>(optionsPanel.gameObject);
        optionsOverlay.name = m_strStateName + "OptionsOverlay";
        optionsOverlay.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.background00);
		optionsOverlay.spriteName = "overlay";
        optionsOverlay.MakePixelPerfect();
        optionsOverlay.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.x,
                                                          CStateManager.fetch().m_v2EditorResolution.y);
        // Full-screen dimming at z -5, as in the other popups.
        optionsOverlay.transform.position = new Vector3(0.0f, 0.0f, -5.0f);

        UISprite optionsDial = NGUITools.AddWidget <UISprite>(optionsPanel.gameObject);
        optionsDial.name = m_strStateName + "OptionsBackground";
		optionsDial.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.background00);
		optionsDial.spriteName = "popup-2_pacr_juf_00";
        optionsDial.MakePixelPerfect();
        // The dialog is 90% of the width wide, with the height from the sprite.
        optionsDial.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.x * 0.90f,
                                                       CStateManager.fetch().m_v2EditorResolution.x * 0.90f * optionsDial.transform.localScale.y / optionsDial.transform.localScale.x);
        optionsDial.transform.position = new Vector3(0.0f, 0.0f, -6.0f);
		
		UILabel Header = NGUITools.AddWidget <UILabel>(optionsPanel.gameObject);
		Header.name = m_strStateName + "OptionsHeader";
		Header.font = m_fontHeader;
		Header.text = CTextManager.fetch().getText("0145_OptionsHeader");
        Header.MakePixelPerfect();
        Header.transform.localScale = new Vector3(optionsDial.transform.localScale.y * 0.08f, optionsDial.transform.localScale.y * 0.08f);
        // The header sits 37% of the dialog height above its centre.
        Header.transform.position = optionsDial.transform.position + new Vector3(0.0f, optionsDial.transform.localScale.y * 0.37f, -1.0f);

        // SoundButton 
        UISprite optionsMusicIcon = NGUITools.AddWidget <UISprite>(optionsPanel.gameObject);
        // input() matches this name and also looks up the label name below to update its text on
        // toggle.
        optionsMusicIcon.name = m_strStateName + "OptionsMusicIcon";
        optionsMusicIcon.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
        // The icon reflects the current mute state when the popup opens.
        if (CSoundManager.fetch().MuteMusic)
        {
            optionsMusicIcon.spriteName = "button_music-off_pacr_juf_00";
        }
        else
        {
            optionsMusicIcon.spriteName = "button_music-on_pacr_juf_00";
        }
        
        optionsMusicIcon.MakePixelPerfect();
        optionsMusicIcon.transform.localScale = new Vector3(optionsDial.transform.localScale.x * 0.20f, optionsDial.transform.localScale.x * 0.20f);
        // Placed 30% of the dialog width left and 25% of its height below the header.
        optionsMusicIcon.transform.position = Header.transform.position - new Vector3(optionsDial.transform.localScale.x * 0.30f, optionsDial.transform.localScale.y * 0.25f, 0.0f);
        // The collider size is in local units and the sprite's scale is its size, so the collider
        // covers 60% of the icon in each direction.
        optionsMusicIcon.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
		
		// SFXButton 
		UISprite optionsSoundIcon = NGUITools.AddWidget <UISprite>(optionsPanel.gameObject);
		optionsSoundIcon.name = m_strStateName + "OptionsSoundIcon";
		optionsSoundIcon.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
        if (CSoundManager.fetch().MuteSFX)
        {
		    optionsSoundIcon.spriteName = "button_sound-off_pacr_juf_00";
        }
        else
        {
		    optionsSoundIcon.spriteName = "button_sound-on_pacr_juf_00";
        }
		
        optionsSoundIcon.MakePixelPerfect();
        optionsSoundIcon.transform.localScale = new Vector3(optionsDial.transform.localScale.x * 0.20f, optionsDial.transform.localScale.x * 0.20f);
        // The sound icon sits 18% of the dialog height below the music icon.
        optionsSoundIcon.transform.position = optionsMusicIcon.transform.position - new Vector3(0.0f, optionsDial.transform.localScale.y * 0.18f, 0.0f);
		optionsSoundIcon.gameObject.AddComponent <BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
		
		// Music
		UILabel musicLabel = NGUITools.AddWidget <UILabel>(optionsPanel.gameObject);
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
        musicLabel.transform.localScale = new Vector3(optionsDial.transform.localScale.y * 0.06f, optionsDial.transform.localScale.y * 0.06f);
        // The label starts 10% of the dialog width right of the icon, offset by half its own
        // rendered width before its pivot is switched to Left.
        musicLabel.transform.position = optionsMusicIcon.transform.position + new Vector3(optionsDial.transform.localScale.x * 0.1f + musicLabel.relativeSize.x * musicLabel.transform.localScale.x / 2.0f, 0.0f, 0.0f);
        // Left pivot keeps the text anchored when input() changes it.
        musicLabel.pivot = UIWidget.Pivot.Left;
		
		// Sound
		UILabel soundLabel = NGUITools.AddWidget <UILabel>(optionsPanel.gameObject);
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
        soundLabel.transform.localScale = new Vector3(optionsDial.transform.localScale.y * 0.06f, optionsDial.transform.localScale.y * 0.06f);
        soundLabel.transform.position = optionsSoundIcon.transform.position + new Vector3(optionsDial.transform.localScale.x * 0.1f + soundLabel.relativeSize.x * soundLabel.transform.localScale.x / 2.0f, 0.0f, 0.0f);
        soundLabel.pivot = UIWidget.Pivot.Left;
		
		// okay
		UISprite optionsOkay = NGUITools.AddWidget <UISprite>(optionsPanel.gameObject);
		// A release on this button closes the options through endOptions.
		optionsOkay.name = m_strStateName + "OptionsConfirm";
		optionsOkay.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
		optionsOkay.spriteName = "button_confirm_pacr_juf_00";
		optionsOkay.MakePixelPerfect();
        optionsOkay.transform.localScale = new Vector3(optionsDial.transform.localScale.x * 0.145f, optionsDial.transform.localScale.x * 0.145f);
        // Bottom-right of the dialog: moved right by half the width, down by half the height, then
        // up by 13.8% of the height and left by 18% of the width.
        optionsOkay.transform.position = new Vector3(optionsDial.transform.localScale.x / 2, optionsDial.transform.localScale.y * -0.50f, optionsSoundIcon.transform.position.z) 
                                       + new Vector3(0.0f, optionsDial.transform.localScale.y * 0.138f, 0.0f)
                                       - new Vector3(optionsDial.transform.localScale.x * 0.18f, 0.0f, 0.0f);
        // The options panel has four colliders: the two icons, this button and none on the dialog
        // itself.
        optionsOkay.gameObject.AddComponent <BoxCollider>();
    }
	
    /// <summary>
    /// Closes the options popup; the guard makes a second call do nothing.
    /// </summary>
    private void endOptions()
    {
        if (m_bOptions)
        {
            m_bOptions = false;
            // A close is reported only when the popup was open.
            CTrackingManager.fetch().sendSoundMenuCloseEvent(CTrackingManager.Screen.PackView);
            UnityEngine.Object.DestroyImmediate(m_goOptions);
            m_goOptions = null;
        }
    }

    // CONFIRMATION
    private void startNotification(NotificationType type, int packID = 1)
    {
        // packID matters only for unlock_package, whose text names that pack; every other call
        // relies on the default.
        m_bNotification = true;

		// Create the containers
        m_goNotification = new GameObject();
		m_goNotification.transform.parent = m_goInterfaceRoot.transform;
        // The root name includes the notification type.
        m_goNotification.name = m_strStateName + "NotficationType" + type.ToString() + "Root";

        // create global overlay
        UISprite overlayNotificationBackground = NGUITools.AddChild <UISprite>(m_goNotification);
        overlayNotificationBackground.name = m_strStateName + "NotificationOverlay";
        overlayNotificationBackground.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.background00);
        overlayNotificationBackground.spriteName = "overlay";
        overlayNotificationBackground.MakePixelPerfect();
        overlayNotificationBackground.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.x, CStateManager.fetch().m_v2EditorResolution.y);
        // Full-screen dimming at z -5.
        overlayNotificationBackground.transform.position = new Vector3(0.0f, 0.0f, -5.0f);

        UISprite notificationBackground = NGUITools.AddChild <UISprite>(m_goNotification);
        notificationBackground.name = m_strStateName + "NotificationBackground";
		notificationBackground.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.background00);
		notificationBackground.spriteName = "popup-2_pacr_juf_00";
		notificationBackground.MakePixelPerfect();
        // The popup is 90% of the width wide, with the height from the sprite's aspect ratio.
        notificationBackground.transform.localScale = new Vector3(CStateManager.fetch().m_v2EditorResolution.x * 0.9f, CStateManager.fetch().m_v2EditorResolution.x* 0.9f * notificationBackground.transform.localScale.y / notificationBackground.transform.localScale.x, 0.0f);
		notificationBackground.transform.position = new Vector3(0.0f, 0.0f, -6.0f);

        // The header, text and any buttons are added under this panel.
        UIPanel notificationPanel = NGUITools.AddChild <UIPanel>(m_goNotification);
        notificationPanel.name = m_strStateName + "NotificationPanel";

		UILabel notificationHeader = NGUITools.AddChild <UILabel>(notificationPanel.gameObject);
		notificationHeader.name = m_strStateName + "NotificationHeader";
		notificationHeader.font = m_fontHeader;

        UILabel notificationText = NGUITools.AddChild <UILabel>(notificationPanel.gameObject);
        notificationText.name = m_strStateName + "NotificationContent";
        notificationText.font = m_fontContent;
		notificationText.multiLine = true;
		notificationText.maxLineCount = 6;
		// The text wraps within 65% of the popup width, at most six lines unless a case changes
		// it.
		notificationText.lineWidth = Mathf.FloorToInt(notificationBackground.transform.localScale.x * 0.65f);

        // When true, the shared tail scales the text; unlock_social scales its own text and clears
        // it.
        bool bCenterText = true;
        // When true, the shared tail places the text above centre; error_connection places its own
        // text lower, under the pictogram, and clears it.
        bool bAlignText = true;
		switch (type)
		{
	        
		    // Sets the text and adds a pictogram above centre, then continues to error_empty for
		    // the header and confirm button.
		    case NotificationType.error_connection:
				notificationText.text = CTextManager.fetch().getText("0180_GeneralConnectionErrorMessage");
		        UISprite notificationErrorPicto = NGUITools.AddChild <UISprite>(notificationPanel.gameObject);
		        notificationErrorPicto.name = m_strStateName + "NotificationPicto";
		        notificationErrorPicto.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
				notificationErrorPicto.spriteName = "symbol_error_06";
		        notificationErrorPicto.MakePixelPerfect();
		        notificationErrorPicto.transform.localScale = new Vector3(notificationBackground.transform.localScale.x * 0.25f, notificationBackground.transform.localScale.x * 0.25f);
		        notificationErrorPicto.transform.position = notificationBackground.transform.position + new Vector3(0.0f, notificationBackground.transform.localScale.y * 0.17f, 0.0f) 
                                                                                                      - new Vector3(0.0f, 0.0f, 1.0f);
                // The text sits 10% of the popup height below centre, under the pictogram.
                notificationText.transform.position = notificationBackground.transform.position + new Vector3(0.0f, notificationBackground.transform.localScale.y * -0.10f, 0.0f) 
                                                                                                 - new Vector3(0.0f, 0.0f, 1.0f);
                bAlignText = false;
				// C# has no implicit fall-through, so goto passes control to the shared error
				// tail.
				goto case NotificationType.error_empty;

        	case NotificationType.error_billing:
				// The billing error needs only its text; the header and button come from
				// error_empty.
				notificationText.text = CTextManager.fetch().getText("0160_PaymentSettingsError");
				goto case NotificationType.error_empty;
			
	        case NotificationType.error_empty:
				// Every error popup reaches this case and gets the error header and a single
				// confirm button.
				notificationHeader.text = CTextManager.fetch().getText("0178_ErrorHeader");
		        UISprite notificationConfirm = NGUITools.AddChild<UISprite>(notificationPanel.gameObject);
		        notificationConfirm.name = m_strStateName + "NotificationConfirm";
		        notificationConfirm.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
		        notificationConfirm.spriteName = "button_confirm_pacr_juf_00";
		        notificationConfirm.MakePixelPerfect();
		        notificationConfirm.transform.localScale = new Vector3(notificationBackground.transform.localScale.x * 0.17f, notificationBackground.transform.localScale.x * 0.17f);
		        // The confirm button goes to the bottom-right corner, moved inward by half its
		        // size plus 5% of the width horizontally and 8% of the width vertically. The
		        // unlock popups reuse this placement.
		        notificationConfirm.transform.position = new Vector3(notificationBackground.transform.localScale.x / 2, notificationBackground.transform.localScale.y / -2.0f, notificationBackground.transform.position.z) 
		            - new Vector3(notificationConfirm.transform.localScale.x / 2.0f + notificationBackground.transform.localScale.x * 0.05f, (notificationConfirm.transform.localScale.y / 2.0f + notificationBackground.transform.localScale.x * 0.08f) * -1.0f, 1.00f);
				notificationConfirm.gameObject.AddComponent <BoxCollider>();

	            // break ends the error chain; the header and text are positioned after the switch.
	            break;
	
	        case NotificationType.unlock_rate:
				// Offers a rate button that opens the store page and grants the bonus, and a
				// cancel button.
				notificationHeader.text = CTextManager.fetch().getText("0137_UnlockablePopUpHeader");
				notificationText.text = CTextManager.fetch().getText("0132_RateUnlockDescription");

		        UISprite notificationRatingPicto = NGUITools.AddWidget <UISprite>(notificationPanel.gameObject);
		        notificationRatingPicto.name = m_strStateName + "NotificationContentSymbol";
		        notificationRatingPicto.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);		
		        notificationRatingPicto.spriteName = "pack-locked-popup_symbol_rate-unlock_pacr_juf_00";
		        notificationRatingPicto.MakePixelPerfect();

		        // The pictogram is 10% of the popup height tall.
		        notificationRatingPicto.transform.localScale = new Vector3(notificationBackground.transform.localScale.y * 0.1f * (notificationRatingPicto.transform.localScale.x / notificationRatingPicto.transform.localScale.y),
			                                                               notificationBackground.transform.localScale.y * 0.1f);
		        // Sits 1.5 of its own heights below the popup centre.
		        notificationRatingPicto.transform.position = notificationBackground.transform.position - new Vector3(0.0f, notificationRatingPicto.transform.localScale.y * 1.5f, 1.0f);

		        UISprite notificationRateApp = NGUITools.AddWidget <UISprite>(notificationPanel.gameObject);
		        notificationRateApp.name = m_strStateName + "NotificationRate";
		        notificationRateApp.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
		        notificationRateApp.spriteName = "button-big_rate-app_pacr_juf_01";
		        notificationRateApp.MakePixelPerfect();
		        // The rate button uses the same size and corner as a confirm button, so input()
		        // tells them apart by name.
		        notificationRateApp.transform.localScale = new Vector3(notificationBackground.transform.localScale.x * 0.17f, notificationBackground.transform.localScale.x * 0.17f);
		        notificationRateApp.transform.position = new Vector3(notificationBackground.transform.localScale.x / 2, notificationBackground.transform.localScale.y / -2.0f, notificationBackground.transform.position.z) 
		            - new Vector3(notificationRateApp.transform.localScale.x / 2.0f + notificationBackground.transform.localScale.x * 0.05f, (notificationRateApp.transform.localScale.y / 2.0f + notificationBackground.transform.localScale.x * 0.08f) * -1.0f, 1.00f);
				notificationRateApp.gameObject.AddComponent <BoxCollider>();

		        // Cancel sits at the bottom-left corner, moved inward by half its size plus 10%
		        // and 12% of the width. No MakePixelPerfect call is made for it.
		        UISprite notificationRateCancel = NGUITools.AddWidget <UISprite>(notificationPanel.gameObject);
		        notificationRateCancel.name = m_strStateName + "NotificationCancel";
		        notificationRateCancel.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
		        notificationRateCancel.spriteName = "button_cancel-small_pacr_juf_00";
		        notificationRateCancel.transform.localScale = new Vector3(notificationBackground.transform.localScale.x * 0.1f, notificationBackground.transform.localScale.x * 0.1f);
		        notificationRateCancel.transform.position = new Vector3(notificationBackground.transform.localScale.x / -2, notificationBackground.transform.localScale.y / -2.0f, notificationBackground.transform.position.z) 
		            - new Vector3(0.0f, 0.0f, 1.00f)
		                + new Vector3(notificationRateCancel.transform.localScale.x / 2.0f + notificationBackground.transform.localScale.x * 0.1f, 
		                            (notificationRateCancel.transform.localScale.y / 2.0f + notificationBackground.transform.localScale.x * 0.12f), 0.00f);
                notificationRateCancel.gameObject.AddComponent<BoxCollider>();
                break;
        
	        case NotificationType.unlock_social:
				// Offers a Facebook button and a cancel button.
				notificationHeader.text = CTextManager.fetch().getText("0137_UnlockablePopUpHeader");
				// The localized text contains <br> tags, which are turned into newlines for the
				// label.
				notificationText.text = CTextManager.fetch().getText("0116_FacebookUnlockDescription").Replace("<br>", "\n");

                UISprite notificationFacebookPicto = NGUITools.AddWidget <UISprite>(notificationPanel.gameObject);
                notificationFacebookPicto.name = m_strStateName + "NotificationContentSymbol";
                notificationFacebookPicto.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
                notificationFacebookPicto.spriteName = "pack-locked-popup_symbol_fb-unlock_pacr_juf_01";
                notificationFacebookPicto.MakePixelPerfect();

                notificationFacebookPicto.transform.localScale = new Vector3(notificationBackground.transform.localScale.y * 0.1f * (notificationFacebookPicto.transform.localScale.x / notificationFacebookPicto.transform.localScale.y),
                                                                          notificationBackground.transform.localScale.y * 0.1f);
                notificationFacebookPicto.transform.position = notificationBackground.transform.position - new Vector3(0.0f, notificationFacebookPicto.transform.localScale.y * 1.5f, 1.0f);

                UISprite notificationSocialFacebook = NGUITools.AddWidget <UISprite>(notificationPanel.gameObject);
                notificationSocialFacebook.name = m_strStateName + "NotificationFacebook";
                notificationSocialFacebook.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
                // input() matches NotificationFacebook to unlock directly or to start a login.
                notificationSocialFacebook.spriteName = "button-big_fb_pacr_juf_02";
                notificationSocialFacebook.MakePixelPerfect();
                notificationSocialFacebook.transform.localScale = new Vector3(notificationBackground.transform.localScale.x * 0.17f, notificationBackground.transform.localScale.x * 0.17f);
                notificationSocialFacebook.transform.position = new Vector3(notificationBackground.transform.localScale.x / 2, notificationBackground.transform.localScale.y / -2.0f, notificationBackground.transform.position.z)
                    - new Vector3(notificationSocialFacebook.transform.localScale.x / 2.0f + notificationBackground.transform.localScale.x * 0.05f, (notificationSocialFacebook.transform.localScale.y / 2.0f + notificationBackground.transform.localScale.x * 0.08f) * -1.0f, 1.00f);
                notificationSocialFacebook.gameObject.AddComponent <BoxCollider>();

                UISprite notificationSocialCancel = NGUITools.AddWidget <UISprite>(notificationPanel.gameObject);
                notificationSocialCancel.name = m_strStateName + "NotificationCancel";
                notificationSocialCancel.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
                notificationSocialCancel.spriteName = "button_cancel-small_pacr_juf_00";
                notificationSocialCancel.transform.localScale = new Vector3(notificationBackground.transform.localScale.x * 0.1f, notificationBackground.transform.localScale.x * 0.1f);
                notificationSocialCancel.transform.position = new Vector3(notificationBackground.transform.localScale.x / -2, notificationBackground.transform.localScale.y / -2.0f, notificationBackground.transform.position.z)
                    - new Vector3(0.0f, 0.0f, 1.00f)
                        + new Vector3(notificationSocialCancel.transform.localScale.x / 2.0f + notificationBackground.transform.localScale.x * 0.1f,
                                    (notificationSocialCancel.transform.localScale.y / 2.0f + notificationBackground.transform.localScale.x * 0.12f), 0.00f);
                notificationSocialCancel.gameObject.AddComponent<BoxCollider>();

                // so that the scrolling notification text displays correctly
                notificationText.maxLineCount = 7;
                // The text is scaled here, before the shared tail, which skips scaling because
                // bCenterText is false.
                notificationText.MakePixelPerfect();
                notificationText.transform.localScale = new Vector3(notificationBackground.transform.localScale.x * 0.05f, notificationBackground.transform.localScale.x * 0.05f);
                bCenterText = false;
                // The text keeps the shared tail's position above centre.
                break;

	        case NotificationType.unlock_code:
                // Set before the popup is built, so that updateGUI starts drawing the text field.
                m_bInput = true;
				notificationHeader.text = CTextManager.fetch().getText("0137_UnlockablePopUpHeader");
                notificationText.text = CTextManager.fetch().getText("0007_CodeUnlockDescription");

                UISprite notificationCodePicto = NGUITools.AddChild <UISprite>(notificationPanel.gameObject);
                notificationCodePicto.name = m_strStateName + "NotificationContentSymbol";
                notificationCodePicto.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
                notificationCodePicto.spriteName = "pack-locked-popup_code-editline_pacr_juf_00";
                notificationCodePicto.MakePixelPerfect();
                notificationCodePicto.transform.localScale = new Vector3(notificationBackground.transform.localScale.y * 0.08f * (notificationCodePicto.transform.localScale.x / notificationCodePicto.transform.localScale.y),
                                                                         notificationBackground.transform.localScale.y * 0.08f);
                notificationCodePicto.transform.position = notificationBackground.transform.position - new Vector3(0.0f, notificationCodePicto.transform.localScale.y * 1.5f, 1.0f);
                // The field needs a collider so that the first press on it clears the prompt.
                notificationCodePicto.gameObject.AddComponent <BoxCollider>();

                // Kept so that updateGUI can place the text field over this sprite.
                m_goFieldGraphic = notificationCodePicto.gameObject;

                UISprite notificationCodeCheck = NGUITools.AddChild <UISprite>(notificationPanel.gameObject);
                notificationCodeCheck.name = m_strStateName + "NotificationCheck";
                notificationCodeCheck.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
                notificationCodeCheck.spriteName = "pack-locked-popup_code-invalid_pacr_juf_00";
                notificationCodeCheck.MakePixelPerfect();
                notificationCodeCheck.transform.localScale = new Vector3(notificationCodePicto.transform.localScale.y * 0.65f * (notificationCodeCheck.transform.localScale.x / notificationCodeCheck.transform.localScale.y),
                                                                         notificationCodePicto.transform.localScale.y * 0.65f);
                // Placed inside the right end of the field, one unit nearer on z.
                notificationCodeCheck.transform.position = notificationCodePicto.transform.position + new Vector3(notificationCodePicto.transform.localScale.x / 2.0f - notificationCodeCheck.transform.localScale.x * 0.85f, 0.0f, 0.0f) - new Vector3(0.0f, 0.0f, 1.0f);
                // Hidden until a submitted code is rejected.
                notificationCodeCheck.alpha = 0.0f;
                m_uiCheckGraphic = notificationCodeCheck;

                UILabel notificationCodeCheckLabel = NGUITools.AddChild <UILabel>(notificationPanel.gameObject);
                notificationCodeCheckLabel.name = m_strStateName + "NotificationCheckLabel";
                notificationCodeCheckLabel.font = m_fontContent;
                notificationCodeCheckLabel.text = CTextManager.fetch().getText("0140_CodeInvalidMessage");
                notificationCodeCheckLabel.MakePixelPerfect();
                // The message is 8% of the field width in size, with the height from its aspect
                // ratio.
                notificationCodeCheckLabel.transform.localScale = new Vector3(notificationCodePicto.transform.localScale.x * 0.08f, notificationCodePicto.transform.localScale.x * 0.08f / (notificationCodeCheckLabel.transform.localScale.x / notificationCodeCheckLabel.transform.localScale.y));
                // The message sits right-aligned above the field.
                notificationCodeCheckLabel.transform.position = notificationCodePicto.transform.position + new Vector3(notificationCodePicto.transform.localScale.x / 2.0f - notificationCodeCheckLabel.transform.localScale.x / 2.0f * notificationCodeCheckLabel.relativeSize.x, notificationCodePicto.transform.localScale.y * 0.8f + notificationCodeCheckLabel.transform.localScale.y / 2.0f) - new Vector3(0.0f, 0.0f, 1.0f);
                // Hidden together with the marker.
                notificationCodeCheckLabel.alpha = 0.0f;
                m_uiCheckLabel = notificationCodeCheckLabel;

                UISprite notificationCodeConfirm = NGUITools.AddChild <UISprite>(notificationPanel.gameObject);
                notificationCodeConfirm.name = m_strStateName + "NotificationConfirm";
                notificationCodeConfirm.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
                notificationCodeConfirm.spriteName = "button_confirm_pacr_juf_00";
                notificationCodeConfirm.MakePixelPerfect();
                notificationCodeConfirm.transform.localScale = new Vector3(notificationBackground.transform.localScale.x * 0.17f, notificationBackground.transform.localScale.x * 0.17f);
                notificationCodeConfirm.transform.position = new Vector3(notificationBackground.transform.localScale.x / 2, notificationBackground.transform.localScale.y / -2.0f, notificationBackground.transform.position.z) 
                    - new Vector3(notificationCodeConfirm.transform.localScale.x / 2.0f + notificationBackground.transform.localScale.x * 0.05f, (notificationCodeConfirm.transform.localScale.y / 2.0f + notificationBackground.transform.localScale.x * 0.08f) * -1.0f, 1.00f);
                // In code mode, confirm submits m_strInput instead of closing the popup.
                notificationCodeConfirm.gameObject.AddComponent <BoxCollider>();

                UISprite notificationCodeCancel = NGUITools.AddChild <UISprite>(notificationPanel.gameObject);
                notificationCodeCancel.name = m_strStateName + "NotificationCancel";
                notificationCodeCancel.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
                notificationCodeCancel.spriteName = "button_cancel-small_pacr_juf_00";
                notificationCodeCancel.transform.localScale = new Vector3(notificationBackground.transform.localScale.x * 0.1f, notificationBackground.transform.localScale.x * 0.1f);
                notificationCodeCancel.transform.position = new Vector3(notificationBackground.transform.localScale.x / -2, notificationBackground.transform.localScale.y / -2.0f, notificationBackground.transform.position.z) 
                    - new Vector3(0.0f, 0.0f, 1.00f)
                    + new Vector3(notificationCodeCancel.transform.localScale.x / 2.0f + notificationBackground.transform.localScale.x * 0.1f,
                                (notificationCodeCancel.transform.localScale.y / 2.0f + notificationBackground.transform.localScale.x * 0.12f), 0.00f);
                // Cancel closes the popup without submitting.
                notificationCodeCancel.gameObject.AddComponent<BoxCollider>();

                // The prompt is also the value compared in input() when deciding whether to clear
                // the field.
                m_strInput = CTextManager.fetch().getText("0139_EnterCodeRequest");
                break;

			case NotificationType.unlock_bonuspack:
				// Only explains how to unlock the bonus pack; confirm closes it.
				notificationHeader.text = CTextManager.fetch().getText("0136_LockedPopUpHeader");
				notificationText.text = CTextManager.fetch().getText("0133_Packages3StarsUnlockDescription");

                UISprite notificationBonusPicto = NGUITools.AddWidget <UISprite>(notificationPanel.gameObject);
                notificationBonusPicto.name = m_strStateName + "NotificationContentSymbol";
                notificationBonusPicto.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
                notificationBonusPicto.spriteName = "pack-locked-popup_symbol_pack-3stars-unlock_pacr_juf_00";
                notificationBonusPicto.MakePixelPerfect();

                notificationBonusPicto.transform.localScale = new Vector3(notificationBackground.transform.localScale.y * 0.1f * (notificationBonusPicto.transform.localScale.x / notificationBonusPicto.transform.localScale.y),
                                                                          notificationBackground.transform.localScale.y * 0.1f);
                notificationBonusPicto.transform.position = notificationBackground.transform.position - new Vector3(0.0f, notificationBonusPicto.transform.localScale.y * 1.5f, 1.0f);

                UISprite notificationBonusConfirm = NGUITools.AddWidget <UISprite>(notificationPanel.gameObject);
                notificationBonusConfirm.name = m_strStateName + "NotificationConfirm";
                notificationBonusConfirm.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
                notificationBonusConfirm.spriteName = "button_confirm_pacr_juf_00";
                notificationBonusConfirm.MakePixelPerfect();
                notificationBonusConfirm.transform.localScale = new Vector3(notificationBackground.transform.localScale.x * 0.17f, notificationBackground.transform.localScale.x * 0.17f);
                notificationBonusConfirm.transform.position = new Vector3(notificationBackground.transform.localScale.x / 2, notificationBackground.transform.localScale.y / -2.0f, notificationBackground.transform.position.z)
                    - new Vector3(notificationBonusConfirm.transform.localScale.x / 2.0f + notificationBackground.transform.localScale.x * 0.05f, (notificationBonusConfirm.transform.localScale.y / 2.0f + notificationBackground.transform.localScale.x * 0.08f) * -1.0f, 1.00f);
                notificationBonusConfirm.gameObject.AddComponent <BoxCollider>();
				break;
				
			case NotificationType.unlock_package:
				// Only explains which pack must be completed; confirm closes it.
				notificationHeader.text = CTextManager.fetch().getText("0136_LockedPopUpHeader");
				notificationText.text = CTextManager.fetch().getText("0134_PackageCompleteDescription");
                // The placeholder is replaced by the localized name of pack packID; a tap on
                // locked tile 2, for example, names pack 1.
                notificationText.text = notificationText.text.Replace("[Package Name]", CTextManager.fetch().getText(CDataManager.fetch().getPackName(packID)));
				
                UISprite notificationCompletePicto = NGUITools.AddWidget<UISprite>(notificationPanel.gameObject);
                notificationCompletePicto.name = m_strStateName + "NotificationContentSymbol";
                notificationCompletePicto.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.elements00);
                notificationCompletePicto.spriteName = "pack-locked-popup_symbol_pack-complete-unlock_pacr_juf_00";
                notificationCompletePicto.MakePixelPerfect();

                notificationCompletePicto.transform.localScale = new Vector3(notificationBackground.transform.localScale.y * 0.1f * (notificationCompletePicto.transform.localScale.x / notificationCompletePicto.transform.localScale.y),
                                                                             notificationBackground.transform.localScale.y * 0.1f);
                notificationCompletePicto.transform.position = notificationBackground.transform.position - new Vector3(0.0f, notificationCompletePicto.transform.localScale.y * 1.5f, 1.0f);

                UISprite notificationCompleteConfirm = NGUITools.AddWidget<UISprite>(notificationPanel.gameObject);
                notificationCompleteConfirm.name = m_strStateName + "NotificationConfirm";
                notificationCompleteConfirm.atlas = CGUIAtlasManager.fetch().get(CGUIAtlasManager.AtlasID.buttons00);
                notificationCompleteConfirm.spriteName = "button_confirm_pacr_juf_00";
                notificationCompleteConfirm.MakePixelPerfect();
                notificationCompleteConfirm.transform.localScale = new Vector3(notificationBackground.transform.localScale.x * 0.17f, notificationBackground.transform.localScale.x * 0.17f);
                notificationCompleteConfirm.transform.position = new Vector3(notificationBackground.transform.localScale.x / 2, notificationBackground.transform.localScale.y / -2.0f, notificationBackground.transform.position.z) 
					- new Vector3(notificationCompleteConfirm.transform.localScale.x / 2.0f + notificationBackground.transform.localScale.x * 0.05f, (notificationCompleteConfirm.transform.localScale.y / 2.0f + notificationBackground.transform.localScale.x * 0.08f) * -1.0f, 1.00f);
                notificationCompleteConfirm.gameObject.AddComponent <BoxCollider>();
				break;
				
	        // A value without a case, such as plain error, gets only the overlay, background and
	        // empty header and text; no button is added.
	        default:
	            break;
		}

		// Position the header and the text
		notificationHeader.MakePixelPerfect();
		// The header is 4.2% of the popup height tall.
		notificationHeader.transform.localScale = new Vector3(notificationBackground.transform.localScale.y * 0.042f, notificationBackground.transform.localScale.y * 0.042f);
		// Centred horizontally and placed 39% of the popup height above centre, one unit nearer
		// than the background.
		notificationHeader.transform.position = new Vector3(0.0f, notificationBackground.transform.localScale.y * 0.39f, notificationBackground.transform.position.z - 1.0f);

		// The text is 5% of the popup width tall, unless the case scaled it itself.
		if (bCenterText)
		{
			notificationText.MakePixelPerfect();
			notificationText.transform.localScale = new Vector3(notificationBackground.transform.localScale.x * 0.05f, notificationBackground.transform.localScale.x * 0.05f);
		}

        // The text sits 13% of the popup height above centre, unless the case placed it itself.
        if (bAlignText)
        {
            notificationText.transform.position = notificationBackground.transform.position + new Vector3(0.0f, notificationBackground.transform.localScale.y * 0.13f, 0.0f) - new Vector3(0.0f, 0.0f, 1.0f);
        }

        // The pivot is set after positioning, for every notification type.
        notificationText.pivot = UIWidget.Pivot.Left;
    }
    
	/// <summary>
	/// Closes the current notification; the guard makes a second call do nothing.
	/// </summary>
	private void endNotification()
    {
		if (m_bNotification)
		{
            m_bNotification = false;
            // Cleared so that updateGUI stops drawing the code field.
            m_bInput = false;

	        // DestroyImmediate removes the popup in this frame, so a following switchState or
	        // startNotification starts clean.
	        UnityEngine.Object.DestroyImmediate(m_goNotification);
	        m_goNotification = null;
		}
    }

	// UPDATE
    public void update(float dt)
    {
        // Refreshed every frame, so bundle data becomes available as soon as CUnlockManager has
        // it.
        CUnlockManager.fetch().updateBuyBundleStatus();

        // One-time rebuild on the first frame in which unlock setup is complete.
        if (CUnlockManager.fetch().SetupComplete && !m_bConnectionChecked)
        {
            // Capture old positions to come back there after flipping the levelpacks
            Vector3 v3LocationStandard = m_goStandartUI.transform.localPosition;
            // Local positions are kept. The panels inside are new objects, so their scroll offsets
            // start again at 0.
            Vector3 v3LocationOverview = m_goOverViewUI.transform.localPosition;

            // No connection was available since initializing -> retry constructing
            UnityEngine.Object.DestroyImmediate(m_goStandartUI);
            // DestroyImmediate frees the names at once, so the GameObject.Find lookups in the
            // builders do not return the old tiles.
            UnityEngine.Object.DestroyImmediate(m_goOverViewUI);

            // Both builders recompute their scroll limits; the connector list is replaced.
            createStandartUI();
            createOverviewUI();
            // Restored after building, so the rebuilt screens keep their offsets under the root.
            m_goStandartUI.transform.localPosition = v3LocationStandard;
            m_goOverViewUI.transform.localPosition = v3LocationOverview;

            m_bConnectionChecked = true;
        }

        // Pending shop request from callShop. update() returns after handling it, so drags and
        // snapping pause until the request resolves.
        if (m_bShopCall)
        {
            // Accumulates seconds only while the request is pending.
            m_fShopCallTimer += dt;

            // The shop opens as soon as the store reports itself available.
            if (CUnlockManager.fetch().isStoreAvailable())
            {
                m_bShopCall = false;
                m_fShopCallTimer = 0.0f;
                startShop();
            }
            else if (m_fShopCallTimer > c_fShopCallTimerMax)
            {
                // After 1.7 seconds without a store, the request is dropped and a connection error
                // is shown instead.
                m_bShopCall = false;
                m_fShopCallTimer = 0.0f;
                startNotification(NotificationType.error_connection);
            }

            return;
        }

        // Waiting for a Facebook login. Unlike the shop wait, this does not return early unless
        // the login succeeded.
        if (m_bWaitingForFacebook)
        {
            // A successful login grants the social bonus and restarts this state so the grid shows
            // it.
            if (m_cFacebookTracker.LastLoginSucceeded)
            {
                endNotification();
                CUnlockManager.fetch().unlockSocialBonus();
                CStateManager.fetch().switchState(m_strStateName);
                CSoundManager.fetch().playSound(CSoundManager.SFX.unlock_package);
                m_bWaitingForFacebook = false;
                return;
            }
            else if (m_cFacebookTracker.LastLoginFailed)
            {
                // A failed login closes the popup; the tracker stays until the next attempt or
                // endState.
                endNotification();
                m_bWaitingForFacebook = false;
            }
        }

        // Waiting for a purchase; each frame returns here until Status becomes true.
        if (m_bWaitingForShopResponse)
        {
            if (m_currentProduct.Status)
            {
                // Every answer is reported together with the product's track value.
                CTrackingManager.fetch().sendShopBuyEvent(m_currentProduct.Track, m_currentProduct.Response);

                // Any non-negative response counts as bought. Closing without restart and
                // reopening rebuilds the shop, so it shows the purchased markers without leaving
                // the screen.
                if (m_currentProduct.Response >= 0)
                {
                    // Bought
                    endShop(false);
                    // startShop builds a new popup right after endShop(false) removed the old one.
                    startShop();
                }
                else if (m_currentProduct.Response == -1)
                {
                    // Aborted by User
                    endShop();
                }
                else if (m_currentProduct.Response == -3)
                {
                    // Shop unavailable (e.g. offline)
                    endShop(false);
                    // The shop is closed without restart so that the error popup appears on this
                    // same screen.
                    startNotification(NotificationType.error_connection);
                }
                else if (m_currentProduct.Response == -4)
                {
                    // Shop information unavailable (e.g. account details unavailable or incorrect)
                    endShop(false);
                    // Same pattern as for -3, with the billing error.
                    startNotification(NotificationType.error_billing);
                }
                else
                {
                    // Error, all other codes
                    endShop();
                }

                // Cleared only once a response has arrived; the product reference is dropped with
                // it.
                m_bWaitingForShopResponse = false;
                m_currentProduct = null;
            }

            // No drag or snap processing happens while a purchase is pending.
            return;
        }
		
		// Pointer dragging applies only while pressed and with no popup open.
		if (m_bMouseDown && !m_bNotification && !m_bShop && !m_bOptions)
		{
			m_fTimeSinceMouseDown += dt;
			
			// Offset of the pointer from the press point in screen pixels; its sign does not
			// matter below.
			Vector2 v2Gap = m_v2MouseOrigin - new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			
			// The gesture is decided once, the first time the pointer moves more than 12 pixels.
			if (!m_bDecidedInput && v2Gap.magnitude > 12.0f)
			{
				// Mathf.Sign(v) × v is |v|, so this compares the horizontal and vertical
				// distances. A gap of (10, -9) has a magnitude of about 13.5, which is more than
				// 12, and |10| > |9|, so it becomes a swipe; ties count as vertical.
				if (Mathf.Sign(v2Gap.x) * v2Gap.x > Mathf.Sign(v2Gap.y) * v2Gap.y)
				{
					m_bDecidedInput = true;
					m_bSwipe = true;
					m_bPanelOverview = false;
                    m_bPanelStandart = false;
				}
				else
				{
					m_bDecidedInput = true;
					m_bSwipe = false;
					
					// A vertical drag scrolls the panel of the screen that was pressed.
					if (m_bClickedStandart)
					{
                        m_bPanelStandart = true;
						m_bPanelOverview = false;
					}
					else
					{
						m_bPanelOverview = true;
                        m_bPanelStandart = false;
					}
				}
			}
			
			if (m_bDecidedInput)
			{
				// While a swipe is decided, the vertical panels do not move.
				if (m_bSwipe)
				{
					// The root follows the pointer at c_fScrollScale: moving the pointer 100
					// pixels right moves the root 10 units right.
					m_goInterfaceRoot.transform.position = m_goInterfaceRoot.transform.position - new Vector3((m_v2Mouse.x - Input.mousePosition.x) * c_fScrollScale, 0.0f, 0.0f);
					
					// Clamped so that the root never shows more than one screen past either side.
					if (m_goInterfaceRoot.transform.position.x < m_fRootLimitLeft)
					{
						m_goInterfaceRoot.transform.position = new Vector3(m_fRootLimitLeft, m_goInterfaceRoot.transform.position.y);
					}
					if (m_goInterfaceRoot.transform.position.x > m_fRootLimitRight)
					{
						m_goInterfaceRoot.transform.position = new Vector3(m_fRootLimitRight, m_goInterfaceRoot.transform.position.y);
					}
				}
				else if (m_bPanelStandart)
				{
					// The panel follows the vertical pointer motion at the same 0.1 factor.
					m_goPanelStandart.transform.position = m_goPanelStandart.transform.position - new Vector3(0.0f, (m_v2Mouse.y - Input.mousePosition.y) * c_fScrollScale, 0.0f);

                    // The panel cannot be pulled below its built position.
                    if (m_goPanelStandart.transform.position.y < m_fPanelStandartLimitLower)
					{
						m_goPanelStandart.transform.position = new Vector3(m_goPanelStandart.transform.position.x,
                                                                            m_fPanelStandartLimitLower,
						        	                                        m_goPanelStandart.transform.position.z);
					}
					
                    // nor beyond the computed limit.
                    if (m_goPanelStandart.transform.position.y > m_fPanelStandartLimitUpper)
					{
						m_goPanelStandart.transform.position = new Vector3(m_goPanelStandart.transform.position.x,
                                                                            m_fPanelStandartLimitUpper,
													        	            m_goPanelStandart.transform.position.z);
					}
					
					// The raw pixel delta of this frame becomes the coasting speed if the pointer
					// is released now.
					m_fScrollSpeedCurrent = m_v2Mouse.y - Input.mousePosition.y;
				}
				else if (m_bPanelOverview)
				{
					// The list panel uses the same rules as the grid panel.
					m_goPanelOverview.transform.position = m_goPanelOverview.transform.position - new Vector3(0.0f, (m_v2Mouse.y - Input.mousePosition.y) * c_fScrollScale, 0.0f);
					
					if (m_goPanelOverview.transform.position.y < m_fPanelOverviewLimitLower)
					{
						m_goPanelOverview.transform.position = new Vector3(m_goPanelOverview.transform.position.x,
						        	                               m_fPanelOverviewLimitLower,
						        	                               m_goPanelOverview.transform.position.z);
					}
					
                    if (m_goPanelOverview.transform.position.y > m_fPanelOverviewLimitUpper)
                    {
						m_goPanelOverview.transform.position = new Vector3(m_goPanelOverview.transform.position.x,
                                                                           m_fPanelOverviewLimitUpper,
													        	           m_goPanelOverview.transform.position.z);					
					}
					
					// Same speed capture as for the grid.
					m_fScrollSpeedCurrent = m_v2Mouse.y - Input.mousePosition.y;
				}
			}
			
			// Stored last, so the next frame's delta is measured from here.
			m_v2Mouse = Input.mousePosition;
		}
		else
		{
            // The root springs toward a limit when not pressed. If the grid was shown last
            // (anchored left true), it returns to the grid unless it was dragged past -0.25 width;
            // if the list was shown last, it returns to the grid only if dragged past -0.75 width.
            // With a width of 1536, releasing at -400 from the grid goes on to the list, and
            // releasing at -1100 from the list goes back to the grid.
            if ((m_bSwipeAnchoredLeft && m_goInterfaceRoot.transform.position.x >= m_fRootLimitLeft * 0.25f) || (!m_bSwipeAnchoredLeft && m_goInterfaceRoot.transform.position.x > m_fRootLimitLeft * 0.75f))
			{
				m_goInterfaceRoot.transform.position = new Vector3(m_goInterfaceRoot.transform.position.x + m_fSwipeSpeed * dt, m_goInterfaceRoot.transform.position.y);
			}

            // The opposite case moves the root left, toward the list.
            if ((m_bSwipeAnchoredLeft && m_goInterfaceRoot.transform.position.x < m_fRootLimitLeft * 0.25) || (!m_bSwipeAnchoredLeft && m_goInterfaceRoot.transform.position.x <= m_fRootLimitLeft * 0.75f))
			{
				m_goInterfaceRoot.transform.position = new Vector3(m_goInterfaceRoot.transform.position.x - m_fSwipeSpeed * dt, m_goInterfaceRoot.transform.position.y);
			}
			
			// Even at rest the root is pushed against its limit every frame and clamped back here,
			// which is what holds it in place and keeps the anchor flag correct.
			if (m_goInterfaceRoot.transform.position.x > m_fRootLimitRight)
			{
				m_goInterfaceRoot.transform.position = new Vector3(m_fRootLimitRight, m_goInterfaceRoot.transform.position.y);
				
				m_bSwipeAnchoredLeft = true;
				m_bSwipe = false;
			}
			
			// Reaching the left limit means the list is shown; the next swipe back is judged from
			// this side.
			if (m_goInterfaceRoot.transform.position.x < m_fRootLimitLeft)
			{
				m_goInterfaceRoot.transform.position = new Vector3(m_fRootLimitLeft, m_goInterfaceRoot.transform.position.y);
				
				m_bSwipeAnchoredLeft = false;
				m_bSwipe = false;
			}
			
										
            // Coasting after release in the direction of the last drag, with the speed treated as
            // units per second.
            if (m_bPanelStandart)
            {
                // Moving the panel by minus the speed continues the drag direction, because during
                // the drag the panel moved by minus the same delta.
                m_goPanelStandart.transform.position = new Vector3(m_goPanelStandart.transform.position.x, 
						                                  m_goPanelStandart.transform.position.y - m_fScrollSpeedCurrent * dt, 
						                                  m_goPanelStandart.transform.position.z);

                // The speed loses 80 units per second of magnitude in whichever direction it has.
                m_fScrollSpeedCurrent -= Mathf.Sign(m_fScrollSpeedCurrent) * m_fScrollSpeedDeceleration * dt;

                // Reaching a limit stops coasting and snaps the panel to that limit.
                if (m_goPanelStandart.transform.position.y < m_fPanelStandartLimitLower)
                {
                    m_bPanelStandart = false;
                    m_goPanelStandart.transform.position = new Vector3(m_goPanelStandart.transform.position.x,
                                                        m_fPanelStandartLimitLower,
                                                        m_goPanelStandart.transform.position.z);
                }

				if (m_goPanelStandart.transform.position.y > m_fPanelStandartLimitUpper)
				{
					m_bPanelStandart = false;
                    m_goPanelStandart.transform.position = new Vector3(m_goPanelStandart.transform.position.x,
						                                  m_fPanelStandartLimitUpper,
						                                  m_goPanelStandart.transform.position.z);
				}

				// Coasting stops once the magnitude is 5 or less; a release speed of 20 reaches
				// that after (20 - 5)/80 ≈ 0.19 seconds.
				if (m_fScrollSpeedCurrent * Mathf.Sign(m_fScrollSpeedCurrent) <= 5.0f)
                {
                    m_bPanelStandart = false;
                }
            }

            // Coasting for the list panel follows the same rules.
            if (m_bPanelOverview)
            {
                m_goPanelOverview.transform.position = new Vector3(m_goPanelOverview.transform.position.x, 
                                                               m_goPanelOverview.transform.position.y - m_fScrollSpeedCurrent * dt);

                // The same deceleration as the grid.
                m_fScrollSpeedCurrent -= Mathf.Sign(m_fScrollSpeedCurrent) * m_fScrollSpeedDeceleration * dt;

	            if (m_goPanelOverview.transform.position.y < m_fPanelOverviewLimitLower)
	            {
                    m_bPanelOverview = false;
	                m_goPanelOverview.transform.position = new Vector3(m_goPanelOverview.transform.position.x,
							                                   m_fPanelOverviewLimitLower);
				}

                if (m_goPanelOverview.transform.position.y > m_fPanelOverviewLimitUpper)
                {
                    m_bPanelOverview = false;
                    m_goPanelOverview.transform.position = new Vector3(m_goPanelOverview.transform.position.x,
                                     m_fPanelOverviewLimitUpper);
				}
				
                // The same stop threshold as the grid.
                if (m_fScrollSpeedCurrent * Mathf.Sign(m_fScrollSpeedCurrent) <= 5.0f)
                {
                    m_bPanelOverview = false;
                }
            }
        }
    }

	// INPUT
    public void input()
    {     
        // All touches are ignored while a purchase or a Facebook login is pending.
        if (m_bWaitingForShopResponse || m_bWaitingForFacebook)
        {
            return;
        }

		// Press: the frame in which the button goes down while no press is active.
		if (!m_bMouseDown && Input.GetMouseButtonDown(0))
		{
            m_bMouseDown = true;
			// Reset so the tap window of 0.6 seconds counts from this press.
			m_fTimeSinceMouseDown = 0.0f;
			
			m_v2Mouse = Input.mousePosition;
			m_v2MouseOrigin = Input.mousePosition;
			
	        // The ray starts at the pointer's world point and runs along +z, so it hits the
	        // nearest collider in front of the camera.
	        Ray ray = new Ray(CStateManager.fetch().m_camPrimary.ScreenToWorldPoint(Input.mousePosition), new Vector3(0.0f, 0.0f, 10.0f));
	        RaycastHit hit;
			
			// Without any hit, nothing about the press is recorded; the full-screen panel
			// colliders make that rare.
			if (Physics.Raycast(ray, out hit, float.PositiveInfinity))
			{
                // The grid screen spans one screen around the root's x, so a root at 0 gives x
                // from -w/2 to w/2.
                Rect standartOverlay = new Rect(m_goInterfaceRoot.transform.position.x - CStateManager.fetch().m_v2EditorResolution.x / 2.0f,
                                    CStateManager.fetch().m_v2EditorResolution.y / 2.0f * -1.0f,
                                    CStateManager.fetch().m_v2EditorResolution.x,
                                    CStateManager.fetch().m_v2EditorResolution.y);

                // The list screen is the next screen to the right of the grid.
                Rect overviewOverlay = new Rect(m_goInterfaceRoot.transform.position.x + CStateManager.fetch().m_v2EditorResolution.x / 2.0f,
                                    CStateManager.fetch().m_v2EditorResolution.y / 2.0f * -1.0f,
                                    CStateManager.fetch().m_v2EditorResolution.x,
                                    CStateManager.fetch().m_v2EditorResolution.y);
				
                // ray.origin is converted to a Vector2 for Contains, so only x and y decide which
                // screen was pressed.
                if (standartOverlay.Contains(ray.origin))
				{
					m_colClickedButton = hit.collider;
					m_bClickedStandart = true;
				}
                else if (overviewOverlay.Contains(ray.origin))
				{				
					m_colClickedButton = hit.collider;
					m_bClickedStandart = false;
				}
				
				// Inside the code popup, the first press on the field clears the prompt so that
				// the player types into an empty field.
				if (m_bNotification && m_bInput)
				{
                    // The field is cleared only while it still holds the prompt text, so typed
                    // text survives later presses.
                    if (hit.collider.name == m_strStateName + "NotificationContentSymbol" && m_strInput == CTextManager.fetch().getText("0139_EnterCodeRequest"))
                    {
                        m_strInput = string.Empty;
                    }
				}
			}
		}
		else if (m_bMouseDown && Input.GetMouseButtonUp(0))
		{
			// Release: every branch below acts on m_colClickedButton from the press.
			m_bMouseDown = false;
			
	        Ray ray = new Ray(CStateManager.fetch().m_camPrimary.ScreenToWorldPoint(Input.mousePosition), new Vector3(0.0f, 0.0f, 10.0f));
	        RaycastHit hit;

			// With the shop open, only shop buttons respond; the grid and list are ignored.
			if (m_bShop)
			{
                if (Physics.Raycast(ray, out hit, float.PositiveInfinity))
				{
					// Strips the digits 1–3, so ShopBundle2 becomes ShopBundle, which identifies
					// any bundle frame.
					string sClickCategory = m_colClickedButton.name.Replace("1", string.Empty).Replace("2", string.Empty).Replace("3", string.Empty);
						
					// The release must hit the same frame that was pressed.
					if (sClickCategory == m_strStateName + "ShopBundle" && hit.collider == m_colClickedButton)
					{
						// The remaining digit is the bundle id, for example 2.
						int iBundleID = int.Parse(m_colClickedButton.name.Replace(sClickCategory, string.Empty));
						
						// Owned combinations only play a click: bundles 1 and 2 when they or
						// bundle 3 are owned, and bundle 3 when any bundle is owned.
						if ((iBundleID == 1 || iBundleID == 2) && (CUnlockManager.fetch().checkBundleOrderStatus(iBundleID) || CUnlockManager.fetch().checkBundleOrderStatus(3)) ||
							iBundleID == 3 && (CUnlockManager.fetch().checkBundleOrderStatus(3) || CUnlockManager.fetch().checkBundleOrderStatus(2) || CUnlockManager.fetch().checkBundleOrderStatus(1)))
						{
							CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						}
                        else
                        {
				            // A null product means no purchase started, so the state does not
				            // wait.
				            CProduct cPurchase = CUnlockManager.fetch().orderBundle(iBundleID);
					        if (cPurchase != null)
					        {
						        m_currentProduct = cPurchase;
						        // From here input() is blocked, update() polls the product, and
						        // updateGUI shows the spinner.
						        m_bWaitingForShopResponse = true;
					        }
					        else
					        {
						        m_currentProduct = null;
						        m_bWaitingForShopResponse = false;
					        }
				        }
					}
					else if (m_colClickedButton.name == m_strStateName + "ShopExit" && hit.collider == m_colClickedButton)
					{
						// Exit restarts the state, so the grid reflects anything bought.
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						endShop();
					}
                    else if (m_colClickedButton.name == m_strStateName + "RestoreIOSTransactions" && hit.collider == m_colClickedButton)
					{
                        // Restores purchases and closes the shop with a restart.
                        CUnlockManager.fetch().restoreIOSPurchases();
                        endShop();
					}
				}
			}
			else if (m_bOptions)
			{
                // Only the option buttons respond while the options are open.
                if (Physics.Raycast(ray, out hit, float.PositiveInfinity))
				{
					if (m_colClickedButton.name == m_strStateName + "OptionsMusicIcon" && hit.collider == m_colClickedButton)
					{
                        CSoundManager.fetch().playSound(CSoundManager.SFX.button);

						// Toggles the mute flag and then updates the icon and the label found by
						// name.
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
					else if (m_colClickedButton.name == m_strStateName + "OptionsSoundIcon" && hit.collider == m_colClickedButton)
					{
                        // The click sound is played after toggling the effects flag.
                        CSoundManager.fetch().MuteSFX = !CSoundManager.fetch().MuteSFX;
						
						if (CSoundManager.fetch().MuteSFX)
						{
							hit.collider.gameObject.GetComponent<UISprite>().spriteName = "button_sound-off_pacr_juf_00";
							GameObject.Find(m_strStateName + "OptionsSoundText").GetComponent<UILabel>().text = 
								CTextManager.fetch().getText("0146_SoundOff");
						}
						else
						{
							hit.collider.gameObject.GetComponent<UISprite>().spriteName = "button_sound-on_pacr_juf_00";
							GameObject.Find(m_strStateName + "OptionsSoundText").GetComponent<UILabel>().text = 
								CTextManager.fetch().getText("0147_SoundOn");
						}
                        CSoundManager.fetch().playSound(CSoundManager.SFX.button);
					}
					else if (m_colClickedButton.name == m_strStateName + "OptionsHome" && hit.collider == m_colClickedButton)
					{
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						// Restarts this screen.
						CStateManager.fetch().switchState(m_strStateName);
					}
					else if (m_colClickedButton.name == m_strStateName + "OptionsConfirm" && hit.collider == m_colClickedButton)
					{
						// Confirm only closes the popup; the mute flags were already applied.
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						endOptions();
					}
				}
			}
			else if (m_bNotification)
			{
                if (Physics.Raycast(ray, out hit, float.PositiveInfinity))
				{
					// Releases in a notification are routed to its buttons.
					if (m_colClickedButton.name == m_strStateName + "NotificationConfirm" && hit.collider == m_colClickedButton)
					{
                        CSoundManager.fetch().playSound(CSoundManager.SFX.button);

                        // In code mode, confirm submits the code instead of closing.
                        if (m_bInput)
                        {
                            // A negative reward means the code was rejected.
                            int iReward = CUnlockManager.fetch().enterBonusCode(m_strInput);

                            if (iReward >= 0)
                            {
                                endNotification();
                                CSoundManager.fetch().playSound(CSoundManager.SFX.unlock_package);
                                // A restart rebuilds the grid with the unlocked pack.
                                CStateManager.fetch().switchState(m_strStateName);
                            }
                            else
                            {
                                // Shows the invalid marker and message; updateGUI hides them when
                                // the text changes.
                                m_uiCheckGraphic.alpha = 1.0f;
                                m_uiCheckLabel.alpha = 1.0f;
                            }
                        }
                        else
                        {
						    endNotification();
                        }

					}
					else if (m_colClickedButton.name == m_strStateName + "NotificationCancel" && hit.collider == m_colClickedButton)
					{
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						endNotification();
					}
					else if (m_colClickedButton.name == m_strStateName + "NotificationRate" && hit.collider == m_colClickedButton)
					{
						// Opens the store page and grants the rate bonus in the same tap, then
						// restarts to show the unlocked pack.
						Application.OpenURL(c_strShopAdress);
						endNotification();
						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
						CSoundManager.fetch().playSound(CSoundManager.SFX.unlock_package);
                        CUnlockManager.fetch().unlockRateBonus();
                        CStateManager.fetch().switchState(m_strStateName);
					}
					else if (m_colClickedButton.name == m_strStateName + "NotificationFacebook" && hit.collider == m_colClickedButton)
					{
                        CSoundManager.fetch().playSound(CSoundManager.SFX.button);

                        // With a valid session, the bonus is granted at once without a login.
                        if (FacebookCombo.isSessionValid())
                        {
						    CUnlockManager.fetch().unlockSocialBonus();
						    CStateManager.fetch().switchState(m_strStateName);
						    CSoundManager.fetch().playSound(CSoundManager.SFX.unlock_package);
                        }
                        else
                        {
                            string[] requiredPermissions =
                            {
                                "public_profile"
                            };

                            // Login is asynchronous; update() polls the tracker for its outcome.
                            FacebookCombo.loginWithReadPermissions(requiredPermissions);

                            // A tracker from an earlier attempt is destroyed so that only one
                            // exists.
                            if (m_cFacebookTracker != null)
                            {
                                UnityEngine.Object.Destroy(m_cFacebookTracker.gameObject);
                            }

                            // A new GameObject carries the tracker component, which reports the
                            // login result.
                            GameObject tracker = new GameObject();
                            tracker.name = "Facebook-Tracker";
                            m_cFacebookTracker = tracker.AddComponent <CFacebookTracker>();

                            // Blocks input and shows the overlay until update() sees the result.
                            m_bWaitingForFacebook = true;
                        }
					}
				}
			}
			else
			{
				// A tap is a release within 0.6 seconds with no decided gesture; longer or moved
				// presses do nothing here.
				if (!m_bDecidedInput && m_fTimeSinceMouseDown < 0.6f)
				{	
					if (Physics.Raycast(ray, out hit, float.PositiveInfinity))
					{
						// Options opens only if press and release hit its collider.
						if (m_colClickedButton.name == m_strStateName + "Options" && hit.collider == m_colClickedButton)
						{
							CSoundManager.fetch().playSound(CSoundManager.SFX.button);
							startOptions();
						}
						else if(m_colClickedButton.name == m_strStateName + "FacebookLike")
						{
							// The social buttons act on the pressed collider alone.
							Application.OpenURL(c_strFacebookLike);
						}
						else if(m_colClickedButton.name == m_strStateName + "TwitterLike")
						{
							Application.OpenURL(c_strTwitterLike);
						}
						else if (m_bClickedStandart)
						{
							// Removes all digits, so Element7Border becomes ElementBorder and
							// Locked9Border becomes LockedBorder.
							string sClickCategory = m_colClickedButton.name.Replace("0", string.Empty).Replace("1", string.Empty).Replace("2", string.Empty).Replace("3", string.Empty).Replace("4", string.Empty).Replace("5", string.Empty).Replace("6", string.Empty).Replace("7", string.Empty).Replace("8", string.Empty).Replace("9", string.Empty);
							
							// The release must hit the Continue button itself.
							if (m_colClickedButton.name == m_strStateName + "Continue" && hit.collider == m_colClickedButton)
							{
	                            CSoundManager.fetch().playSound(CSoundManager.SFX.level_select);
	                            // PlayerPrefs.GetInt returns 0 for a missing key, so a fresh
	                            // install starts pack 0, level 0.
	                            CStateManager.fetch().switchState("Fold", PlayerPrefs.GetInt("LastPlayedPack"), PlayerPrefs.GetInt("LastPlayedLevel"));
							}
							else if (sClickCategory == m_strStateName + "ElementBorder" && hit.collider == m_colClickedButton)
							{
		                        CSoundManager.fetch().playSound(CSoundManager.SFX.button);
		                        // Removing the prefix and the suffix leaves the pack number for
		                        // LevelView.
		                        CStateManager.fetch().switchState("LevelView", int.Parse(m_colClickedButton.name.Replace(m_strStateName + "Element", string.Empty).Replace("Border", string.Empty)));
							}
							else if (sClickCategory == m_strStateName + "LockedBorder" && hit.collider == m_colClickedButton)
							{
                                // Leaves only the slot number, for example "6".
                                sClickCategory = m_colClickedButton.name.Replace("Locked", string.Empty).Replace("Border", string.Empty).Replace(m_strStateName, string.Empty);

                                int iCounter = int.Parse(sClickCategory);

                                // Slot 3 opens the social unlock popup.
                                if (iCounter == 3)
                                {
                                    CSoundManager.fetch().playSound(CSoundManager.SFX.level_locked);

		                            startNotification(NotificationType.unlock_social);
                                }
                                else if (iCounter == 4 || iCounter == 5)
                                {
                                    CSoundManager.fetch().playSound(CSoundManager.SFX.level_locked);

                                    // Slot 4 opens the rating unlock and slot 5 the code unlock.
                                    startNotification(iCounter == 4 ? NotificationType.unlock_rate : NotificationType.unlock_code);
                                }
                                else if (iCounter == 6 || iCounter == 9)
                                {
		                            CSoundManager.fetch().playSound(CSoundManager.SFX.button);

                                    // Entering the shop is reported with 0 when the store is
                                    // available and -1 otherwise.
                                    CTrackingManager.fetch().sendShopEnterEvent(CUnlockManager.fetch().isStoreAvailable() ? 0 : -1);

                                    // In the editor, holding Left Control opens the shop
                                    // regardless of store availability.
                                    if (Application.isEditor && Input.GetKey(KeyCode.LeftControl))
                                    {
                                        startShop();
                                    }
                                    else if (CUnlockManager.fetch().isStoreAvailable())
			                        {
				                        startShop();
			                        }
			                        else
			                        {
				                        // Without a store, the player gets a connection error
				                        // instead of the shop.
				                        startNotification(NotificationType.error_connection);
			                        }
                                }
                                else if (iCounter == 12)
                                {
                                    // The locked bonus tile only explains its unlock rule.
                                    CSoundManager.fetch().playSound(CSoundManager.SFX.level_locked);

		                            startNotification(NotificationType.unlock_bonuspack);
                                }
                                else
                                {
                                    CSoundManager.fetch().playSound(CSoundManager.SFX.level_locked);

		                            // Passes the previous pack, whose completion the text names;
		                            // tapping locked slot 2 names pack 1.
		                            startNotification(NotificationType.unlock_package, iCounter - 1);
                                }
							}
							else if (sClickCategory == m_strStateName + "???" && hit.collider == m_colClickedButton)
							{
        						CSoundManager.fetch().playSound(CSoundManager.SFX.button);
		                        startNotification(NotificationType.error);
							}
						}
						else
						{
							// The list also strips underscores, so Element3_4 becomes Element.
							string sClickCategory = m_colClickedButton.name.Replace("0", string.Empty).
								                                            Replace("1", string.Empty).
								                                            Replace("2", string.Empty).
								                                            Replace("3", string.Empty).
								                                            Replace("4", string.Empty).
								                                            Replace("5", string.Empty).
								                                            Replace("6", string.Empty).
								                                            Replace("7", string.Empty).
								                                            Replace("8", string.Empty).
								                                            Replace("9", string.Empty).
								                                            Replace("_", string.Empty);
							
							// The release must hit the pressed level frame.
							if (sClickCategory == m_strStateName + "Element" && hit.collider == m_colClickedButton)
							{
								CSoundManager.fetch().playSound(CSoundManager.SFX.level_select);
								
								// Splitting "3_4" on '_' gives pack 3 and level 4 for the Fold
								// state.
								string[] sClickNumbers = m_colClickedButton.name.Replace(m_strStateName + "Element", string.Empty).Split('_');
								CTrackingManager.fetch().sendSelectLevelEvent(CTrackingManager.Screen.PackView_Overview);
								// Starts the level directly from the list, bypassing LevelView.
								CStateManager.fetch().switchState("Fold", int.Parse(sClickNumbers[0]), int.Parse(sClickNumbers[1]));
							}
							
							if (sClickCategory == m_strStateName + "Locked" && hit.collider == m_colClickedButton)
							{
                                CSoundManager.fetch().playSound(CSoundManager.SFX.level_locked);
							}
						}
					}
				}
				
				// The gesture state resets only in this no-popup branch; popup releases keep the
				// last values.
				m_bDecidedInput = false;
				
				// Cleared so that a later release cannot act on this collider.
				m_colClickedButton = null;
			}
		}
    }
	
	// GUI
    public void updateGUI()
    {

        // A 1x1 semi-transparent texture is stretched over the screen while the screen waits on
        // the shop or Facebook. The texture is created on the first such GUI call and kept.
        if (m_bWaitingForShopResponse || m_bWaitingForFacebook || m_bShopCall)
        {

            // Create a single pixel texture
            if (m_texOverlay == null)
            {
                m_texOverlay = new Texture2D(1, 1);

                // Set that pixel with the desired alpha value
                // We will use this texture to create our overlay
                m_texOverlay.SetPixel(0, 0, new Color(0.0f, 0.0f, 0.0f, 0.8f));
                m_texOverlay.Apply();
            }

            // Create a rectangle that covers the entire screen
            Rect screenRect = new Rect(0, 0, Screen.width, Screen.height);
			
            // A one-pixel texture stretched to the full screen dims everything beneath it.
            GUI.DrawTexture(screenRect, m_texOverlay, ScaleMode.StretchToFill);
            
            if (m_texLoadingIcon != null)
            {
                // The spinner is centred on the screen.
                Vector2 v2Origin = new Vector2(Screen.width / 2, Screen.height / 2);
                // Its box edge is 20% of the screen width.
                float fRadius = Screen.width * 0.2f;

                Rect loadingIndicator = new Rect(v2Origin.x - fRadius / 2.0f, v2Origin.y - fRadius / 2.0f, fRadius, fRadius);
                GUI.BeginGroup(new Rect(0, 0, Screen.width, Screen.height));
                // Rotates the GUI around the screen centre at 100 degrees per real-time second, so
                // the spin continues regardless of the game's time scale.
                GUIUtility.RotateAroundPivot(Time.realtimeSinceStartup * 100.0f, v2Origin);
                GUI.DrawTexture(loadingIndicator, m_texLoadingIcon, ScaleMode.ScaleToFit, true, 0);
                GUI.EndGroup();
            }
        }
		
		// One action per Escape press, closing popups in the order shop, notification, options,
		// and quitting only when none is open.
		if (Input.GetKeyDown(KeyCode.Escape) && !m_bReturnButton)
		{
            m_bReturnButton = true;

			// endShop restarts the state, just as the exit button does.
			if (m_bShop)
			{
				endShop();
			}
			else if (m_bNotification)
			{
				endNotification();
			}
            else if (m_bOptions)
            {
                endOptions();
            }
			else
			{
				// With no popup open, Escape quits the application.
				Application.Quit();
			}
		}

        // Releasing the key unlocks the latch for the next press.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            m_bReturnButton = false;
        }

        // The code field is drawn only while the code popup is open.
        if (m_bNotification && m_bInput)
        {
            // Kept to detect whether the player changed the text this frame.
            string strInputMemory = m_strInput;

            // The left edge and top are converted from the field sprite's world edges to screen
            // points, with y flipped because GUI coordinates grow downward. Width and height are
            // the screen positions of points 0.85 field widths in from the world's left edge and
            // 0.9 field heights down from its top.
            Rect rRectInput = new Rect(CStateManager.fetch().m_camPrimary.WorldToScreenPoint(new Vector3(m_goFieldGraphic.transform.position.x - m_goFieldGraphic.transform.localScale.x * 0.48f, 0.0f, 0.0f)).x,
                Screen.height - CStateManager.fetch().m_camPrimary.WorldToScreenPoint(new Vector3(0.0f, m_goFieldGraphic.transform.position.y + m_goFieldGraphic.transform.localScale.y * 0.45f, 0.0f)).y,
                CStateManager.fetch().m_camPrimary.WorldToScreenPoint(new Vector3(CStateManager.fetch().m_v2EditorResolution.x / -2.0f + m_goFieldGraphic.transform.localScale.x * 0.85f, 0.0f, 0.0f)).x,
                Screen.height - CStateManager.fetch().m_camPrimary.WorldToScreenPoint(new Vector3(0.0f, CStateManager.fetch().m_v2EditorResolution.y / 2.0f - m_goFieldGraphic.transform.localScale.y * 0.9f, 0.0f)).y);

            // GUI.skin is shared by all immediate-mode GUI drawing, so these settings also apply
            // to any later text field drawn with the same skin.
            GUI.skin.textField.fontSize = 20;
            GUI.skin.textField.normal.background = null;
            GUI.skin.textField.hover.background = null;
            GUI.skin.textField.active.background = null;
            GUI.skin.textField.focused.background = null;
            GUI.skin.textField.normal.textColor = Color.white;
            GUI.skin.textField.alignment = TextAnchor.MiddleLeft;
            // Input is limited to 20 characters.
            m_strInput = GUI.TextField(rRectInput, m_strInput, 20);

            // Any edit hides the invalid marker until the next submission.
            if (m_strInput != strInputMemory)
            {
                m_uiCheckGraphic.alpha = 0.0f;
                m_uiCheckLabel.alpha = 0.0f;
            }
        }
    }
}
