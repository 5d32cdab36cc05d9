// Stand-in for the NGUI widget library: a sprite atlas. Loaded from Resources as a blank asset
// named after its file.
public class UIAtlas : UnityEngine.Object
{
}
