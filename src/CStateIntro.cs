/*
 * Shows a logo splash screen as a game state, then hands control to the "PackView" state.
 * startState builds a root object holding an NGUI panel with the logo sprite. update counts a
 * timer down and input watches for a left click; either one triggers the switch. endState removes
 * everything startState created.
 */
using UnityEngine;

public class CStateIntro : IState
{
    UIAtlas m_atlasInterface;
    GameObject m_goInterfaceRoot;
    
    string m_strStateName = "Intro";
    /// <summary>
    /// Seconds left before the automatic switch; set only when the object is constructed.
    /// </summary>
    float m_fIntroTimer = 5.0f;           
    
    public CStateIntro() { }               
    
    public void startState()
    {
        m_atlasInterface = Resources.Load<UIAtlas>(CStateManager.fetch().m_strInterfaceAtlasPath + "AtlasLogo00");
        
        m_goInterfaceRoot = new GameObject();
        m_goInterfaceRoot.name = m_strStateName + "Root";
        
        UIPanel panelNewGame = NGUITools.AddChild<UIPanel>(m_goInterfaceRoot);
        panelNewGame.gameObject.name = m_strStateName + "Canvas";
        
        UISprite logo = NGUITools.AddWidget<UISprite>(panelNewGame.gameObject);
        logo.gameObject.name = m_strStateName + "Logo";
        logo.atlas = m_atlasInterface;
        logo.spriteName = "bg_logo_final_2048";
        logo.MakePixelPerfect();
        logo.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
        // Keeps the logo's width-to-height ratio from the pixel-perfect scale while fixing its
        // height at 60; a 2048×1024 scale gives ratio 2, so the result is 120×60.
        float fRatio = logo.transform.localScale.x / logo.transform.localScale.y;
        logo.transform.localScale = new Vector3(60.0f * fRatio, 60.0f, 0.0f);
    }
    public void endState()
    {
        // Destroying the root also destroys its child panel and the logo.
        GameObject.DestroyImmediate(m_goInterfaceRoot);
        m_goInterfaceRoot = null; 
    }
    
    public void update(float dt)
    {
        m_fIntroTimer -= dt;
        
        if(m_fIntroTimer < 0.0f)
        {
            CStateManager.fetch().switchState( "PackView", 0, 0);
        }
    }
    
    public void input()
    {
        // Button 0 is the left button; a click skips the rest of the countdown.
        if (Input.GetMouseButtonDown(0))
        {
            CStateManager.fetch().switchState( "PackView", 0, 0);
        }
    }
    
    public void updateGUI() { }
}
