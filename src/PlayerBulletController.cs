using Sce.PlayStation.Core;

namespace ActionCommander
{
	/// <summary>
	/// A player shot flying along the aim. It stops at the first foe or wall and tells the
	/// player whether it hit, which raises or lowers the weapon.
	/// </summary>
	public class PlayerBulletController : IGameObject
	{
		private static readonly float m_speed = 10.0f;
		private static readonly float m_range = 30.0f;
		private static readonly float m_height = 0.4f;
		private static readonly float m_overlap = 0.1f;

		private SpriteAnimation m_animation;
		private Vector2 m_position;
		private Vector2 m_velocity;
		private int m_hitPoints;
		private float m_scale;
		private float m_distance = 0.0f;
		private PlayerController m_instigator;

		public PlayerBulletController(Vector2 position, Vector2 direction, int hitPoints, int weaponLevel, PlayerController instigator)
		{
			m_position = position;
			m_velocity = direction * m_speed;
			m_hitPoints = hitPoints;
			// Stronger weapons fire bigger shots.
			m_scale = 0.1f + 0.02f * weaponLevel;
			m_instigator = instigator;
			m_animation = new SpriteAnimation("Bullets/PlayerBulletFlying");
			m_animation.start();
		}

		public void update(float deltaTime)
		{
			m_animation.update(deltaTime);

			Vector2 travel = m_velocity * deltaTime;
			// Foes are tested from a little behind the bullet, so one that walked into it between
			// two frames is still hit.
			Vector2 overlap = m_velocity * (m_overlap / m_speed);
			EnemyController enemy;
			// Both give the hit as a fraction of the segment tested; above 1 is not reached yet.
			float enemyT = MapController.Instance.hitTestEnemies(m_position - overlap, travel + overlap, out enemy);
			float wallT = MapController.Instance.hitTestWalls(m_position, travel, 0.0f);
			float enemyDistance = enemyT * (travel.Length() + m_overlap) - m_overlap;

			if (enemyT <= 1.0f && enemyDistance <= wallT * travel.Length())
			{
				// A foe that takes no damage reports the hit as not landed.
				if (enemy.receiveDamage(m_hitPoints, m_instigator))
				{
					m_instigator.onHitEnemy();
				}
				else
				{
					m_instigator.onMissedEnemy();
				}
				PlayerBulletManager.Instance.unregister(this);
			}
			else if (wallT <= 1.0f || m_distance >= m_range)
			{
				m_instigator.onMissedEnemy();
				PlayerBulletManager.Instance.unregister(this);
			}
			else
			{
				m_position += travel;
				m_distance += travel.Length();
			}
		}

		public void render()
		{
			SpriteRenderer.Instance.render(new Vector3(m_position.X, m_height, m_position.Y), m_animation.CurrentImageId, m_scale);
		}
	}
}
