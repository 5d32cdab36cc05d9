// Stand-in for the NGUI widget library: a sprite picked by name from an atlas. The art is blank,
// so a sprite is 1 x 1 pixel unless its atlas file lists its size.
using UnityEngine;

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;

	public override void MakePixelPerfect()
	{
		Vector2 size = atlas != null ? atlas.spriteSize(spriteName) : Vector2.one;
		transform.localScale = new Vector3(size.x, size.y, 1f);
	}
}
