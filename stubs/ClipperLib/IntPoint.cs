// Stand-in for the Clipper polygon library's integer point: one vertex in fixed-point space.
namespace ClipperLib
{
	public struct IntPoint
	{
		public long X;
		public long Y;

		public IntPoint(double x, double y)
		{
			X = (long)x;
			Y = (long)y;
		}

		public IntPoint(IntPoint pt)
		{
			X = pt.X;
			Y = pt.Y;
		}
	}
}
