// Stand-in for the Vectrosity line library: the component on a line's object that points back
// at the line, so a host can print its points.
using UnityEngine;

namespace Vectrosity
{
	public class VectorLineObject : MonoBehaviour
	{
		public VectorLine line;
	}
}
