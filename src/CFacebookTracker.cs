/*
 * Tracks Facebook login and post outcomes by subscribing to plugin events while the component is
 * alive and recording them in flags that callers poll. Each flag is cleared as it is read, so one
 * event is reported once. An opened session triggers a profile request, and the returned name is
 * kept and saved to PlayerPrefs, so later runs start with the stored name, or a dash when none was
 * saved.
 */
using UnityEngine;
using Prime31;

public class CFacebookTracker : MonoBehaviour 
{
	private const string c_strFacebookUserNameKey = "facebookUserName";
	private const string c_strDefaultUserName = "-";
	
	private bool m_bLastLoginFailed;
	private bool m_bLastLoginSucceeded;
	private bool m_bLastPostFailed;
	private bool m_blastPostSucceded;
	
	private FacebookMeResult m_sMe;
	
	private string m_strUsername;
	
	void Awake()
	{
		m_sMe = null;
		
		if ( PlayerPrefs.HasKey( c_strFacebookUserNameKey ) )
			m_strUsername = PlayerPrefs.GetString( c_strFacebookUserNameKey );
		else		
			m_strUsername = c_strDefaultUserName;
		
		m_bLastLoginFailed = false;
		m_bLastLoginSucceeded = false;
		
		m_bLastPostFailed = false;
		m_blastPostSucceded = false;
		
		// Handlers are attached here and removed in OnDestroy with the same delegates; without the
		// removal these static events would keep calling a destroyed component.
		FacebookManager.loginFailedEvent += loginFailedEvent;
		FacebookManager.sessionOpenedEvent += loginSuccessEvent;
		
		FacebookManager.dialogCompletedWithUrlEvent += postSuccessEvent;
		FacebookManager.dialogFailedEvent += postFailedEvent;
	}
	
	void Start()
	{
	}
	
	void Update()
	{
		
	}
	
	void OnDestroy()
	{		
		FacebookManager.loginFailedEvent -= loginFailedEvent;
		FacebookManager.sessionOpenedEvent -= loginSuccessEvent;
		
		FacebookManager.dialogCompletedWithUrlEvent -= postSuccessEvent;
		FacebookManager.dialogFailedEvent -= postFailedEvent;
	}
	
	private void loginFailedEvent( P31Error error )
	{
		m_bLastLoginFailed = true;
	}
	
	/// <summary>
	/// Login is reported as succeeded only once the profile request returns, not when the session
	/// opens.
	/// </summary>
	private void loginSuccessEvent()
	{	
		Facebook.instance.getMe( meRequestEventLogin );
	}
	
	private void meRequestEventLogin( string result, FacebookMeResult me )
	{
		m_bLastLoginSucceeded = true;
		
		// A null profile still reports success but leaves the stored name and profile unchanged.
		if ( me == null )
			return;
			
		m_sMe = me;
		m_strUsername = me.name;
		
		PlayerPrefs.SetString( c_strFacebookUserNameKey, m_strUsername );
	}
	
	private void postSuccessEvent( string url )
	{
		m_blastPostSucceded = true;
	}
	
	private void postFailedEvent( P31Error error )
	{
		m_bLastPostFailed = true;	
	}
	
	public bool LastLoginFailed
	{
		get
		{
			// Read-and-clear: a second read returns false until the event fires again, and the
			// other three flags work the same way.
			bool bLastLogin = m_bLastLoginFailed;
			m_bLastLoginFailed = false;
			return bLastLogin;
		}
	}
	
	public bool LastLoginSucceeded
	{
		get
		{
			bool bLastLogin = m_bLastLoginSucceeded;
			m_bLastLoginSucceeded = false;
			return bLastLogin;	
		}
	}
	
	public bool LastPostSucceed
	{
		get
		{
			bool bLastPost = m_blastPostSucceded;
			m_blastPostSucceded = false;
			return bLastPost;
		}
	}
	
	public bool LastPostFailed
	{
		get
		{
			bool bLastPost = m_bLastPostFailed;
			m_bLastPostFailed = false;
			return bLastPost;	
		}
	}
	
	public string Me
	{
		get { return m_strUsername; }
	}
}
