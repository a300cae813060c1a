using Sce.PlayStation.Core;

namespace ActionCommander
{
	/// <summary>
	/// A map object with a ground position that the object managers step and draw.
	/// </summary>
	public abstract class GameObjectController : IGameObject
	{
		protected Vector2 m_position;

		/// <summary>
		/// Cleared once the object has been used up, such as a collected pickup.
		/// </summary>
		protected bool m_active = true;

		public Vector2 Position
		{
			get { return m_position; }
		}

		public bool Active
		{
			get { return m_active; }
		}

		public virtual void update(float deltaTime)
		{
		}

		public virtual void render()
		{
		}
	}
}
