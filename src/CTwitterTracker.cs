using UnityEngine;

/// <summary>
/// Wrapper for Twitter. Only available for DEBUG, no guaranty to work on Android systems. 
/// Will interface with Twitter user login and tweets.
/// </summary>
public class CTwitterTracker : MonoBehaviour 
{
	/// <summary>
	/// Writable player preference key for storing unique Twitter user data.
	/// </summary>
	private const string c_strTwitterUserNameKey = "twitterUserName";
	/// <summary>
	/// Search string to find if this system has a user registered.
	/// </summary>
	private const string c_strDefaultUserName = "User";
	
	// Last login attempt failed
	private bool m_bLastLoginFailed;
	// Last login attempt succeeded
	private bool m_bLastLoginSucceeded;
	/// <summary>
	/// The post flags are set by the request events, which fire for any plugin request, not only
	/// posts.
	/// </summary>
	private bool m_bLastPostFailed;
	private bool m_blastPostSucceded;
	// Last query and its result from Twitter
	private string m_strUserName = string.Empty;
	
	/// <summary>
	/// Wakes the Twitter client instance wrapper.
	/// Registers for Twitter return events and loads user data from Player Preferences.
	/// </summary>
	private void Awake ()
	{
		
		#region returning user
		// Without a stored name the default "User" is used, and callers compare against it to tell
		// whether anyone has logged in.
		if (PlayerPrefs.HasKey(c_strTwitterUserNameKey)){
			m_strUserName = PlayerPrefs.GetString(c_strTwitterUserNameKey);
		}
		else {
			m_strUserName = c_strDefaultUserName;
		}
		#endregion
		
		m_bLastLoginFailed = false;
		m_bLastLoginSucceeded = false;
		m_bLastPostFailed = false;
		m_blastPostSucceded = false;
		
		// Handlers are registered when the component wakes and removed when it is destroyed, so
		// each live instance holds its own set of subscriptions.
		TwitterManager.loginFailedEvent += new System.Action<string>(loginFailedEvent);
		TwitterManager.loginSucceededEvent += new System.Action<string>(loginSuccessEvent);
		TwitterManager.requestDidFinishEvent += new System.Action<object>(postSuccessEvent);
		TwitterManager.requestDidFailEvent += new System.Action<string>(postFailedEvent);
	}
	
	// Use this for initialization
	private void Start () 
	{

	}
	
	// Update is called once per frame
	private void Update () 
	{
	
	}
	
	/// <summary>
	/// Unregisters callbacks for Twitter events.
	/// </summary>
	private void OnDestroy()
	{
		// Removing a newly created delegate works because delegate equality compares target and
		// method.
		TwitterManager.loginFailedEvent -= new System.Action<string>(loginFailedEvent);
		TwitterManager.loginSucceededEvent -= new System.Action<string>(loginSuccessEvent);
		TwitterManager.requestDidFinishEvent -= new System.Action<object>(postSuccessEvent);
		TwitterManager.requestDidFailEvent -= new System.Action<string>(postFailedEvent);
	}
	
	/// <summary>
	/// The user failed to log in.
	/// </summary>
	private void loginFailedEvent(string error)
	{
		m_bLastLoginFailed = true;
		Debug.Log("TWITTER LOGIN FAILED!");
	}
	
	/// <summary>
	/// The user logged in successfully.
	/// </summary>
	private void loginSuccessEvent(string user)
	{
		m_bLastLoginSucceeded = true;
		
		Debug.Log("TWITTER LOGIN SUCCEDED! Welcome " + user);
		// An empty user name keeps the earlier or default name and does not overwrite the saved
		// preference.
		if (!string.IsNullOrEmpty(user))
		{
			m_strUserName = user;
			PlayerPrefs.SetString(c_strTwitterUserNameKey, user);
		}
	}
	
	/// <summary>
	/// Post succeeded.
	/// </summary>
	private void postSuccessEvent(object value)
	{
		m_blastPostSucceded = true;
	}
	
	/// <summary>
	/// Post failed.
	/// </summary>
	private void postFailedEvent(string error)
	{
		m_bLastPostFailed = true;
	}
	
	#region accessors
	
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="CTwitterTracker"/> last login failed.
	/// </summary>
	/// <value>
	/// <c>true</c> if last login failed; otherwise, <c>false</c>.
	/// </value>
	public bool LastLoginFailed {
		get
		{
			// Reading a flag also clears it, so each result is reported once; a second read
			// returns false.
			bool temp = m_bLastLoginFailed;
			m_bLastLoginFailed = false;
			return temp;
		}
	}

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="CTwitterTracker"/> last login succeeded.
	/// </summary>
	/// <value>
	/// <c>true</c> if last login succeeded; otherwise, <c>false</c>.
	/// </value>
	public bool LastLoginSucceeded {
		get
		{
			bool temp = m_bLastLoginSucceeded;
			m_bLastLoginSucceeded = false;
			return temp;
		}
	}

	/// <summary>
	/// Gets the twitter's last post result.
	/// </summary>
	/// <value>
	/// <c>true</c> if the last tweet was posted successfully <c>false</c>.
	/// </value>
	public bool LastPostSucceed {
		get
		{
			bool temp = m_blastPostSucceded;
			m_blastPostSucceded = false;
			return temp;
		}
	}
	
	/// <summary>
	///	Gets the twitter's last post result.
	/// </summary>
	/// <value>
	/// <c>true</c> if the last tweet failed <c>false</c>.
	/// </value>
	public bool LastPostFailed {
		get
		{
			bool temp = m_bLastPostFailed;
			m_bLastPostFailed = false;
			return temp;
		}
	}
	
	/// <summary>
	/// Gets the username.
	/// </summary>
	/// <value>
	/// The username.
	/// </value>
	public string Username {
		get
		{
			return m_strUserName;
		}
	}
	#endregion
}
