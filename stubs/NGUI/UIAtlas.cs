// Stand-in for the NGUI widget library: a sprite atlas. Loaded from Resources as a blank asset
// named after its file. The art is blank; where a layout rests on a sprite's proportions, the
// file lists that sprite's size in pixels, one "name width height" a line.
using UnityEngine;

public class UIAtlas : UnityEngine.Object
{
	/// The size the atlas file lists for the sprite, else 1 x 1.
	public Vector2 spriteSize(string sprite)
	{
		foreach (string line in Resources.Load<TextAsset>("Atlases/4.3/Interface/" + name).text.Split('\n'))
		{
			string[] parts = line.Trim().Split(' ');
			if (parts.Length == 3 && parts[0] == sprite) return new Vector2(int.Parse(parts[1]), int.Parse(parts[2]));
		}
		return Vector2.one;
	}
}
