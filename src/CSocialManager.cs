/*
 * Lazily created single instance whose construction initializes FacebookCombo and TwitterCombo and
 * creates one GameObject carrying each service's event listener component.
 */
using UnityEngine;

public class CSocialManager
{
    string m_strAccessToken;

    bool m_bLogin = false;
    GameObject m_uiTwitter;
    GameObject m_uiFacebook;
    #region constructors
    private CSocialManager()
    {
        FacebookCombo.init();
        TwitterCombo.init("YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET");

        // The listener objects are kept in fields so they remain referenced for the manager's
        // lifetime.
        m_uiTwitter = new GameObject();
        m_uiTwitter.AddComponent<TwitterEventListener>();
        m_uiFacebook = new GameObject();
        m_uiFacebook.AddComponent<FacebookEventListener>();
    }

    private static CSocialManager s_instance = null;
    public static CSocialManager fetch()
    {
        if (s_instance == null)
        {
            s_instance = new CSocialManager();
        }

        return s_instance;
    }

    //game loop
    public void update()
    {

    }
    #endregion
}
