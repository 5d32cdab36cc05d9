/*
 * Builds a fixed palette of unlit materials once, each backed by a 1×1 texture filled with one
 * color, and hands them out by index through a lazily created singleton. The constructor runs
 * init, so the shader is found before any material is made.
 */
using UnityEngine;
using System.Collections.Generic;

public class CColorManager
{
	// --- FIELDS ---
	private Shader m_shader;
	private Material[] m_matColors;
	
	// ---- PROPERTIES ---
	public int ColorCount
	{
		get { return m_matColors.Length; }
	}
	
	// --- CONSTRUCTOR ---
	private CColorManager()
	{
		this.init();
	}
	
	// ---- SINGLETON ----
	private static CColorManager s_cInstance = null;
	public static CColorManager fetch()
	{
		if ( s_cInstance == null )
		{
			s_cInstance = new CColorManager();
		}
		
		return s_cInstance;
	}
	
	// --- FUNCTIONS ---
	private void init()
	{
		m_shader = Shader.Find( "Unlit/Texture" );
		
		List<Material> mats = new List<Material>();
		
		// list of colors, to access outside all materials (need to be an even count)
		mats.Add( createMaterial( 79f, 249f, 211f, 255f ) );
		mats.Add( createMaterial( 241f, 129f, 95f, 255f ) );
		mats.Add( createMaterial( 255f, 164f, 57f, 255f ) );
		mats.Add( createMaterial( 254f, 115f, 139f, 255f ) );
		mats.Add( createMaterial( 255f, 190f, 46f, 255f ) );
		mats.Add( createMaterial( 114f, 238f, 255f, 255f ) );

		m_matColors = mats.ToArray();
	}
	
	//---- color functions ----
	public Material getColorMaterial( int id )
	{
		// The index wraps modulo the palette size, so with six colors an id of 7 returns the
		// material at index 1.
		return m_matColors[ id % ColorCount ];
	}
	
	/// <summary>
	/// Channels arrive on a 0–255 scale and are divided by 255, so 255 becomes 1.0 and 79 becomes
	/// about 0.31.
	/// </summary>
	private Material createMaterial( float red, float green, float blue, float alpha )
	{
		red = red / 255f;
		green = green / 255f;
		blue = blue / 255f;
		alpha = alpha / 255f;
		
		Texture2D temp = new Texture2D( 1, 1 );
		temp.SetPixel( 0, 0, new Color( red, green, blue, alpha ) );
		temp.Apply();
		
		Material mat = new Material( m_shader );
		mat.mainTexture = temp;

		return mat;
	}
}
