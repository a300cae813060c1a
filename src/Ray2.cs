/*
 * A 2D ray with an origin and a direction, stored as given without normalizing.
 */
using Sce.PlayStation.Core;

namespace ActionCommander
{
	public struct Ray2
	{
		public Vector2 Origin;

		public Vector2 Direction;

		public Ray2(Vector2 origin, Vector2 direction)
		{
			Origin = origin;
			Direction = direction;
		}
	}
}
