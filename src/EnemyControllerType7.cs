/*
 * Sets up a fast melee enemy that sees up to 100 units, walks at speed 2 and has 2400 hit points.
 * It deals 5 damage at the base melee range of 1 and is worth 2500 points.
 */
using Sce.PlayStation.Core;

namespace ActionCommander
{
	public class EnemyControllerType7 : EnemyController
	{

		public EnemyControllerType7 (Vector2 spawnPosition, string spawnAnimation)
			: base (spawnPosition, spawnAnimation)
		{
			m_sightRange = 100.0f;
			m_hearingRange = 3.0f;
			m_walkingSpeed = 2.0f;
			// With this false, BulletCollisionEnabled is false whenever the state is Walking, so
			// bullets only hit it while it is stopped.
			m_vulnerableWhileMoving = false;
			m_vulnerableWhileStanding = true;
			m_startHitPoints = 2400;
			m_attackDistanceThreshold = 1.0f;
			m_radius = 0.2f;
			m_scale = 0.70f;
			m_alertDelay = 0.1f;		
			m_points = 2500;

			m_damagePoints = 5;
			// Damage on image 486 and the sound on image 422 fall on different frames of the
			// attack.
			m_damageFrames.Add(486);
			m_attackSoundFrames.Add(422);
		
			m_melee = true;
			
			m_idleAnimation = new SpriteAnimation("Enemies/Enemy7Idle");
			m_walkingAnimation = new SpriteAnimation("Enemies/Enemy7Walking");
			m_fallingAnimation = new SpriteAnimation("Enemies/Enemy7Falling");
			m_attackAnimation = new SpriteAnimation("Enemies/Enemy7Attack");
			m_chargingAnimation = new SpriteAnimation("Enemies/Enemy7Recharging");
			m_rechargingAnimation = new SpriteAnimation("Enemies/Enemy7Recharging");
			m_hitAnimation = new SpriteAnimation("Enemies/Enemy7Hit");
			
			m_walkingSoundName = "ENEMY_Crawler_Walk_Loop";
			m_attackSoundNames = new string[] { "ENEMY_Crawler_Attack02"};
			m_hitSoundNames = new string[] { "ENEMY_Crawler_Attack01"};
		}
	}
}
