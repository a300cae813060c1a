/*
 * Sets up a stationary shooter: with walking speed 0 it goes straight from spotting a player to
 * charging. It has sight range and attack threshold 5, 250 hit points and 5-damage bullets at
 * speed 6, worth 500 points.
 */
using Sce.PlayStation.Core;

namespace ActionCommander
{
	public class EnemyControllerType2 : EnemyController
	{

		public EnemyControllerType2 (Vector2 spawnPosition, string spawnAnimation)
			: base (spawnPosition, spawnAnimation)
		{
			m_sightRange = 5.0f;
			m_hearingRange = 0.0f;
			// Zero speed also makes receiveDamage lock it onto an unseen shooter so it fires back.
			m_walkingSpeed = 0.0f;
			m_vulnerableWhileMoving = true;
			m_vulnerableWhileStanding = true;
			m_startHitPoints = 250;
			m_attackDistanceThreshold = 5.0f;
			m_radius = 0.2f;
			m_scale = 0.70f;
			m_alertDelay = 0.1f;		
			m_points = 500;

			m_bulletSpeed = 6.0f;
			m_bulletOffset = new Vector2(0.05f, 0.30f);
			m_damagePoints = 5;

			// Damage and the fire sound share image 68, so each shot and its sound happen on the
			// same frame.
			m_damageFrames.Add(68);
			m_attackSoundFrames.Add(68);
			
			m_idleAnimation = new SpriteAnimation("Enemies/Enemy2Idle");
			m_walkingAnimation = new SpriteAnimation("Enemies/Enemy2Idle");
			m_fallingAnimation = new SpriteAnimation("Enemies/Enemy2Falling");
			m_attackAnimation = new SpriteAnimation("Enemies/Enemy2Attack");
			m_chargingAnimation = new SpriteAnimation("Enemies/Enemy2Recharging");
			m_rechargingAnimation = new SpriteAnimation("Enemies/Enemy2Recharging");
			m_hitAnimation = new SpriteAnimation("Enemies/Enemy2Hit");
			
			m_bulletFlyingAnimation = new SpriteAnimation("Bullets/Bullet1Flying");
			m_bulletExplodingAnimation = new SpriteAnimation("Bullets/Bullet1Exploding");
			
			m_attackSoundNames = new string[] { "ENEMY_Fire_Normal01",  "ENEMY_Fire_Normal02" };
			m_hitSoundNames = new string[] { "PLAYER_Health_Down01",  "PLAYER_Health_Down02",  "PLAYER_Health_Down03" };
		}
	}
}
