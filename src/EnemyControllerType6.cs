/*
 * Sets up a long-range stationary turret with speed 0, sight range and attack threshold 20, and
 * 30000 hit points. It fires 20-damage bullets at speed 7.5 and is worth 2500 points.
 */
using Sce.PlayStation.Core;

namespace ActionCommander
{
	public class EnemyControllerType6 : EnemyController
	{

		public EnemyControllerType6 (Vector2 spawnPosition, string spawnAnimation)
			: base (spawnPosition, spawnAnimation)
		{
			m_sightRange = 20.0f;
			m_hearingRange = 0.0f;
			m_walkingSpeed = 0.0f;
			m_vulnerableWhileMoving = true;
			m_vulnerableWhileStanding = true;
			m_startHitPoints = 30000;
			m_attackDistanceThreshold = 20.0f;
			m_radius = 0.2f;
			m_scale = 0.70f;
			// This is the shortest alert delay of these types, so the turret reacts fastest.
			m_alertDelay = 0.025f;
			m_points = 2500;
			
			m_bulletSpeed = 7.5f;
			// With X at zero, the offset lies only on the sprite-space Y axis, and the rotation
			// about Y in _fireBullet leaves that component unchanged.
			m_bulletOffset = new Vector2(0.0f, 0.30f);			
			m_damagePoints = 20;
			m_damageFrames.Add(419);
			m_attackSoundFrames.Add(419);
			
			m_idleAnimation = new SpriteAnimation("Enemies/Turret2Idle");
			m_walkingAnimation = new SpriteAnimation("Enemies/Turret2Idle");
			m_fallingAnimation = new SpriteAnimation("Enemies/Turret2Falling");
			m_attackAnimation = new SpriteAnimation("Enemies/Turret2Attack");
			m_chargingAnimation = new SpriteAnimation("Enemies/Turret2Recharging");
			m_rechargingAnimation = new SpriteAnimation("Enemies/Turret2Recharging");
			m_hitAnimation = new SpriteAnimation("Enemies/Turret2Hit");
			
			m_bulletFlyingAnimation = new SpriteAnimation("Bullets/Bullet2Flying");
			m_bulletExplodingAnimation = new SpriteAnimation("Bullets/Bullet1Exploding");
			
			m_attackSoundNames = new string[] { "ENEMY_Fire_Normal01",  "ENEMY_Fire_Normal02" };
			m_hitSoundNames = new string[] { "Turret_Hit" };
		}
	}
}
