// Stand-in for the NGUI widget library: a text label. Its measured size is plain: about 0.55 of
// the font size per character of the longest line, one font size per line.
using UnityEngine;

public class UILabel : UIWidget
{
	public UIFont font;
	public string text = "";
	public bool multiLine = true;
	public int maxLineCount;
	public int lineWidth;
	public int lineHeight;

	// In units of the font size, as the label's scale is the font size after MakePixelPerfect.
	public Vector2 relativeSize
	{
		get
		{
			string[] lines = (text ?? "").Split('\n');
			int longest = 0;
			foreach (string line in lines)
			{
				longest = Mathf.Max(longest, line.Length);
			}
			return new Vector2(longest * 0.55f, lines.Length);
		}
	}

	public override void MakePixelPerfect()
	{
		float size = font != null ? font.size : UIFont.c_iDefaultSize;
		transform.localScale = new Vector3(size, size, 1f);
	}
}
