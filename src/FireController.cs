using Sce.PlayStation.Core;

namespace ActionCommander
{
	/// <summary>
	/// A burning fire, a prop like the others.
	/// </summary>
	public class FireController : PropController
	{
		public FireController(Vector2 spawnPosition)
			: base(spawnPosition, "Fire")
		{
		}
	}
}
