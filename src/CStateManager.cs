/*
 * Single shared instance that builds the primary orthographic camera, records screen aspect data
 * and, on Android or iOS players, starts Adjust tracking. It holds one active IState: update calls
 * that state's input and then its update, updateGUI forwards GUI updates, and switchState ends the
 * old state before it creates and starts a new one. The last-state fields let views remember which
 * pack and scroll position to return to. Two debug helpers create and remove on-screen text
 * labels.
 */
using UnityEngine;
using System;
using com.adjust.sdk;

public class CStateManager {
    public Vector2 m_v2EditorResolution = Vector2.zero;
    public Vector2 m_v2OptimalResolution = Vector2.zero;
    public Vector2 m_v2DeviceResolution = Vector2.zero;
    public float m_fAspect;

    public Camera m_camPrimary;

    public string m_strInterfaceAtlasPath;

    IState m_iCurrentState;

    //memory for states
    public string m_strLastState = "PackView";
    public int m_iLastPack = 1;
    public Vector2 m_v2LastScroll = Vector2.zero;

    #region constructors
    private CStateManager()
    {
        m_v2DeviceResolution = new Vector2(Screen.currentResolution.width, Screen.currentResolution.height);
        // For a 1920 x 1080 screen the aspect is 1920 / 1080 ≈ 1.78; in the editor it is forced to
        // 0.75.
        m_fAspect = m_v2DeviceResolution.x / m_v2DeviceResolution.y;

        if (UnityEngine.Application.isEditor)
        {
            m_fAspect = (3.0f / 4.0f);
        }

        m_strInterfaceAtlasPath = "Atlases/4.3/Interface/";

        // Height 100 matches orthographicSize 50, which is half the view height, so the view spans
        // 100 units vertically and 100 * aspect horizontally.
        m_v2EditorResolution = new Vector2(100 * m_fAspect, 100.0f);

        GameObject newCam = new GameObject();
        m_camPrimary = newCam.AddComponent<Camera>();
        m_camPrimary.name = "PrimaryCamera";
        m_camPrimary.orthographic = true;
        m_camPrimary.orthographicSize = 50;
        m_camPrimary.nearClipPlane = 0;
        m_camPrimary.farClipPlane = 100;
        m_camPrimary.backgroundColor = Color.white;

        // At z = -20 the camera looks along +z, so content near z = 0 lies inside its 0 to 100
        // clip range.
        m_camPrimary.transform.position = new Vector3(0, 0, -20);

        newCam.AddComponent<AudioListener>();

        // Tracking starts only in Android and iOS players, each with its own app token; other
        // platforms skip it.
        if (Application.platform == RuntimePlatform.Android)
        {
            Adjust.appDidLaunch("YOUR_ANDROID_ADJUST_APP_TOKEN", AdjustUtil.AdjustEnvironment.Production, AdjustUtil.LogLevel.Verbose, true);
            Adjust.setEnabled(true);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Adjust.appDidLaunch("YOUR_IOS_ADJUST_APP_TOKEN", AdjustUtil.AdjustEnvironment.Production, AdjustUtil.LogLevel.Verbose, true);
            Adjust.setEnabled(true);
        }
    }


    private static CStateManager s_instance = null;
    public static CStateManager fetch()
    {
        if (s_instance == null)
        {
            s_instance = new CStateManager();
        }

        return s_instance;
    }
    //game loop
    public void update(float dt)
    {
        if (m_iCurrentState != null)
        {
            m_iCurrentState.input();
            m_iCurrentState.update(dt);
        }
    }

    public void updateGUI()
    {
        if (m_iCurrentState != null)
        {
            m_iCurrentState.updateGUI();
        }
    }

    //change state
    public void switchState(string type, int pack = 0, int level = 0)
    {
        // The outgoing state is ended before the new one is constructed.
        if (m_iCurrentState != null)
        {
            m_iCurrentState.endState();
        }

        switch (type)
        {
            case "Intro":
                m_iCurrentState = new CStateIntro();
                break;
            case "PackView":
                m_iCurrentState = new CStatePackView();
                break;
            case "Shop":
                m_iCurrentState = new CStatePackView();
                break;
            case "LevelView":
                m_iCurrentState = new CStateLevelView(pack);
                break;
            case "Fold":
                m_iCurrentState = new CStateFold(pack, level);
                break;
        }

        m_iCurrentState.startState();
        // A "Shop" request builds a pack view, and callShop runs only after startState has set
        // that view up.
        if (type == "Shop")
        {
            (m_iCurrentState as CStatePackView).callShop();
        }
    }

    //debug methods
    public void createDebugMessage(string newText)
    {
        // The label hangs under a new root named "DebugRoot", which deleteDebugs finds by that
        // name.
        GameObject debugRoot = new GameObject();
        debugRoot.name = "DebugRoot";

        UILabel debugMessage = NGUITools.AddWidget<UILabel>(debugRoot);
        debugMessage.name = "DebugMessage";
        debugMessage.text = newText;
        debugMessage.font = Resources.Load<UIFont>("Fonts/Arial");
        debugMessage.color = Color.black;
        // Both axes are divided by relativeSize.x and halved, so the label keeps its proportions.
        debugMessage.transform.localScale = new Vector3(0.5f * debugMessage.transform.localScale.x / debugMessage.relativeSize.x, 0.5f * debugMessage.transform.localScale.y / debugMessage.relativeSize.x);
    }

    public void deleteDebugs()
    {
        // GameObject.Find returns a single match, so each call removes one debug root.
        UnityEngine.Object.DestroyImmediate(GameObject.Find("DebugRoot"));
    }
    #endregion
}
