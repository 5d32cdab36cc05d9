// Stand-in for the NGUI widget library: the base of every drawn widget (tint, alpha, pivot).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;

	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	// Sets the scale to the widget's natural size in pixels; each kind knows its own.
	public virtual void MakePixelPerfect()
	{
	}
}
