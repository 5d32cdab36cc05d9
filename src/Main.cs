/*
 * Start brings up the managers, loads text for the system language and enters the PackView state.
 * Each frame then forwards delta time to the state and sound managers and GUI calls to the state
 * manager.
 */
using UnityEngine;

public class main : MonoBehaviour
{
	void Start()
	{
		CGUIAtlasManager.fetch().init();

		CTextManager.fetch().load(Application.systemLanguage.ToString());

		CUnlockManager.fetch();
		CDataManager.fetch();

		CStateManager.fetch().switchState("PackView", 0, 0);

		FacebookCombo.init();
		TwitterCombo.init("YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET");
	}

	void Update()
	{
		CStateManager.fetch().update(Time.deltaTime);

		CSoundManager.fetch().update(Time.deltaTime);
	}
	
	void OnGUI()
	{
		CStateManager.fetch().updateGUI();
	}
}
