/*
 * Moves an enemy projectile in a straight line until it damages a player or explodes against a
 * wall, then unregisters it from the EnemyBulletManager singleton. Each update hit-tests the
 * step's displacement against players and walls, and each test returns a fraction of that step.
 * The nearer hit applies when it is at most 1, and a tie goes to the player.
 */
using Sce.PlayStation.Core;

namespace ActionCommander
{
	public class EnemyBulletController : IGameObject
	{
		private enum State
		{
			Flying,
			HittingWall,
			Discarded
		}

		private SpriteAnimation m_flyingAnimation;

		private SpriteAnimation m_explodingAnimation;

		private Vector3 m_position;

		private Vector3 m_velocity;

		private int m_hitPoints;

		private float m_radius = -0.015f;

		/// <summary>
		/// After a hit, the bullet is pulled this far back along its travel direction, toward where
		/// it came from.
		/// </summary>
		private float m_explosionOffset = 0.1f;

		private State m_state = State.Flying;

		/// <summary>
		/// The flying animation starts at once; the exploding animation starts only on a wall hit.
		/// </summary>
		public EnemyBulletController(Vector3 spawnPosition, Vector3 velocity, int hitPoints, SpriteAnimation flyingAnimation, SpriteAnimation explodeAnimation)
		{
			m_position = spawnPosition;
			m_velocity = velocity;
			m_hitPoints = hitPoints;
			m_flyingAnimation = flyingAnimation;
			m_explodingAnimation = explodeAnimation;
			m_flyingAnimation.start();
		}

		public void update(float deltaTime)
		{
			switch (m_state)
			{
				case State.Flying:
					{
						m_flyingAnimation.update(deltaTime);
						Vector3 displacement = m_velocity * deltaTime;
						PlayerController hitPlayer;
						float hitPlayerDistance = MapController.Instance.hitTestPlayers(m_position, displacement, out hitPlayer);
						float hitWallDistance = MapController.Instance.hitTestWalls(m_position, displacement, m_radius);
						float distance = ((hitPlayerDistance <= hitWallDistance) ? hitPlayerDistance : hitWallDistance);
						// Example: a wall fraction of 0.4 and a player fraction of 2 place the
						// bullet 40% along the step, minus the pull-back, and start the explosion.
						if (distance <= 1f)
						{
							m_position += displacement * distance;
							if (displacement.LengthSquared() > 0f)
							{
								m_position -= displacement.Normalize() * m_explosionOffset;
							}
							// A player hit removes the bullet at once, with no explosion. If the
							// player test wins but reports no player, the bullet is still
							// discarded without dealing damage.
							if (hitPlayerDistance <= hitWallDistance)
							{
								if (hitPlayer != null)
								{
									hitPlayer.receiveDamage(m_hitPoints);
								}
								m_state = State.Discarded;
								EnemyBulletManager.Instance.unregister(this);
							}
							else
							{
								SoundManager.SoundSource soundSource = SoundManager.Instance.playEffect("WEAPON_Player_Flare_Explode", false, 1f);
								soundSource.PositionalAttenuation = true;
								// The bullet's X and Z serve as the 2D map position of the sound.
								soundSource.Position = new Vector2(m_position.X, m_position.Z);
								m_state = State.HittingWall;
								m_flyingAnimation.stop();
								m_explodingAnimation.start();
							}
						}
						else
						{
							m_position += displacement;
						}
						break;
					}
				// The explosion plays to its end before the bullet unregisters.
				case State.HittingWall:
					m_explodingAnimation.update(deltaTime);
					if (!m_explodingAnimation.Running)
					{
						m_state = State.Discarded;
						EnemyBulletManager.Instance.unregister(this);
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// A discarded bullet draws nothing.
		/// </summary>
		public void render()
		{
			switch (m_state)
			{
				case State.Flying:
					SpriteRenderer.Instance.render(m_position, m_flyingAnimation.CurrentImageId, 1f);
					break;
				case State.HittingWall:
					SpriteRenderer.Instance.render(m_position, m_explodingAnimation.CurrentImageId, 1f);
					break;
				default:
					break;
			}
		}
	}

	/// <summary>
	/// Instance returns the most recently constructed manager and is null before the first one is
	/// created.
	/// </summary>
	public class EnemyBulletManager : GameObjectManager
	{
		private static EnemyBulletManager ms_instance;

		public static EnemyBulletManager Instance
		{
			get
			{
				return ms_instance;
			}
		}

		public EnemyBulletManager()
		{
			ms_instance = this;
		}
	}
}
