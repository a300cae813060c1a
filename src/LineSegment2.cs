/*
 * A 2D line segment defined by its two end points, P1 and P2.
 */
using Sce.PlayStation.Core;

namespace ActionCommander
{
	public struct LineSegment2
	{
		public Vector2 P1;

		public Vector2 P2;

		public LineSegment2(Vector2 p1, Vector2 p2)
		{
			P1 = p1;
			P2 = p2;
		}
	}
}
