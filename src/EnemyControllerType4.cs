/*
 * Sets up a slow, very tough shooter with 25000 hit points, speed 0.5, sight 10 and attack
 * threshold 8. It fires 5-damage bullets at speed 7.5 and is worth 5000 points.
 */
using Sce.PlayStation.Core;

namespace ActionCommander
{
	public class EnemyControllerType4 : EnemyController
	{

		public EnemyControllerType4 (Vector2 spawnPosition, string spawnAnimation)
			: base (spawnPosition, spawnAnimation)
		{
			m_sightRange = 10.0f;
			m_hearingRange = 3.0f;
			// This is half the speed of EnemyControllerType1 and EnemyControllerType3, so each
			// step is half as long for the same deltaTime.
			m_walkingSpeed = 0.5f;
			m_vulnerableWhileMoving = true;
			m_vulnerableWhileStanding = true;
			m_startHitPoints = 25000;
			m_attackDistanceThreshold = 8.0f;
			m_radius = 0.2f;
			m_scale = 0.70f;
			m_alertDelay = 0.15f;		
			m_points = 5000;

			m_bulletSpeed = 7.5f;
			// The negative X puts the muzzle on the opposite side of centre from the other
			// shooters' positive X offsets.
			m_bulletOffset = new Vector2(-0.13f, 0.27f);
			m_damagePoints = 5;

			m_damageFrames.Add(197);
			m_attackSoundFrames.Add(197);
			
			m_idleAnimation = new SpriteAnimation("Enemies/Enemy4Idle");
			m_walkingAnimation = new SpriteAnimation("Enemies/Enemy4Walking");
			m_fallingAnimation = new SpriteAnimation("Enemies/Enemy4Falling");
			m_attackAnimation = new SpriteAnimation("Enemies/Enemy4Attack");
			m_chargingAnimation = new SpriteAnimation("Enemies/Enemy4Recharging");
			m_rechargingAnimation = new SpriteAnimation("Enemies/Enemy4Recharging");
			m_hitAnimation = new SpriteAnimation("Enemies/Enemy4Hit");
			
			m_bulletFlyingAnimation = new SpriteAnimation("Bullets/Bullet3Flying");
			m_bulletExplodingAnimation = new SpriteAnimation("Bullets/Bullet1Exploding");
			
			m_walkingSoundName = "ENEMY_Melee_Walk_Loop";
			m_attackSoundNames = new string[] { "ENEMY_Fire_Normal01",  "ENEMY_Fire_Normal02" };
			m_hitSoundNames = new string[] { "PLAYER_Health_Down01",  "PLAYER_Health_Down02",  "PLAYER_Health_Down03" };
		}
	}
}
