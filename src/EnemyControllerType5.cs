/*
 * Sets up a stationary turret with speed 0, sight range and attack threshold 10, and 4000 hit
 * points. It fires 10-damage bullets at speed 7.5 and is worth 1000 points.
 */
using Sce.PlayStation.Core;

namespace ActionCommander
{
	public class EnemyControllerType5 : EnemyController
	{

		public EnemyControllerType5 (Vector2 spawnPosition, string spawnAnimation)
			: base (spawnPosition, spawnAnimation)
		{
			m_sightRange = 10.0f;
			m_hearingRange = 0.0f;
			m_walkingSpeed = 0.0f;
			m_vulnerableWhileMoving = true;
			m_vulnerableWhileStanding = true;
			m_startHitPoints = 4000;
			m_attackDistanceThreshold = 10.0f;
			m_radius = 0.2f;
			m_scale = 0.70f;
			// With a 0.05 second delay, the turret passes through Walking into Charging almost as
			// soon as it sees a player.
			m_alertDelay = 0.05f;		
			m_points = 1000;

			m_bulletSpeed = 7.5f;
			m_bulletOffset = new Vector2(0.03f, 0.28f);
			m_damagePoints = 10;
			m_damageFrames.Add(481);
			m_attackSoundFrames.Add(481);
			
			m_idleAnimation = new SpriteAnimation("Enemies/Turret1Idle");
			m_walkingAnimation = new SpriteAnimation("Enemies/Turret1Idle");
			m_fallingAnimation = new SpriteAnimation("Enemies/Turret1Falling");
			m_attackAnimation = new SpriteAnimation("Enemies/Turret1Attack");
			m_chargingAnimation = new SpriteAnimation("Enemies/Turret1Recharging");
			m_rechargingAnimation = new SpriteAnimation("Enemies/Turret1Recharging");
			m_hitAnimation = new SpriteAnimation("Enemies/Turret1Hit");
			
			m_bulletFlyingAnimation = new SpriteAnimation("Bullets/Bullet2Flying");
			m_bulletExplodingAnimation = new SpriteAnimation("Bullets/Bullet1Exploding");
			
			m_attackSoundNames = new string[] { "ENEMY_Fire_Normal01",  "ENEMY_Fire_Normal02" };
			// Only one hit sound is listed, so every hit plays it.
			m_hitSoundNames = new string[] { "Turret_Hit" };
		}
	}
}
