/*
 * Sets up a slow, very tough shooter with speed 0.5, sight 50, attack threshold 10 and 100000 hit
 * points. It fires 30-damage bullets at speed 10 and is worth 2500 points.
 */
using Sce.PlayStation.Core;

namespace ActionCommander
{
	public class EnemyControllerType8 : EnemyController
	{

		public EnemyControllerType8 (Vector2 spawnPosition, string spawnAnimation)
			: base (spawnPosition, spawnAnimation)
		{
			m_sightRange = 50.0f;
			m_hearingRange = 0.0f;
			m_walkingSpeed = 0.5f;
			m_vulnerableWhileMoving = true;
			// With this false, bullets cannot hit it while it charges or attacks; it can be hit
			// only while walking, recharging, idle or alerted.
			m_vulnerableWhileStanding = false;
			m_startHitPoints = 100000;
			m_attackDistanceThreshold = 10.0f;
			m_radius = 0.2f;
			m_scale = 0.70f;
			m_alertDelay = 0.3f;		
			m_points = 2500;

			m_bulletSpeed = 10.0f;
			m_bulletOffset = new Vector2(0.07f, 0.10f);
			m_damagePoints = 30;

			m_damageFrames.Add(71);
			m_attackSoundFrames.Add(71);
			
			m_idleAnimation = new SpriteAnimation("Enemies/Enemy8Idle");
			m_walkingAnimation = new SpriteAnimation("Enemies/Enemy8Walking");
			m_fallingAnimation = new SpriteAnimation("Enemies/Enemy8Falling");
			m_attackAnimation = new SpriteAnimation("Enemies/Enemy8Attack");
			// Unlike the other seven types, it loads a separate charging animation instead of
			// reusing the recharging one.
			m_chargingAnimation = new SpriteAnimation("Enemies/Enemy8Charging");
			m_rechargingAnimation = new SpriteAnimation("Enemies/Enemy8Recharging");
			m_hitAnimation = new SpriteAnimation("Enemies/Enemy8Hit");
			
			m_bulletFlyingAnimation = new SpriteAnimation("Bullets/Bullet1Flying");
			m_bulletExplodingAnimation = new SpriteAnimation("Bullets/Bullet1Exploding");
			
			m_walkingSoundName = "ENEMY_Melee_Walk_Loop";
			m_attackSoundNames = new string[] { "ENEMY_Fire_Normal01",  "ENEMY_Fire_Normal02" };
			m_hitSoundNames = new string[] { "PLAYER_Health_Down01",  "PLAYER_Health_Down02",  "PLAYER_Health_Down03" };
		}
	}
}
