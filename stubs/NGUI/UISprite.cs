// Stand-in for the NGUI widget library: a sprite picked by name from an atlas. The art is blank,
// so every sprite is 1 x 1 pixel.
using UnityEngine;

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;

	public override void MakePixelPerfect()
	{
		transform.localScale = new Vector3(1f, 1f, 1f);
	}
}
