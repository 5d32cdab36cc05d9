/*
 * Loads a fixed set of UI atlases from Resources into a dictionary keyed by enum and serves them
 * by id through a singleton. init must run before get, and the folder prefix for every path comes
 * from the state manager.
 */
using UnityEngine;
using System.Collections.Generic;

public class CGUIAtlasManager
{
	// --- FIELDS ---
	private Dictionary<AtlasID, UIAtlas> m_dictAtlas;
	
	private CGUIAtlasManager()
	{
	}
	
	// ---- SINGLETON ----
	private static CGUIAtlasManager s_cInstance = null;
	public static CGUIAtlasManager fetch()
	{
		if ( s_cInstance == null )
		{
			s_cInstance = new CGUIAtlasManager();
		}
		
		return s_cInstance;
	}
	
	// --- FUNCTIONS ---
	public void init()
	{
		this.load( AtlasID.background00, CStateManager.fetch().m_strInterfaceAtlasPath + "AtlasBackground00" );
		
		this.load( AtlasID.background01, CStateManager.fetch().m_strInterfaceAtlasPath + "AtlasBackground01" );
		
		this.load( AtlasID.elements00, CStateManager.fetch().m_strInterfaceAtlasPath + "AtlasElements00" );
		this.load( AtlasID.elements01, CStateManager.fetch().m_strInterfaceAtlasPath + "AtlasElements01" );
		this.load( AtlasID.elements02, CStateManager.fetch().m_strInterfaceAtlasPath + "AtlasElements02" );
		this.load( AtlasID.elements03, CStateManager.fetch().m_strInterfaceAtlasPath + "AtlasElements03" );
		
		this.load( AtlasID.buttons00, CStateManager.fetch().m_strInterfaceAtlasPath + "AtlasButtons00" );
		this.load( AtlasID.logos, CStateManager.fetch().m_strInterfaceAtlasPath + "AtlasLogos" );
	}
	
	/// <summary>
	/// An id with no loaded entry yields null instead of throwing.
	/// </summary>
	public UIAtlas get( AtlasID atlasID )
	{
		try
		{
			return m_dictAtlas[atlasID];
		}
		catch( KeyNotFoundException )
		{
			return null;
		}
	}
	
	private void load( AtlasID atlasID, string address )
	{
		if ( m_dictAtlas == null )
		{
			m_dictAtlas = new Dictionary<AtlasID, UIAtlas>();
		}
		
		// Assigning by index replaces any earlier atlas under the same id, so a second init
		// reloads rather than failing; Resources.Load returns null for a path it cannot find, and
		// that null is stored.
		m_dictAtlas[atlasID] = Resources.Load<UIAtlas>( address );
	}
	
	// --- ENUMS ---
	public enum AtlasID
	{
		background00,
		background01,
		elements00,
		elements01,
		elements02,
		elements03,
		buttons00,
		
		logos
	}
}
