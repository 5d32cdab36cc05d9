// Stand-in for the NGUI widget library: a bitmap font. Loaded from Resources as a blank asset
// named after its file; size is its line height in pixels.
public class UIFont : UnityEngine.Object
{
	public const int c_iDefaultSize = 32;

	public int size = c_iDefaultSize;
}
