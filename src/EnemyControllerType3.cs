/*
 * Sets up a walking shooter with 3000 hit points. It sees up to 20 units, walks until within 5 of
 * the player's last known position, then fires 5-damage bullets at speed 6, worth 1000 points.
 */
using Sce.PlayStation.Core;

namespace ActionCommander
{
	public class EnemyControllerType3 : EnemyController
	{

		public EnemyControllerType3 (Vector2 spawnPosition, string spawnAnimation)
			: base (spawnPosition, spawnAnimation)
		{
			m_sightRange = 20.0f;
			m_hearingRange = 3.0f;
			m_walkingSpeed = 1.0f;
			m_vulnerableWhileMoving = true;
			m_vulnerableWhileStanding = true;
			m_startHitPoints = 3000;
			m_attackDistanceThreshold = 5.0f;
			m_radius = 0.2f;
			m_scale = 0.70f;
			m_alertDelay = 0.15f;		
			m_points = 1000;

			m_bulletSpeed = 6.0f;
			m_bulletOffset = new Vector2(0.075f, 0.30f);
			m_damagePoints = 5;

			// A single image id, 32, both fires the shot and plays its sound in _updateAttacking.
			m_damageFrames.Add(32);
			m_attackSoundFrames.Add(32);
			
			m_idleAnimation = new SpriteAnimation("Enemies/Enemy3Idle");
			m_walkingAnimation = new SpriteAnimation("Enemies/Enemy3Walking");
			m_fallingAnimation = new SpriteAnimation("Enemies/Enemy3Falling");
			m_attackAnimation = new SpriteAnimation("Enemies/Enemy3Attack");
			m_chargingAnimation = new SpriteAnimation("Enemies/Enemy3Recharging");
			m_rechargingAnimation = new SpriteAnimation("Enemies/Enemy3Recharging");
			m_hitAnimation = new SpriteAnimation("Enemies/Enemy3Hit");
			
			m_bulletFlyingAnimation = new SpriteAnimation("Bullets/Bullet1Flying");
			m_bulletExplodingAnimation = new SpriteAnimation("Bullets/Bullet1Exploding");
			
			m_walkingSoundName = "ENEMY_Melee_Walk_Loop";
			m_attackSoundNames = new string[] { "ENEMY_Fire_Normal01",  "ENEMY_Fire_Normal02" };
			m_hitSoundNames = new string[] { "PLAYER_Health_Down01",  "PLAYER_Health_Down02",  "PLAYER_Health_Down03" };
		}
	}
}
