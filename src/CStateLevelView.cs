/*
 * Builds and drives a level-selection screen made of two pages that sit side by side under one
 * root. The left page shows one pack's levels as a two-column grid. The right page sits one screen
 * width further along x and lists six levels for every unlocked pack in a vertically scrolling
 * panel. startState must run first, because createStandartUI, createOverviewUI, update and input
 * all use the root and the limits it sets up; endState destroys what it built. input records which
 * collider a press starts on and resolves taps on release, while update turns the same press into
 * a horizontal page swipe or a vertical overview scroll, then snaps or coasts after release. An
 * options popup built by startOptions stops dragging and redirects taps until endOptions runs, and
 * updateGUI maps Escape to closing the popup or leaving for the pack screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class CStateLevelView : IState {
	/// <summary>
	/// Prefix for every GameObject name created here; input finds buttons by comparing collider
	/// names built from it, so changing it or the suffixes breaks tap handling.
	/// </summary>
	private string m_strStateName;
	
	/// <summary>
	/// Has two roles: the factor that turns pixel mouse deltas into world movement (a 30 pixel drag
	/// moves 3 units), and the share of screen width given to each slide indicator sprite.
	/// </summary>
	private const float c_fScrollScale = 0.1f;
	/// <summary>
	/// Snap speed in world units per second, applied to the root after release until it reaches a
	/// page limit.
	/// </summary>
	private float m_fSwipeSpeed;
	/// <summary>
	/// Amount per second by which the overview's coasting speed shrinks toward zero.
	/// </summary>
	private float m_fScrollSpeedDeceleration;
	
	private int m_iPackId;
	
	private UIFont m_fontHeader;
	private UIFont m_fontContent;
	
	private GameObject m_goInterfaceRoot;
	private GameObject m_goInterfaceBackground;
	/// <summary>
	/// Minus the screen width, set in startState; at this x the overview page is centered on
	/// screen.
	/// </summary>
	private float m_fRootLimitLeft;
	/// <summary>
	/// Never assigned here, so it keeps its default 0, where the pack page is centered.
	/// </summary>
	private float m_fRootLimitRight;
	/// <summary>
	/// Set true when the root is clamped at the right limit and false when clamped at the left. It
	/// selects which snap threshold update uses, so a swipe must cover a quarter width from the
	/// page currently shown before the other page wins.
	/// </summary>
	private bool m_bSwipeAnchoredLeft;
	
	private GameObject m_goPanelOverview;
	/// <summary>
	/// Range for the overview panel's y. Lower stays 0, and upper is computed at the end of
	/// createOverviewUI from the height of the list.
	/// </summary>
	private float m_fPanelOverviewLimitUpper;
	private float m_fPanelOverviewLimitLower;
	/// <summary>
	/// Last per-frame vertical mouse delta in raw pixels; after release it is reused as a speed in
	/// units per second for inertia.
	/// </summary>
	private float m_fScrollSpeedCurrent;
	
	private GameObject m_goOptions;
	/// <summary>
	/// True while the options popup exists; it blocks dragging in update and routes released taps
	/// to the popup buttons.
	/// </summary>
	private bool m_bOptions;
	
	/// <summary>
	/// Where the current press started; the distance from here decides between tap, swipe and
	/// scroll.
	/// </summary>
	private Vector2 m_v2MouseOrigin;
	/// <summary>
	/// Mouse position at the previous update frame while pressed; drags move by the difference to
	/// the current position, not to the origin.
	/// </summary>
	private Vector2 m_v2Mouse;
	private bool m_bMouseDown;
	/// <summary>
	/// Seconds the current press has lasted, counted only in update while the popup is closed; a
	/// tap must be shorter than 0.6 seconds.
	/// </summary>
	private float m_fTimeSinceMouseDown;
	/// <summary>
	/// Collider under the pointer at press time, or null if nothing was hit inside either page
	/// rectangle; a release only acts when the same collider is hit again.
	/// </summary>
	private Collider m_colClickedButton;
	
	/// <summary>
	/// Set once the press moves more than 12 pixels. A decided press can no longer be a tap, and
	/// the flag is cleared on every release.
	/// </summary>
	private bool m_bDecidedInput;
	/// <summary>
	/// Which page rectangle the press started in, chosen in input from the root's current x.
	/// </summary>
	private bool m_bClickedStandart;
	/// <summary>
	/// Vertical scroll mode; it stays true after release so update keeps coasting the overview
	/// until it slows down or hits a limit.
	/// </summary>
	private bool m_bPanelOverview;
	/// <summary>
	/// Horizontal swipe mode; cleared only when update clamps the root to either limit.
	/// </summary>
	private bool m_bSwipe;
	
	/// <summary>
	/// Latch for Escape, so one held press triggers at most one action; cleared when the key is
	/// released.
	/// </summary>
	private bool m_bReturnButton;
	
	/// <summary>
	/// Every miniature created by either page-building method is appended here.
	/// </summary>
	private List<GameObject> m_lgoMiniatures = new List<GameObject>();
	
	/// <summary>
	/// Only stores settings and loads fonts; no scene objects exist until startState runs.
	/// </summary>
	public CStateLevelView (int pack) {
		m_strStateName = "LevelView";
		m_v2MouseOrigin = Vector2.zero;
		m_v2Mouse = Vector2.zero;
		m_fSwipeSpeed = 160;
		m_fScrollSpeedDeceleration = 60;
		
		// Pack whose levels fill the left page; its index is also passed to tracking and to the
		// Fold state on a tap.
		m_iPackId = pack;
		
		m_fontContent = Resources.Load<UIFont> ("Fonts/Arial");
		// Header font, used by both page titles and the options header.
		m_fontHeader = Resources.Load<UIFont> ("Fonts/RussoOne-Regular");
		m_fontContent = Resources.Load<UIFont> ("Fonts/Play-Bold");
	}
	
	public void startState () {
		
		// Seeds the Escape latch with this frame's key state, so an Escape press made in the same
		// frame this state starts does not also trigger updateGUI's back action.
		m_bReturnButton = Input.GetKeyDown (KeyCode.Escape);
		
		// Reinit to initial state
		CSoundManager.fetch ().playTrack (CSoundManager.BGM.menu, false);
		// Reports the pack shown here to tracking each time the screen starts.
		CTrackingManager.fetch ().sendMenuLevelScreenEvent (m_iPackId);
		
		// The overview page is laid out one screen width to the right, so moving the root to minus
		// the width brings that page into view.
		m_fRootLimitLeft = CStateManager.fetch ().m_v2EditorResolution.x * -1;
		
		// Init interface
		m_goInterfaceRoot = new GameObject ();
		// Parent for both pages; update moves it along x for swipes, while the background object
		// below stays fixed.
		m_goInterfaceRoot.name = m_strStateName + "Root";
		
		m_goInterfaceBackground = new GameObject ();
		// Background, bounds and options button are placed here rather than under the root, so
		// they do not slide with the pages.
		m_goInterfaceBackground.name = m_strStateName + "Background";
		
		UIPanel panvasBack = NGUITools.AddChild<UIPanel> (m_goInterfaceBackground);
		panvasBack.name = m_strStateName + "Panel";
		
		UISprite sprBackground = NGUITools.AddChild<UISprite> (panvasBack.gameObject);
		sprBackground.gameObject.name = m_strStateName + "Background";
		sprBackground.atlas = CGUIAtlasManager.fetch ().get(CGUIAtlasManager.AtlasID.background00);
		sprBackground.spriteName = "background_1536x2048_papercraft_juf_00";
		sprBackground.MakePixelPerfect ();
		// Stretched to the full editor resolution and pushed back to z 5, behind the other layers.
		sprBackground.transform.localScale = new Vector3 (
			CStateManager.fetch ().m_v2EditorResolution.x,
			CStateManager.fetch ().m_v2EditorResolution.y);
		sprBackground.transform.position = new Vector3 (0, 0, 5);
		
		UISprite sprBounds = NGUITools.AddChild<UISprite> (panvasBack.gameObject);
		sprBounds.gameObject.name = m_strStateName + "Bounds";
		sprBounds.atlas = CGUIAtlasManager.fetch ().get(CGUIAtlasManager.AtlasID.background01);
		sprBounds.spriteName = "background_1536x2048_papercraft_juf_00";
		sprBounds.MakePixelPerfect ();
		sprBounds.transform.localScale = new Vector3 (
			CStateManager.fetch ().m_v2EditorResolution.x,
			CStateManager.fetch ().m_v2EditorResolution.y);
		sprBounds.transform.position = new Vector3 (0, 0, 0);		
		
		UISprite sprOptions = NGUITools.AddWidget<UISprite> (panvasBack.gameObject);
		sprOptions.gameObject.name = m_strStateName + "Options";
		sprOptions.atlas = CGUIAtlasManager.fetch ().get(CGUIAtlasManager.AtlasID.buttons00);
		sprOptions.spriteName = "button_options_pacr_juf_00";
		sprOptions.MakePixelPerfect ();
		// Keeps the sprite's aspect from MakePixelPerfect while fixing the height at 10 units; a
		// 40 by 20 pixel sprite becomes 20 by 10.
		sprOptions.transform.localScale = new Vector3 (10 * sprOptions.transform.localScale.x / sprOptions.transform.localScale.y, 10);
		// Anchors the button near the top-right corner, pulled inward by 0.58 of its size so it
		// sits fully on screen, at z -2 in front of the background.
		sprOptions.transform.position = new Vector3 (CStateManager.fetch ().m_v2EditorResolution.x / 2, CStateManager.fetch ().m_v2EditorResolution.y / 2, -2)
			- new Vector3 (sprOptions.transform.localScale.x * 0.58f, sprOptions.transform.localScale.y * 0.58f, 0);
		
		// input matches this collider's name, ending in 'Options', to open the popup.
		sprOptions.gameObject.AddComponent<BoxCollider> ();
		
		// Both builders parent their pages to m_goInterfaceRoot, so they must run after it is
		// created.
		createStandartUI ();
		createOverviewUI ();
	}
	
	public void endState () {
		
		// Deinit interface
		Object.DestroyImmediate (m_goInterfaceRoot);
		m_goInterfaceRoot = null;
		
		Object.DestroyImmediate (m_goInterfaceBackground);
		m_goInterfaceBackground = null;
		
	}
	
	private void createStandartUI () {
		GameObject root = new GameObject ();
		root.name = m_strStateName + "StandartUI";
		// Parented under the root so this page moves with swipes. The root is still at the origin
		// at this point, so the world positions set below equal positions relative to the root.
		root.transform.parent = m_goInterfaceRoot.transform;
		
		float fWidth = CStateManager.fetch ().m_v2EditorResolution.x;
		float fHeight = CStateManager.fetch ().m_v2EditorResolution.y;
		
		// All layout sizes are fractions of the editor height; with a height of 1000, an element
		// is 200 units tall and a star is 34.
		float fTabSize = fHeight * 0.07f;
		float fTabSpace = fHeight * 0.05f;
		float fElementSize = fHeight * 0.2f;	
		float fElementSpace = fHeight * 0f;	
		
		float fElementOffsetFromCenter = fElementSize * 0.3f;
		float fElementOffsetFromCenterHorizont = fElementSize * 0.45f;
		
		
		float fStarSize = fElementSize * 0.17f;
		float fStarSpace = fElementSize * 0.05f;
		
		
		Vector3 v3HeaderPos = new Vector3 (0, fHeight / 2, -1);
		// Top-left anchor of the grid. x lies 35 percent of the width left of center, and y drops
		// 0.205 of the height below the top edge (1.5 tab sizes plus two tab spaces); at height
		// 1000 that gives y 295.
		Vector3 v3PanelPos = new Vector3 (
			(fWidth / 2 * 0.7f) * -1,
			fHeight / 2 - fTabSize * 1.5f - fTabSpace * 2, -1);
		
		// Header
		UILabel LBLheader = NGUITools.AddChild<UILabel>(root);
		LBLheader.name = m_strStateName + "Title";
		LBLheader.font = m_fontHeader;
		LBLheader.text = CTextManager.fetch ().getText ("0094_PackageViewHeader");
		LBLheader.multiLine = true;
		LBLheader.maxLineCount = 2;
		// Header wraps at 65 percent of the width, into at most two lines.
		LBLheader.lineWidth = Mathf.FloorToInt (CStateManager.fetch().m_v2EditorResolution.x * 0.65f);
		LBLheader.MakePixelPerfect ();
		LBLheader.transform.localScale = new Vector3 (
			CStateManager.fetch ().m_v2EditorResolution.y * 0.065f,
			CStateManager.fetch ().m_v2EditorResolution.y * 0.065f);
		LBLheader.transform.position = new Vector3 (
			0 - CStateManager.fetch().m_v2EditorResolution.x * 0.05f,
			CStateManager.fetch().m_v2EditorResolution.y * 0.4f,
			-2);
		LBLheader.transform.rotation = Quaternion.Euler (0, 0, 4);
		
		
		// Sliders
		// Slide indicator
		UISprite sprSlide = NGUITools.AddChild<UISprite>(root);
		sprSlide.name = m_strStateName + "Slide";
		sprSlide.atlas = CGUIAtlasManager.fetch ().get(CGUIAtlasManager.AtlasID.elements00);
		sprSlide.spriteName = "screen_switch_pacr_juf_02";
		sprSlide.MakePixelPerfect ();
		// Indicator width is a tenth of the screen width; its height follows the sprite's pixel
		// aspect.
		sprSlide.transform.localScale = new Vector3 (
			CStateManager.fetch ().m_v2EditorResolution.x * c_fScrollScale,
			CStateManager.fetch ().m_v2EditorResolution.x * c_fScrollScale * (sprSlide.transform.localScale.y / sprSlide.transform.localScale.x));
		// Placed flush against the right edge of this page, on the side facing the overview page.
		sprSlide.transform.position = new Vector3 (
			CStateManager.fetch ().m_v2EditorResolution.x / 2 - sprSlide.transform.localScale.x / 2,
			0,
			-2);
		
		
		// Slide text
		UILabel LBLslide = NGUITools.AddChild<UILabel> (root);
		LBLslide.name = m_strStateName + "SlideText";
		LBLslide.font = m_fontContent;
		LBLslide.text = CTextManager.fetch ().getText ("0095_LevelList");
		LBLslide.multiLine = true;
		LBLslide.maxLineCount = 1;
		// Line width and height take the indicator's height and width swapped, because the label
		// is rotated 90 degrees to run along the indicator.
		LBLslide.lineWidth = Mathf.FloorToInt (sprSlide.transform.localScale.y);
		LBLslide.lineHeight = Mathf.FloorToInt (sprSlide.transform.localScale.x);
		LBLslide.MakePixelPerfect ();
		LBLslide.transform.localScale = new Vector3 (
			4.5f,
			4.5f,
			4.5f);
		LBLslide.transform.position = sprSlide.transform.position + new Vector3 (
			CStateManager.fetch ().m_v2EditorResolution.x * 0.037f * CStateManager.fetch ().m_fAspect,
			0,
			-1);
		LBLslide.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90));
		
		// Standart panel containing all collections
		UIPanel panelCollection = NGUITools.AddChild<UIPanel> (root);
		panelCollection.gameObject.name = m_strStateName + "Panel";
		
		// One tile per level reported for the pack; the collider name, 'Element' plus the index,
		// is parsed back into the level number by input.
		for (int iCollectionIndex = 0; iCollectionIndex < CDataManager.fetch().getLevelCountInPack(m_iPackId); iCollectionIndex++) {
			
			UISprite sprElement = NGUITools.AddWidget<UISprite> (panelCollection.gameObject);
			sprElement.gameObject.name = m_strStateName + "Element" + iCollectionIndex;
			// A saved 'PlayedLevel<pack>.<level>' key marks a level as played and picks the tile
			// sprite; both branches use the same atlas.
			if(PlayerPrefs.HasKey("PlayedLevel" + m_iPackId + "." + iCollectionIndex)){
				sprElement.atlas = CGUIAtlasManager.fetch ().get (CGUIAtlasManager.AtlasID.elements01);
				sprElement.spriteName = "level_box_1536x2048_papercraft_juf";
				
			}
			else{
				sprElement.atlas = CGUIAtlasManager.fetch ().get (CGUIAtlasManager.AtlasID.elements01);
				sprElement.spriteName = "level-selection_not-played_pacr_reh_01";
			}
			
			sprElement.MakePixelPerfect ();
			// Height is fixed at fElementSize, and width follows the sprite's pixel aspect.
			sprElement.transform.localScale = new Vector3 (
				fElementSize * (sprElement.transform.localScale.x /sprElement.transform.localScale.y),
				fElementSize);
			// Tiles form two columns: column i % 2, row i / 2 by integer division. Column 0 has
			// its left edge at the anchor, and column 1 has its right edge mirrored at 35 percent
			// right of center; rows step down by element height plus star height. With width 750
			// and height 1000, level 3 is column 1, row 1: right edge at x 262.5 and top at y 295
			// - 234 = 61.
			sprElement.transform.position = v3PanelPos +  new Vector3 (
				(iCollectionIndex % 2) * (v3PanelPos.x * 2 *-1) - (iCollectionIndex % 2) * sprElement.transform.localScale.x + sprElement.transform.localScale.x / 2,
				0,
				0) + new Vector3 (
				0,
				(Mathf.FloorToInt (iCollectionIndex / 2) * fElementSize * -1) + (Mathf.FloorToInt (iCollectionIndex / 2) * fStarSize * -1) - sprElement.transform.localScale.y / 2,
			    0);
			
			sprElement.gameObject.AddComponent<BoxCollider> ();
			// Box collider size is in local units that the sprite's scale stretches, so 0.8 covers
			// 80 percent of the tile in each axis.
			sprElement.gameObject.GetComponent<BoxCollider> ().size = new Vector3 (
				0.8f, 0.8f, 0);

			// Miniature or placeholder
			if(PlayerPrefs.HasKey("PlayedLevel" + m_iPackId + "." + iCollectionIndex)){
				// Only the first outline of the target shape is used; an empty shape array yields
				// an empty point list, which is still passed to createMiniature.
				Vector2[][] loopLevelData = CDataManager.fetch().getLevelTargetShape(m_iPackId,iCollectionIndex);
				List<Vector3> pointShape =  new List<Vector3>();
				if(loopLevelData.Length > 0){
					for(int indexPoint = 0; indexPoint < loopLevelData[0].Length; indexPoint++){
						pointShape.Add(new Vector3(loopLevelData[0][indexPoint].x, loopLevelData[0][indexPoint].y));
					}
				}
				// The miniature is half the tile's scale, centered on the tile, and colored by the
				// level index.
				GameObject goTargetMiniature = FoldingTools.createMiniature(pointShape.ToArray(), sprElement.transform.localScale * 0.5f , CColorManager.fetch().getColorMaterial(iCollectionIndex),sprElement.transform.position);
				goTargetMiniature.name = "Mini_level_" + iCollectionIndex;
				goTargetMiniature.transform.parent = panelCollection.transform;
				// Moved 2 units toward smaller z, the camera side from which input casts its rays
				// along +z.
				goTargetMiniature.transform.position += new Vector3(0,0,-2);
				
				m_lgoMiniatures.Add(goTargetMiniature);
			}

			UISprite sprStarLeft = NGUITools.AddWidget<UISprite>(panelCollection.gameObject);
			UISprite sprStarMiddle = NGUITools.AddWidget<UISprite>(panelCollection.gameObject);
			UISprite sprStarRight = NGUITools.AddWidget<UISprite>(panelCollection.gameObject);
			
			sprStarLeft.gameObject.name = m_strStateName + "StarScoreLeft" + iCollectionIndex;
			sprStarMiddle.gameObject.name = m_strStateName + "StarScoreMiddle" + iCollectionIndex;
			sprStarRight.gameObject.name = m_strStateName + "StarScoreRight" + iCollectionIndex;
			
			sprStarLeft.atlas = CGUIAtlasManager.fetch ().get (CGUIAtlasManager.AtlasID.elements00);
			sprStarMiddle.atlas = CGUIAtlasManager.fetch ().get (CGUIAtlasManager.AtlasID.elements00);
			sprStarRight.atlas = CGUIAtlasManager.fetch ().get (CGUIAtlasManager.AtlasID.elements00);
			
			// Stars fill by rating: a rating that converts to 2 fills the left and middle stars
			// and leaves the right one empty.
			if ((CRatingUtility.star2int( CUnlockManager.fetch().getLevelRating(m_iPackId,iCollectionIndex)) < 1)) {
				sprStarLeft.spriteName = "leveloverview_star-empty_pacr_juf_00";
			} else {
				sprStarLeft.spriteName = "leveloverview_star_pacr_juf_00";
			}
			
			if ((CRatingUtility.star2int(CUnlockManager.fetch().getLevelRating(m_iPackId,iCollectionIndex)) < 2)) {
				sprStarMiddle.spriteName = "leveloverview_star-empty_pacr_juf_00";
			} else {
				sprStarMiddle.spriteName = "leveloverview_star_pacr_juf_00";
			}
			
			if ((CRatingUtility.star2int(CUnlockManager.fetch().getLevelRating(m_iPackId,iCollectionIndex)) < 3)) {
				sprStarRight.spriteName = "leveloverview_star-empty_pacr_juf_00";
			} else {
				sprStarRight.spriteName = "leveloverview_star_pacr_juf_00";
			}
			
			sprStarLeft.MakePixelPerfect ();
			sprStarMiddle.MakePixelPerfect ();
			sprStarRight.MakePixelPerfect ();
			
			// The aspect taken from the left star's pixel size is applied to all three stars,
			// which share one scale.
			float fRelationStarSprite = sprStarLeft.transform.localScale.x / sprStarLeft.transform.localScale.y;
			
			sprStarLeft.transform.localScale = new Vector3 (
				fStarSize * fRelationStarSprite,
				fStarSize);
			
			sprStarMiddle.transform.localScale = new Vector3 (
				fStarSize * fRelationStarSprite,
				fStarSize);
			
			sprStarRight.transform.localScale = new Vector3 (
				fStarSize * fRelationStarSprite,
				fStarSize);
			
			// Stars sit in a row centered under the tile, spaced by star size plus gap. Their
			// centers are half a star below a point 0.4 of the tile height under the tile's
			// center.
			sprStarLeft.transform.position = sprElement.transform.position - new Vector3 (
				fStarSize + fStarSpace,
				0,
				0) + new Vector3 (
				0,
				fStarSize / 2 * -1 + sprElement.transform.localScale.y * 0.4f * -1,
				0);
			
			sprStarMiddle.transform.position = sprElement.transform.position +
					new Vector3 (
				0,
				fStarSize / 2 * -1 + sprElement.transform.localScale.y * 0.4f * -1,
				0);
			
			sprStarRight.transform.position = sprElement.transform.position + new Vector3 (
				fStarSize + fStarSpace,
				0,
				0) + new Vector3 (
				0,
				fStarSize / 2 * -1 + sprElement.transform.localScale.y * 0.4f * -1,
				0);
			
		}
		
		// Hands the whole page subtree to CDataManager.recursiveLayerAssignment with layer 11; the
		// overview page gets no such call.
		CDataManager.fetch().recursiveLayerAssignment(root.transform, 11);
	}
	
	private void createOverviewUI () {
		GameObject root = new GameObject ();
		root.name = m_strStateName + "OverviewUI";
		// Same parent root as the left page, but every element here is placed around x equal to
		// the screen width, one page to the right.
		root.transform.parent = m_goInterfaceRoot.transform;
		
		// Header
		UILabel LBLheader = NGUITools.AddChild<UILabel> (root);
		LBLheader.gameObject.name = m_strStateName + "Header";
		LBLheader.font = m_fontHeader;
		LBLheader.text = CTextManager.fetch ().getText ("0095_LevelList");
		LBLheader.multiLine = true;
		LBLheader.maxLineCount = 2;
		LBLheader.lineWidth = Mathf.FloorToInt (CStateManager.fetch().m_v2EditorResolution.x * 0.65f);
		LBLheader.MakePixelPerfect ();
		LBLheader.transform.localScale = new Vector3 (
			CStateManager.fetch().m_v2EditorResolution.y * 0.065f,
			CStateManager.fetch().m_v2EditorResolution.y * 0.065f
			);
		// Header sits near the right edge of the overview page, tilted 8 degrees.
		LBLheader.transform.position = new Vector3 (
			CStateManager.fetch().m_v2EditorResolution.x * 0.95f,
			CStateManager.fetch().m_v2EditorResolution.y / 2 * 0.7f,
			-2);
		LBLheader.transform.rotation = Quaternion.Euler (0, 0, 8);
		
		// Sliders
		// Slide indicator
		UISprite sprSlide = NGUITools.AddChild<UISprite> (root);
		sprSlide.name = m_strStateName + "Slide";
		sprSlide.atlas = CGUIAtlasManager.fetch ().get (CGUIAtlasManager.AtlasID.elements00);
		sprSlide.spriteName = "screen_switch_pacr_juf_02";
		sprSlide.MakePixelPerfect ();
		sprSlide.transform.localScale = new Vector3 (
			CStateManager.fetch ().m_v2EditorResolution.x * c_fScrollScale,
			CStateManager.fetch ().m_v2EditorResolution.x * c_fScrollScale * (sprSlide.transform.localScale.y / sprSlide.transform.localScale.x));
		// Mirrors the left page's indicator: placed just past x = width/2 on the left edge of this
		// page, and turned 180 degrees to face back.
		sprSlide.transform.position = new Vector3 (
			CStateManager.fetch ().m_v2EditorResolution.x / 2 + sprSlide.transform.localScale.x / 2,
			0,
			0);
		sprSlide.transform.rotation = Quaternion.Euler (new Vector3 (0, 0, 180));
		
		// Slide text
		UILabel LBLslide = NGUITools.AddChild<UILabel> (root);
		LBLslide.name = m_strStateName + "SlideText";
		LBLslide.font = m_fontContent;
		LBLslide.text = CTextManager.fetch ().getText ("0131_ExitLevelList");
		LBLslide.multiLine = true;
		LBLslide.maxLineCount = 1;
		LBLslide.lineWidth = Mathf.FloorToInt (sprSlide.transform.localScale.y);
		LBLslide.lineHeight = Mathf.FloorToInt (sprSlide.transform.localScale.x);
		LBLslide.MakePixelPerfect ();
		LBLslide.transform.localScale = new Vector3 (
			4.5f,
			4.5f,
			4.5f);
		LBLslide.transform.position = sprSlide.transform.position + new Vector3 (
			CStateManager.fetch ().m_v2EditorResolution.x * 0.008f,
			0,
			-1);
		LBLslide.transform.rotation = Quaternion.Euler (new Vector3 (0, 0, 90));
		
		// Scroll panel containing the elements
		UIPanel panelOverview = NGUITools.AddChild<UIPanel> (root);
		panelOverview.gameObject.name = m_strStateName + "Panel";
		
		// Stored so update can scroll this panel vertically; all overview entries are its children
		// and move with it.
		m_goPanelOverview = panelOverview.gameObject;
		
		BoxCollider boxOverviewPanel = panelOverview.gameObject.AddComponent<BoxCollider> ();
		// Collider the size of a whole page, centered on the overview page at z 5, behind the
		// entries. Presses on empty overview space still hit it and record a collider named
		// 'Panel', which input excludes from taps.
		boxOverviewPanel.size = new Vector3 (
			CStateManager.fetch ().m_v2EditorResolution.x,
			CStateManager.fetch ().m_v2EditorResolution.y);
		boxOverviewPanel.center = new Vector3 (CStateManager.fetch ().m_v2EditorResolution.x, 0, 5);
		
		m_fPanelOverviewLimitLower = 0;
		m_fPanelOverviewLimitUpper = 0;
		
		
		// P&C determination
		Vector3 v3TextPosition = new Vector3 (
			CStateManager.fetch ().m_v2EditorResolution.x,
			CStateManager.fetch ().m_v2EditorResolution.y / 2 - CStateManager.fetch ().m_v2EditorResolution.y * 0.34f,
			4);
		
		// Entry height is 14 percent of the screen height, and the vertical gap is 60 percent of
		// that.
		float fElementSize = CStateManager.fetch ().m_v2EditorResolution.y * 0.14f;
		float fElementSpace = fElementSize * 0.6f;
		
		// The layout cursor starts 0.16 of the height above center at z 4 and drops one gap before
		// the first pack; from there it walks downward through all headers and entries.
		v3TextPosition -= new Vector3 (0, fElementSpace, 0);
		
		float fTextSpace = CStateManager.fetch ().m_v2EditorResolution.y * 0.01f;
		
		int iLevelCount = 0;
		
		// Add the packs
		for (int iPackageIndex = 0; iPackageIndex < CDataManager.fetch ().getPackCount (); iPackageIndex++) {
			
			
			// Locked packs are left out entirely, so they take no vertical space.
			if(!CUnlockManager.fetch().checkPackUnlock(iPackageIndex)){	continue; }
			
			
			// Move to the upper edge of the demanded element
			if (iPackageIndex != 0) {
				// Adds an extra half gap before every pack except the one with index 0, whether or
				// not that pack was shown.
				v3TextPosition -= new Vector3 (0, fElementSpace / 2, 0);
			}
			
			UILabel LBLpackageText = NGUITools.AddWidget<UILabel> (panelOverview.gameObject);
			LBLpackageText.gameObject.name = m_strStateName + "PackIndicator" + iPackageIndex.ToString ();
			LBLpackageText.font = m_fontContent;
			// The pack name key from CDataManager is translated through CTextManager.
			LBLpackageText.text = CTextManager.fetch ().getText (CDataManager.fetch ().getPackName (iPackageIndex));
			LBLpackageText.multiLine = true;
			LBLpackageText.maxLineCount = 1;
			LBLpackageText.lineWidth = Mathf.CeilToInt (CStateManager.fetch ().m_v2EditorResolution.x * 0.68f);
			LBLpackageText.lineHeight = Mathf.CeilToInt (fElementSpace);
			LBLpackageText.transform.localScale = new Vector3 (
				CStateManager.fetch().m_v2EditorResolution.y * 0.04f,
				CStateManager.fetch().m_v2EditorResolution.y * 0.04f
				);
			// The label sits 0.032 of the height below the cursor.
			LBLpackageText.transform.position = v3TextPosition - new Vector3 (0, CStateManager.fetch().m_v2EditorResolution.y * 0.032f);
			LBLpackageText.pivot = UIWidget.Pivot.Left;
			
			
			UISprite sprPackSymbol = NGUITools.AddWidget<UISprite> (panelOverview.gameObject);
			sprPackSymbol.gameObject.name = m_strStateName + "PackSymbol" + iPackageIndex.ToString();
			sprPackSymbol.atlas = CGUIAtlasManager.fetch ().get(CGUIAtlasManager.AtlasID.elements01);
			// The sprite name is built from the pack's animal name, taken from CDataManager.
			sprPackSymbol.spriteName = "pack-symbol-bright-" + CDataManager.fetch ().getPackageAnimal (iPackageIndex) + "_pacr_00";
			sprPackSymbol.MakePixelPerfect ();
			sprPackSymbol.transform.localScale = new Vector3 (
				CStateManager.fetch().m_v2EditorResolution.y * 0.09f * (sprPackSymbol.transform.localScale.x / sprPackSymbol.transform.localScale.y),
				CStateManager.fetch().m_v2EditorResolution.y * 0.09f
				);
			// The symbol sits 0.27 of the width right of the page center, level with the label
			// plus 0.03 of the height.
			sprPackSymbol.transform.position = new Vector3 (
				v3TextPosition.x + CStateManager.fetch().m_v2EditorResolution.x * 0.27f,
				LBLpackageText.transform.position.y + CStateManager.fetch().m_v2EditorResolution.y * 0.03f,
				0);
			
			// Moves the cursor past the header before the entries start.
			v3TextPosition -= new Vector3 (0, fElementSpace / 2 + fTextSpace, 0);
			
			// Each pack lists exactly six entries, regardless of the getLevelCountInPack value
			// that the left page uses.
			for (int iLevelIndex = 0; iLevelIndex < 6; iLevelIndex++) {
				// Running count across all listed packs, starting at 1 for the first entry; it is
				// used only to pick the miniature color.
				iLevelCount++;
				
				// The cursor advances half a gap before each entry and 0.4 of the entry height
				// after it, so each entry's center sits at the cursor.
				v3TextPosition -= new Vector3 (0, fElementSpace / 2, 0);
				
				UISprite sprElement = NGUITools.AddWidget<UISprite> (panelOverview.gameObject);
				// The name 'Element<pack>_<level>' is parsed by input into the pack and level to
				// open.
				sprElement.gameObject.name = m_strStateName + "Element" + iPackageIndex + "_" + iLevelIndex;
				sprElement.atlas = CGUIAtlasManager.fetch ().get (CGUIAtlasManager.AtlasID.elements00);
				sprElement.spriteName = "overview_box_1536x2048_papercraft_juf";
				sprElement.MakePixelPerfect ();
				// Width is 75 percent of the screen width; height keeps the sprite's pixel aspect.
				sprElement.transform.localScale = new Vector3 (
					CStateManager.fetch ().m_v2EditorResolution.x * 0.75f,
					CStateManager.fetch ().m_v2EditorResolution.x * 0.75f / (sprElement.transform.localScale.x/ sprElement.transform.localScale.y)
					);
				sprElement.transform.position = v3TextPosition;
				sprElement.gameObject.AddComponent<BoxCollider> ();
				
				v3TextPosition -= new Vector3 (0, sprElement.transform.localScale.y * 0.4f);
				
				// Check if this is one of the played levels
				if(PlayerPrefs.HasKey("PlayedLevel" + iPackageIndex + "." + iLevelIndex)){
					
					// Square thumbnail slot sized 0.58 × 0.95 of the entry height. Its center sits
					// 0.05 + 0.475 entry heights inside the left edge, one unit nearer on z. With
					// an entry 600 wide and 100 tall, the center is 247.5 left of the entry's
					// center.
					Vector3 v3MiniScale = new Vector3(sprElement.transform.localScale.y * 0.58f * 0.95f, sprElement.transform.localScale.y * 0.58f * 0.95f);
					Vector3 v3MiniPos = sprElement.transform.position - new Vector3( sprElement.transform.localScale.x/2 - sprElement.transform.localScale.y * 0.05f - sprElement.transform.localScale.y * 0.95f/2, 0, 1);
					
					// Generate Miniature
					Vector2[][] loopLevelData = CDataManager.fetch().getLevelTargetShape(iPackageIndex,iLevelIndex);
					List<Vector3> pointShape =  new List<Vector3>();
					if(loopLevelData.Length > 0){
						for(int indexPoint = 0; indexPoint < loopLevelData[0].Length; indexPoint++){
							pointShape.Add(new Vector3(loopLevelData[0][indexPoint].x, loopLevelData[0][indexPoint].y));
						}
					}
					// The miniature is scaled down a further 0.65 and colored by the running
					// count, not by the level index.
					GameObject goTargetMiniature = FoldingTools.createMiniature(pointShape.ToArray(), new Vector2(v3MiniScale.x,v3MiniScale.y) * 0.65f , CColorManager.fetch().getColorMaterial(iLevelCount),new Vector2(v3MiniPos.x,v3MiniPos.y));
					goTargetMiniature.name = "Mini_" + iLevelIndex;
					// Parented to the panel so it scrolls with the entries; this also makes it one
					// of the six children per entry counted at the end.
					goTargetMiniature.transform.parent = panelOverview.transform;
					
					m_lgoMiniatures.Add(goTargetMiniature);
				}
				else{
					// Create placeholder box
					UISprite sprMini = NGUITools.AddWidget<UISprite> (panelOverview.gameObject);
					// Unplayed levels get a placeholder sprite in the same slot, also a single
					// child, so each entry has six children in both cases.
					sprMini.gameObject.name = m_strStateName + "Miniature" + iPackageIndex + "_" + iLevelIndex;
					sprMini.atlas = CGUIAtlasManager.fetch ().get (CGUIAtlasManager.AtlasID.elements01);
					sprMini.spriteName = "level-selection_not-played_pacr_reh_01";
					sprMini.transform.localScale = new Vector3 (
						sprElement.transform.localScale.y * 0.58f * 0.95f ,
						sprElement.transform.localScale.y * 0.58f * 0.95f
						);
					sprMini.transform.position = sprElement.transform.position - new Vector3( sprElement.transform.localScale.x/2 - sprElement.transform.localScale.y * 0.05f - sprElement.transform.localScale.y * 0.95f/2, 0, 1);
				}
				
				UILabel LBLLevel = NGUITools.AddWidget<UILabel> (panelOverview.gameObject);
				// The label name uses pack times 6 plus the level index, which is unique across
				// the list.
				LBLLevel.gameObject.name = m_strStateName + "ElementLevelLabel" + (iPackageIndex * 6 + iLevelIndex).ToString ();
				LBLLevel.font = m_fontContent;
				LBLLevel.text = CDataManager.fetch().getLevelName(iPackageIndex, iLevelIndex);
				LBLLevel.multiLine = true;
				LBLLevel.maxLineCount = 2;
				// Up to two lines, wrapped at 42 percent of the entry width, anchored 30 percent
				// of the width left of center with Left pivot.
				LBLLevel.lineWidth = Mathf.FloorToInt (sprElement.transform.localScale.x * 0.42f);
				LBLLevel.lineHeight = Mathf.FloorToInt (sprElement.transform.localScale.y * 0.5f);
				LBLLevel.transform.localScale = new Vector3 (
					sprElement.transform.localScale.y / 5.5f,
					sprElement.transform.localScale.y / 5.5f,
					sprElement.transform.localScale.y / 5.5f
					);
				LBLLevel.pivot = UIWidget.Pivot.Left;
				LBLLevel.transform.position = sprElement.transform.position - new Vector3 (
					sprElement.transform.localScale.x * 0.3f,
					0,
					2);
				
				
				
				UISprite sprStarLeft = NGUITools.AddWidget<UISprite> (panelOverview.gameObject);
				UISprite sprStarMiddle = NGUITools.AddWidget<UISprite> (panelOverview.gameObject);
				UISprite sprStarRight = NGUITools.AddWidget<UISprite> (panelOverview.gameObject);
				
				sprStarLeft.gameObject.name = m_strStateName + "ElementStarLeft" + iLevelIndex;
				sprStarMiddle.gameObject.name = m_strStateName + "ElementStarMiddle" + iLevelIndex;
				sprStarRight.gameObject.name = m_strStateName + "ElementStarRight" + iLevelIndex;
				
				sprStarLeft.atlas = CGUIAtlasManager.fetch ().get (CGUIAtlasManager.AtlasID.elements00);
				sprStarMiddle.atlas = CGUIAtlasManager.fetch ().get (CGUIAtlasManager.AtlasID.elements00);
				sprStarRight.atlas = CGUIAtlasManager.fetch ().get (CGUIAtlasManager.AtlasID.elements00);
				
				if ((CRatingUtility.star2int(CUnlockManager.fetch().getLevelRating(iPackageIndex,iLevelIndex)) < 1)) {
					sprStarLeft.spriteName = "leveloverview_star-empty_pacr_juf_00";
				} else {
					sprStarLeft.spriteName = "leveloverview_star_pacr_juf_00";
				}
				
				if ((CRatingUtility.star2int(CUnlockManager.fetch().getLevelRating(iPackageIndex,iLevelIndex)) < 2)) {
					sprStarMiddle.spriteName = "leveloverview_star-empty_pacr_juf_00";
				} else {
					sprStarMiddle.spriteName = "leveloverview_star_pacr_juf_00";
				}
				
				if ((CRatingUtility.star2int(CUnlockManager.fetch().getLevelRating(iPackageIndex,iLevelIndex)) < 3)) {
					sprStarRight.spriteName = "leveloverview_star-empty_pacr_juf_00";
				} else {
					sprStarRight.spriteName = "leveloverview_star_pacr_juf_00";
				}
				
				sprStarLeft.MakePixelPerfect ();
				sprStarMiddle.MakePixelPerfect ();
				sprStarRight.MakePixelPerfect ();
				
				float fRelationStarSprite = sprStarLeft.transform.localScale.x / sprStarLeft.transform.localScale.y;
				
				// Star width is 0.42 of the entry height; its height divides by the pixel aspect
				// to keep the sprite's shape.
				sprStarLeft.transform.localScale = new Vector3 (
					sprElement.transform.localScale.y * 0.6f * 0.7f,
					sprElement.transform.localScale.y * 0.6f * 0.7f / fRelationStarSprite);
				
				sprStarMiddle.transform.localScale = new Vector3 (
					sprElement.transform.localScale.y * 0.6f * 0.7f,
					sprElement.transform.localScale.y * 0.6f * 0.7f / fRelationStarSprite);
				
				sprStarRight.transform.localScale = new Vector3 (
					sprElement.transform.localScale.y * 0.6f * 0.7f,
					sprElement.transform.localScale.y * 0.6f * 0.7f / fRelationStarSprite);
				
				// Three adjacent stars, right-aligned. The right star's center is 0.425 of the
				// entry width right of center minus half a star, and the middle and left stars are
				// one and two star widths further left, all one unit nearer on z.
				sprStarLeft.transform.position = sprElement.transform.position 
					+ new Vector3 (sprElement.transform.localScale.x * 0.85f / 2 - sprStarLeft.transform.localScale.x / 2, 0, 0)
					- new Vector3 (sprStarLeft.transform.localScale.x * 2, 0, 1);
				
				sprStarMiddle.transform.position = sprElement.transform.position
					+ new Vector3 (sprElement.transform.localScale.x * 0.85f / 2 - sprStarLeft.transform.localScale.x / 2, 0, 0)
					- new Vector3 (sprStarLeft.transform.localScale.x * 1, 0, 1);
				
				sprStarRight.transform.position = sprElement.transform.position
					+ new Vector3 (sprElement.transform.localScale.x * 0.85f / 2 - sprStarLeft.transform.localScale.x/2, 0, 0)
					- new Vector3 (sprStarLeft.transform.localScale.x * 0, 0, 1);
				
			}
			
		}
		
		// Scroll limits: lower stays 0, and upper is how far the panel must rise for the last
		// entry to come into view.
		m_fPanelOverviewLimitLower = 0;
		// Visible band for the list: the screen height minus 37 and 5 percent of it, leaving 58
		// percent.
		float fVisibleAmount = CStateManager.fetch ().m_v2EditorResolution.y
			- CStateManager.fetch ().m_v2EditorResolution.y * 0.37f
				- CStateManager.fetch ().m_v2EditorResolution.y * 0.05f;
		
		// The top of the list is found by name, as the first entry of pack 0.
		GameObject goFirstElement = GameObject.Find (m_strStateName + "Element0_0");
		// Each entry adds exactly six children (box, miniature or placeholder, label, three
		// stars), so counting six back from the end lands on the last entry's box. Adding or
		// removing a child per entry shifts this result.
		GameObject goLastElement = panelOverview.transform.GetChild (panelOverview.transform.childCount - 6).gameObject;
		
		// Upper limit is the distance from the first to the last entry, minus the visible band,
		// plus one entry height and 8 percent of the screen height as margin. With first y 76,
		// last y -900, height 1000 and entry height 60: 976 - 580 + 60 + 80 = 536.
		m_fPanelOverviewLimitUpper = goFirstElement.transform.position.y 
				- goLastElement.transform.position.y 
				- fVisibleAmount + goLastElement.transform.localScale.y
				+ CStateManager.fetch().m_v2EditorResolution.y * 0.08f;
		// When the whole list fits, the negative value becomes 0 and the list cannot scroll.
		if (m_fPanelOverviewLimitUpper < 0) {
			m_fPanelOverviewLimitUpper = m_fPanelOverviewLimitLower;
		}
		
		
	}
	
	public void startOptions () {
		
		// Prepare interface
		m_bOptions = true;
		CTrackingManager.fetch ().sendSoundMenuEnterEvent (CTrackingManager.Screen.LevelView);
		
		m_goOptions = new GameObject ();
		// Placed under the root, so endState's destruction of the root also removes the popup.
		m_goOptions.transform.parent = m_goInterfaceRoot.transform;
		m_goOptions.name = m_strStateName + "OptionsRoot";
		
		UIPanel pvsOptions = NGUITools.AddChild<UIPanel> (m_goOptions);
		
		pvsOptions.name = m_strStateName + "OptionsPanel";
		UISprite sprOptionsOverlay = NGUITools.AddWidget<UISprite> (pvsOptions.gameObject);
		sprOptionsOverlay.name = m_strStateName + "OptionsOverlay";
		sprOptionsOverlay.atlas = CGUIAtlasManager.fetch().get (CGUIAtlasManager.AtlasID.background00);
		sprOptionsOverlay.spriteName = "overlay";
		sprOptionsOverlay.MakePixelPerfect ();
		// Full-screen overlay drawn at z -5, in front of both pages.
		sprOptionsOverlay.transform.localScale = new Vector3 (
			CStateManager.fetch ().m_v2EditorResolution.x,
			CStateManager.fetch ().m_v2EditorResolution.y);
		sprOptionsOverlay.transform.position = new Vector3 (0, 0, -5);
		
		UISprite sprOptionsBackground = NGUITools.AddWidget<UISprite> (pvsOptions.gameObject);
		sprOptionsBackground.name = m_strStateName + "OptionsBackground";
		sprOptionsBackground.atlas = CGUIAtlasManager.fetch().get (CGUIAtlasManager.AtlasID.background00);
		sprOptionsBackground.spriteName = "popup-2_pacr_juf_00";
		sprOptionsBackground.MakePixelPerfect ();
		// The popup is 90 percent of the screen width, with height from the sprite aspect,
		// centered in front of the overlay.
		sprOptionsBackground.transform.localScale = new Vector3 (CStateManager.fetch ().m_v2EditorResolution.x * 0.9f,
			CStateManager.fetch ().m_v2EditorResolution.x * 0.9f * sprOptionsBackground.transform.localScale.y / sprOptionsBackground.transform.localScale.x, 0);
		sprOptionsBackground.transform.position = new Vector3 (0, 0, -6);
		
		UILabel LBLOptionsHeader = NGUITools.AddWidget<UILabel> (pvsOptions.gameObject);
		LBLOptionsHeader.name = m_strStateName + "OptionsHeader";
		LBLOptionsHeader.font = m_fontHeader;
		LBLOptionsHeader.text = CTextManager.fetch ().getText ("0145_OptionsHeader");
		LBLOptionsHeader.MakePixelPerfect ();
		// Header and icon sizes are fractions of the popup's size, so the popup's contents scale
		// together with it.
		LBLOptionsHeader.transform.localScale = new Vector3 (
			sprOptionsBackground.transform.localScale.y * 0.08f,
			sprOptionsBackground.transform.localScale.y * 0.08f);
		LBLOptionsHeader.transform.position = sprOptionsBackground.transform.position + new Vector3 (
			0,
			sprOptionsBackground.transform.localScale.y * 0.37f,
			-1);
		
		UISprite sprOptionsMusicIcon = NGUITools.AddWidget<UISprite> (pvsOptions.gameObject);
		sprOptionsMusicIcon.name = m_strStateName + "OptionsMusicIcon";
		sprOptionsMusicIcon.atlas = CGUIAtlasManager.fetch().get (CGUIAtlasManager.AtlasID.buttons00);
		// Icons and labels show the mute state at the moment the popup opens; input swaps them on
		// each toggle.
		if (CSoundManager.fetch ().MuteMusic) {
			sprOptionsMusicIcon.spriteName = "button_music-off_pacr_juf_00";
		} else {
			sprOptionsMusicIcon.spriteName = "button_music-on_pacr_juf_00";
		}
		sprOptionsMusicIcon.MakePixelPerfect ();
		sprOptionsMusicIcon.transform.localScale = new Vector3 (
			sprOptionsBackground.transform.localScale.x * 0.2f,
			sprOptionsBackground.transform.localScale.x * 0.2f);
		// The music icon sits 0.3 popup widths left of the header and 0.17 popup heights below it.
		sprOptionsMusicIcon.transform.position = LBLOptionsHeader.transform.position - new Vector3 (
			sprOptionsBackground.transform.localScale.x * 0.3f,
			sprOptionsBackground.transform.localScale.y * 0.17f);
		
		BoxCollider colMusicButtonCollider = sprOptionsMusicIcon.gameObject.AddComponent<BoxCollider> ();
		// The collider covers 60 percent of the icon in each axis; input checks its name, ending
		// in 'OptionsMusicIcon'.
		colMusicButtonCollider.size = new Vector3 (0.6f, 0.6f, 0.6f);
		
		UISprite sprOptionsSoundIcon = NGUITools.AddWidget<UISprite> (pvsOptions.gameObject);
		sprOptionsSoundIcon.name = m_strStateName + "OptionsSoundIcon";
		sprOptionsSoundIcon.atlas = CGUIAtlasManager.fetch().get (CGUIAtlasManager.AtlasID.buttons00);
		if (CSoundManager.fetch ().MuteSFX) {
			sprOptionsSoundIcon.spriteName = "button_sound-off_pacr_juf_00";
		} else {
			sprOptionsSoundIcon.spriteName = "button_sound-on_pacr_juf_00";
		}
		sprOptionsSoundIcon.MakePixelPerfect ();
		sprOptionsSoundIcon.transform.localScale = new Vector3 (
			sprOptionsBackground.transform.localScale.x * 0.2f,
			sprOptionsBackground.transform.localScale.x * 0.2f);
		sprOptionsSoundIcon.transform.position = sprOptionsMusicIcon.transform.position - new Vector3 (
			0,
			sprOptionsBackground.transform.localScale.y * 0.14f);
		
		BoxCollider colSoundButtonCollider = sprOptionsSoundIcon.gameObject.AddComponent<BoxCollider> ();
		colSoundButtonCollider.size = new Vector3 (0.6f, 0.6f, 0.6f);
		
		
		UILabel LBLOptionsMusicText = NGUITools.AddWidget<UILabel> (pvsOptions.gameObject);
		// input looks this name up with GameObject.Find to change the text after a toggle.
		LBLOptionsMusicText.name = m_strStateName + "OptionsMusicText";
		LBLOptionsMusicText.font = m_fontContent;
		
		if (CSoundManager.fetch ().MuteMusic) {
			LBLOptionsMusicText.text = CTextManager.fetch ().getText ("0148_MusicOff");
		} else {
			LBLOptionsMusicText.text = CTextManager.fetch ().getText ("0149_MusicOn");
		}
		
		LBLOptionsMusicText.MakePixelPerfect ();
		LBLOptionsMusicText.transform.localScale = new Vector3 (sprOptionsBackground.transform.localScale.y * 0.06f, sprOptionsBackground.transform.localScale.y * 0.06f);
		// Offset right of the icon by 0.1 popup widths plus half the label's rendered width
		// (relativeSize times scale).
		LBLOptionsMusicText.transform.position = sprOptionsMusicIcon.transform.position + new Vector3 (
			sprOptionsBackground.transform.localScale.x * 0.1f + LBLOptionsMusicText.relativeSize.x * LBLOptionsMusicText.transform.localScale.x / 2, 0);
		
		
		LBLOptionsMusicText.pivot = UIWidget.Pivot.Left;
		
		UILabel LBLOptionsSoundText = NGUITools.AddWidget<UILabel> (pvsOptions.gameObject);
		LBLOptionsSoundText.name = m_strStateName + "OptionsSoundText"; 
		LBLOptionsSoundText.font = m_fontContent;
		
		if (CSoundManager.fetch ().MuteSFX) {
			LBLOptionsSoundText.text = CTextManager.fetch ().getText ("0146_SoundOff");
		} else {
			LBLOptionsSoundText.text = CTextManager.fetch ().getText ("0147_SoundOn");
		}
		
		LBLOptionsSoundText.MakePixelPerfect ();
		LBLOptionsSoundText.transform.localScale = new Vector3 (sprOptionsBackground.transform.localScale.y * 0.06f, sprOptionsBackground.transform.localScale.y * 0.06f);
		LBLOptionsSoundText.transform.position = sprOptionsSoundIcon.transform.position + new Vector3 (
			sprOptionsBackground.transform.localScale.x * 0.1f + LBLOptionsSoundText.relativeSize.x * LBLOptionsSoundText.transform.localScale.x / 2, 0);
		
		
		
		LBLOptionsSoundText.pivot = UIWidget.Pivot.Left;
		
		UISprite sprOptionsHyphen = NGUITools.AddWidget<UISprite> (pvsOptions.gameObject);
		sprOptionsHyphen.name = m_strStateName + "OptionsHyphen";
		sprOptionsHyphen.atlas = CGUIAtlasManager.fetch().get (CGUIAtlasManager.AtlasID.elements00);
		sprOptionsHyphen.spriteName = "options_hyphen_pacr_juf_00";
		sprOptionsHyphen.MakePixelPerfect ();
		sprOptionsHyphen.transform.localScale = new Vector3 (
			sprOptionsBackground.transform.localScale.x * 0.9f,
			sprOptionsBackground.transform.localScale.x * 0.9f / (sprOptionsHyphen.transform.localScale.x / sprOptionsHyphen.transform.localScale.y));
		// Divider across the popup, centered at x 0, 0.1 popup heights below the sound icon.
		sprOptionsHyphen.transform.position = new Vector3 (
			0,
			sprOptionsSoundIcon.transform.position.y, sprOptionsSoundIcon.transform.position.z) - new Vector3 (0, sprOptionsBackground.transform.localScale.y * 0.1f, 0);
		
		UISprite sprOptionsHome = NGUITools.AddWidget<UISprite> (pvsOptions.gameObject);
		sprOptionsHome.name = m_strStateName + "OptionsHome";
		sprOptionsHome.atlas = CGUIAtlasManager.fetch().get (CGUIAtlasManager.AtlasID.buttons00);
		sprOptionsHome.spriteName = "button_home_pacr_juf_00";
		sprOptionsHome.MakePixelPerfect ();
		sprOptionsHome.transform.localScale = new Vector3 (
			sprOptionsBackground.transform.localScale.x * 0.113f,
			sprOptionsBackground.transform.localScale.x * 0.113f);
		// The home button sits 0.2 popup heights below the sound icon.
		sprOptionsHome.transform.position = sprOptionsSoundIcon.transform.position - new Vector3 (
			0,
			sprOptionsBackground.transform.localScale.y * 0.2f);
		
		sprOptionsHome.gameObject.AddComponent<BoxCollider> ();
		
		UISprite sprOptionsConfirm = NGUITools.AddWidget<UISprite> (pvsOptions.gameObject);
		sprOptionsConfirm.name = m_strStateName + "OptionsConfirm";
		sprOptionsConfirm.atlas = CGUIAtlasManager.fetch().get (CGUIAtlasManager.AtlasID.buttons00);
		sprOptionsConfirm.spriteName = "button_confirm_pacr_juf_00";
		sprOptionsConfirm.MakePixelPerfect ();
		sprOptionsConfirm.transform.localScale = new Vector3 (
		sprOptionsBackground.transform.localScale.x * 0.145f, 
		sprOptionsBackground.transform.localScale.x * 0.145f);
		// The confirm button is inset from the popup's bottom-right corner: 0.18 popup widths in
		// from the right and 0.138 popup heights up from the bottom.
		sprOptionsConfirm.transform.position = new Vector3(
			sprOptionsBackground.transform.localScale.x / 2,
			sprOptionsBackground.transform.localScale.y * -0.5f,
				sprOptionsSoundIcon.transform.position.z) + new Vector3 (
			0,
			sprOptionsBackground.transform.localScale.y * 0.138f,
			0) - new Vector3 (
			sprOptionsBackground.transform.localScale.x * 0.18f,
			0,
			0);
		
		sprOptionsConfirm.gameObject.AddComponent<BoxCollider> ();
		
	}
	
	public void endOptions () {
		
		// Guarded by m_bOptions, so calling it with the popup closed does nothing, and the close
		// event is sent once per opening.
		if (m_bOptions) {
			m_bOptions = false;
			CTrackingManager.fetch ().sendSoundMenuCloseEvent (CTrackingManager.Screen.LevelView);
			
			// Deinit interface
			Object.DestroyImmediate (m_goOptions);
			m_goOptions = null;
		}
		
	}
	
	/// <summary>
	/// Per-frame movement. While pressed outside the options popup, it applies the drag on the
	/// decided axis. Otherwise it snaps the pages to the nearest side and lets the overview coast.
	/// </summary>
	public void update (float dt) {
		
		
		// Dragging only happens while the button is held and the popup is closed; otherwise the
		// else branch snaps and coasts, and that branch also runs while the popup is open.
		if (m_bMouseDown && !m_bOptions) {
			m_fTimeSinceMouseDown += dt;
			
			// Check if a decision has to be made
			Vector2 v2Differ = m_v2MouseOrigin - new Vector2 (Input.mousePosition.x, Input.mousePosition.y);
			// Mathf.Sign(v) * v is the absolute value, so once the press moves more than 12 pixels
			// the larger axis wins, and a tie counts as vertical. For a move of 10 across and 8
			// up, the magnitude 12.8 passes and the press becomes a swipe.
			if (!m_bDecidedInput && v2Differ.magnitude > 12) {
				
				// Swipe is the first priority
				if (Mathf.Sign (v2Differ.x) * v2Differ.x > Mathf.Sign (v2Differ.y) * v2Differ.y) {
					m_bDecidedInput = true;
					m_bSwipe = true;
					m_bPanelOverview = false;
				} else {
					m_bDecidedInput = true;
					m_bSwipe = false;
					m_bPanelOverview = true;
				}
			}
			
			
			// Move according to mouse input
			if (m_bDecidedInput) {
				
				if (m_bSwipe) {
					// Moves by the change since the last frame times 0.1, so dragging right raises
					// x; clamping then keeps x between minus the width and 0.
					m_goInterfaceRoot.transform.position = m_goInterfaceRoot.transform.position - new Vector3 ((m_v2Mouse.x - Input.mousePosition.x) * c_fScrollScale, 0, 0);
					
					// Limit movement
					if (m_goInterfaceRoot.transform.position.x < m_fRootLimitLeft) {
						m_goInterfaceRoot.transform.position = new Vector3 (m_fRootLimitLeft, m_goInterfaceRoot.transform.position.y);
					}
					if (m_goInterfaceRoot.transform.position.x > m_fRootLimitRight) {
						m_goInterfaceRoot.transform.position = new Vector3 (m_fRootLimitRight, m_goInterfaceRoot.transform.position.y);
					}
					
				} else if (m_bPanelOverview) {
					
					// Does the same for the overview panel's y, clamped to its scroll range; this
					// scrolls the overview whichever page the press started on.
					m_goPanelOverview.transform.position = m_goPanelOverview.transform.position - new Vector3 (0, (m_v2Mouse.y - Input.mousePosition.y) * c_fScrollScale, 0);
					
					// Limit movement
					if (m_goPanelOverview.transform.position.y < m_fPanelOverviewLimitLower) {
						m_goPanelOverview.transform.position = new Vector3 (m_goPanelOverview.transform.position.x, m_fPanelOverviewLimitLower);
					}
					if (m_goPanelOverview.transform.position.y > m_fPanelOverviewLimitUpper) {
						m_goPanelOverview.transform.position = new Vector3 (m_goPanelOverview.transform.position.x, m_fPanelOverviewLimitUpper);
					}	
					
					// Raw pixel delta for this frame, kept as the starting speed for inertia.
					m_fScrollSpeedCurrent = m_v2Mouse.y - Input.mousePosition.y;
					
				}
				
				
				
			}
			
			// Updated after moving, so the next frame measures only new movement.
			m_v2Mouse = Input.mousePosition;
			
		} else {
			
			
			// Center to the nearest hotspot
			if ((m_bSwipeAnchoredLeft && m_goInterfaceRoot.transform.position.x >= m_fRootLimitLeft * 0.25f)
					|| ((!m_bSwipeAnchoredLeft && m_goInterfaceRoot.transform.position.x > m_fRootLimitLeft * 0.75f))) {
				// Snapping uses hysteresis. On the pack page (anchored) the root returns right
				// unless dragged past a quarter width; on the overview page it returns left unless
				// dragged back past a quarter. With width 1000 on the pack page, x -240 springs
				// back and x -260 moves on to the overview. For a given anchor the two tests
				// exclude each other.
				m_goInterfaceRoot.transform.position = new Vector3 (m_goInterfaceRoot.transform.position.x + m_fSwipeSpeed * dt, m_goInterfaceRoot.transform.position.y);
			}
		
			if ((m_bSwipeAnchoredLeft && m_goInterfaceRoot.transform.position.x < m_fRootLimitLeft * 0.25)
					|| ((!m_bSwipeAnchoredLeft && m_goInterfaceRoot.transform.position.x <= m_fRootLimitLeft * 0.75f))) {
				m_goInterfaceRoot.transform.position = new Vector3 (m_goInterfaceRoot.transform.position.x - m_fSwipeSpeed * dt, m_goInterfaceRoot.transform.position.y);
			}
			
			// Reaching a limit fixes the anchor and ends swipe mode. While at rest at either
			// limit, the root steps past it each frame and is clamped back here.
			if (m_goInterfaceRoot.transform.position.x > m_fRootLimitRight) {
				m_goInterfaceRoot.transform.position = new Vector3 (m_fRootLimitRight, m_goInterfaceRoot.transform.position.y);
				m_bSwipeAnchoredLeft = true;
				m_bSwipe = false;
			}
		
			if (m_goInterfaceRoot.transform.position.x < m_fRootLimitLeft) {
				m_goInterfaceRoot.transform.position = new Vector3 (m_fRootLimitLeft, m_goInterfaceRoot.transform.position.y);
				m_bSwipeAnchoredLeft = false;
				m_bSwipe = false;
			}
		
			// Inertia overview scrolling
			if (m_bPanelOverview) {
				
				// Coasts by the stored speed per second, then reduces its magnitude by 60 per
				// second. A last delta of -20 pixels moves the panel up at 20 units per second and
				// stops after (20 - 5) / 60 = 0.25 seconds, about 3 units later.
				m_goPanelOverview.transform.position = new Vector3 (m_goPanelOverview.transform.position.x, m_goPanelOverview.transform.position.y - m_fScrollSpeedCurrent * dt);
				m_fScrollSpeedCurrent -= Mathf.Sign (m_fScrollSpeedCurrent) * m_fScrollSpeedDeceleration * dt;
				
				// Hitting either limit clamps the panel and stops coasting.
				if (m_goPanelOverview.transform.position.y < m_fPanelOverviewLimitLower) {
					m_bPanelOverview = false;
					m_goPanelOverview.transform.position = new Vector3 (m_goPanelOverview.transform.position.x, m_fPanelOverviewLimitLower);
				}
				if (m_goPanelOverview.transform.position.y > m_fPanelOverviewLimitUpper) {
					m_bPanelOverview = false;
					m_goPanelOverview.transform.position = new Vector3 (m_goPanelOverview.transform.position.x, m_fPanelOverviewLimitUpper);
				}
				
				// Coasting ends once the speed's magnitude is 5 or less.
				if (m_fScrollSpeedCurrent * Mathf.Sign (m_fScrollSpeedCurrent) <= 5) {
					m_bPanelOverview = false;
				}
				
			}
			
		}
		
		
	}

	public void input () {
		
		
		// On press, records the start positions and the collider under the pointer; nothing is
		// decided yet.
		if (!m_bMouseDown && Input.GetMouseButtonDown (0)) {
			m_bMouseDown = true;
			m_fTimeSinceMouseDown = 0;
			m_v2Mouse = Input.mousePosition;
			m_v2MouseOrigin = Input.mousePosition;
			
			// Ray from the pointer's world point toward +z, into the scene.
			Ray camRay = new Ray (CStateManager.fetch().m_camPrimary.ScreenToWorldPoint (Input.mousePosition), new Vector3 (0, 0, 10));
			RaycastHit hit;
			if (Physics.Raycast (camRay, out hit, Mathf.Infinity)) {
				
				
				// The pack page rectangle is one screen wide in world space, centered on the
				// root's x; the overview rectangle is the next screen width to its right. Both
				// follow the root, so after a swipe to the overview the pointer falls in the
				// second one.
				Rect standartRect = new Rect(
					m_goInterfaceRoot.transform.position.x - CStateManager.fetch().m_v2EditorResolution.x / 2,
					CStateManager.fetch().m_v2EditorResolution.y / 2 * -1,
					CStateManager.fetch().m_v2EditorResolution.x,
					CStateManager.fetch().m_v2EditorResolution.y);
				
				Rect overviewRect = new Rect(
					m_goInterfaceRoot.transform.position.x + CStateManager.fetch().m_v2EditorResolution.x / 2,
					CStateManager.fetch().m_v2EditorResolution.y / 2 * -1,
					CStateManager.fetch().m_v2EditorResolution.x,
					CStateManager.fetch().m_v2EditorResolution.y);
				
				// Only the ray origin's x and y are tested. A hit outside both rectangles leaves
				// the collider null and the previous page flag unchanged.
				if (standartRect.Contains (camRay.origin)) {
					m_colClickedButton = hit.collider;
					m_bClickedStandart = true;
				
				} else if (overviewRect.Contains (camRay.origin)) {
					m_colClickedButton = hit.collider;
					m_bClickedStandart = false;
				
				}
				
			}
			
		} else if (m_bMouseDown && Input.GetMouseButtonUp (0)) {
			m_bMouseDown = false;
			
			Ray camRay = new Ray (CStateManager.fetch().m_camPrimary.ScreenToWorldPoint (Input.mousePosition), new Vector3 (0, 0, 10));
			RaycastHit hit;
			
			// Open the level immediately
			if (!m_bOptions) {
				
				// A press counts as a tap only if it started on a collider, never moved far enough to
				// become a swipe or scroll and was released within 0.6 seconds.
				if (!m_bDecidedInput && m_fTimeSinceMouseDown < 0.6f && m_colClickedButton != null
					 && Physics.Raycast (camRay, out hit, Mathf.Infinity)) {
					
					// Handles a left-page tile. The panel and options colliders are excluded, and
					// for int.Parse the name must be 'Element' followed by the level index, as set
					// in createStandartUI.
					if (m_bClickedStandart && m_colClickedButton.name != m_strStateName + "Panel" && m_colClickedButton.name != m_strStateName + "Options" 
							&& hit.collider == m_colClickedButton) {
						
						int iClickedPack = m_iPackId; 
						
						int iClickedLevel = int.Parse (m_colClickedButton.name.Replace (m_strStateName + "Element", string.Empty));
						
						// A locked level only plays a sound, unless Left Control is held, which
						// opens it anyway.
						if (CUnlockManager.fetch ().checkLevelUnlock (iClickedPack, iClickedLevel) || Input.GetKey (KeyCode.LeftControl)) {
							CSoundManager.fetch().playSound (CSoundManager.SFX.level_select);
							CTrackingManager.fetch ().sendSelectLevelEvent (CTrackingManager.Screen.LevelView);
							CStateManager.fetch ().switchState ("Fold", iClickedPack, iClickedLevel);
						} else {
							CSoundManager.fetch().playSound (CSoundManager.SFX.level_locked);
						}
						
					} else if (!m_bClickedStandart && m_colClickedButton.name != m_strStateName + "Panel" && m_colClickedButton.name != m_strStateName + "Options" 
							&& hit.collider == m_colClickedButton) { 
						
						// Removing all digits and underscores turns 'LevelViewElement2_4' into
						// 'LevelViewElement', which matches any overview entry box whatever its
						// indices.
						string strButtonType = m_colClickedButton.name.Replace ("0", string.Empty).Replace ("1", string.Empty).Replace ("2", string.Empty)
							.Replace ("3", string.Empty).Replace ("4", string.Empty).Replace ("5", string.Empty).Replace ("6", string.Empty).Replace ("7", string.Empty)
								.Replace ("8", string.Empty).Replace ("9", string.Empty).Replace ("_", string.Empty);
						
						if (strButtonType == m_strStateName + "Element" && hit.collider == m_colClickedButton) {
							
							CSoundManager.fetch().playSound (CSoundManager.SFX.level_select);
							// Splits the remaining '2_4' into pack 2 and level 4; overview entries
							// open without an unlock check.
							string[] strParts = m_colClickedButton.name.Replace (m_strStateName + "Element", string.Empty).Split ('_');
							
							CTrackingManager.fetch ().sendSelectLevelEvent (CTrackingManager.Screen.LevelView_Overview);
							CStateManager.fetch ().switchState ("Fold", int.Parse (strParts [0]), int.Parse (strParts [1]));
						}
						
						// A name that reduces to one ending in 'Locked' only plays the locked
						// sound.
						if(strButtonType == m_strStateName + "Locked" && hit.collider == m_colClickedButton){
							CSoundManager.fetch().playSound (CSoundManager.SFX.level_locked);
						}
						
					} else if (m_colClickedButton.name == m_strStateName + "Options" && hit.collider == m_colClickedButton) {
						// The options button opens the popup from either page, because the earlier
						// branches exclude its name.
						CSoundManager.fetch().playSound (CSoundManager.SFX.button);
						startOptions ();
					}
					
				}
				
			} else {
				
				// Popup taps need no time or movement check, since update does not track presses
				// while the popup is open.
				if (m_colClickedButton != null && Physics.Raycast (camRay, out hit, Mathf.Infinity)) {
					
					// Music
					if (m_colClickedButton.name == m_strStateName + "OptionsMusicIcon" && hit.collider == m_colClickedButton) {
						CSoundManager.fetch().playSound (CSoundManager.SFX.button);
						CSoundManager.fetch ().MuteMusic = !CSoundManager.fetch ().MuteMusic;
						if (CSoundManager.fetch ().MuteMusic) {
							hit.collider.gameObject.GetComponent<UISprite> ().spriteName = "button_music-off_pacr_juf_00";
							GameObject.Find (m_strStateName + "OptionsMusicText").GetComponent<UILabel>().text = CTextManager.fetch ().getText ("0148_MusicOff");
						} else {
							hit.collider.gameObject.GetComponent<UISprite> ().spriteName = "button_music-on_pacr_juf_00";
							GameObject.Find (m_strStateName + "OptionsMusicText").GetComponent<UILabel>().text = CTextManager.fetch ().getText ("0149_MusicOn");
						}
						
					} else if (m_colClickedButton.name == m_strStateName + "OptionsSoundIcon" && hit.collider == m_colClickedButton) {
							// The sound toggle flips the SFX mute first and plays the click sound
							// after the change.
							CSoundManager.fetch ().MuteSFX = !CSoundManager.fetch ().MuteSFX;
						if (CSoundManager.fetch ().MuteSFX) {
							hit.collider.gameObject.GetComponent<UISprite> ().spriteName = "button_sound-off_pacr_juf_00";
							GameObject.Find (m_strStateName + "OptionsSoundText").GetComponent<UILabel>().text = CTextManager.fetch ().getText ("0146_SoundOff");
						} else {
							hit.collider.gameObject.GetComponent<UISprite> ().spriteName = "button_sound-on_pacr_juf_00";
							GameObject.Find (m_strStateName + "OptionsSoundText").GetComponent<UILabel>().text = CTextManager.fetch ().getText ("0147_SoundOn");
						}
						CSoundManager.fetch().playSound (CSoundManager.SFX.button);
					} else if (m_colClickedButton.name == m_strStateName + "OptionsHome" && hit.collider == m_colClickedButton) {
						// Home
						CSoundManager.fetch().playSound (CSoundManager.SFX.button);
						
						// Reset
						CStateManager.fetch ().switchState ("PackView", 0, 0);
					} else if (m_colClickedButton.name == m_strStateName + "OptionsConfirm" && hit.collider == m_colClickedButton) {
						// Confirm
						CSoundManager.fetch().playSound (CSoundManager.SFX.button);
						
						// Confirm closes the popup; the pages beneath stay where they were.
						endOptions ();
					}
					
				}
				
				
			}
			
			// Reset on every release so the next press starts undecided and without a target. The
			// swipe and scroll flags are left alone so update can finish snapping and coasting.
			m_bDecidedInput = false;
			m_colClickedButton = null;
			
		}
		
		
		
	}
	
	public void updateGUI () {
		
		// Check if the return button was pressed
		if (Input.GetKeyDown (KeyCode.Escape) && !m_bReturnButton) {
			// Escape closes the popup if it is open, and otherwise returns to PackView with 0, 0;
			// the latch stops one held key from doing both.
			m_bReturnButton = true;
			if (m_bOptions) {
				endOptions ();
			} else {
				CStateManager.fetch ().switchState ("PackView", 0, 0);
			}
		}
		
		if (Input.GetKeyUp (KeyCode.Escape)) {
			// Releasing the key re-arms the latch.
			m_bReturnButton = false;
		}
		
	}
	
}
