using Sce.PlayStation.Core;

namespace ActionCommander
{
	/// <summary>
	/// A decoration standing on the floor, drawn from its sprite animation.
	/// </summary>
	public class PropController : GameObjectController
	{
		protected float m_scale = 1.0f;

		private SpriteAnimation m_animation;

		public PropController(Vector2 spawnPosition, string animationName)
		{
			m_position = spawnPosition;
			m_animation = new SpriteAnimation(animationName);
			m_animation.start();
		}

		public override void update(float deltaTime)
		{
			m_animation.update(deltaTime);
		}

		public override void render()
		{
			SpriteRenderer.Instance.render(m_position, m_animation.CurrentImageId, m_scale);
		}
	}
}
