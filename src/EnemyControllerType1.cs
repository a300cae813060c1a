/*
 * Sets up a melee enemy that walks up to the player and strikes at close range: sight range 20,
 * speed 1, 50 hit points and 20 damage within a melee range of 1, worth 100 points.
 */
using Sce.PlayStation.Core;

namespace ActionCommander
{
	public class EnemyControllerType1 : EnemyController
	{

		public EnemyControllerType1 (Vector2 spawnPosition, string spawnAnimation)
			: base (spawnPosition, spawnAnimation)
		{
			m_sightRange = 20.0f;
			m_hearingRange = 0.0f;
			m_walkingSpeed = 1.0f;
			m_vulnerableWhileMoving = true;
			m_vulnerableWhileStanding = true;
			m_startHitPoints = 50;
			m_attackDistanceThreshold = 1.0f;
			m_meleeAttackRange = 1.0f;
			m_damagePoints = 20;
			m_radius = 0.2f;
			m_scale = 0.70f;
			m_alertDelay = 0.1f;			
		
			m_melee = true;
			m_points = 100;

			// In _updateAttacking the blow lands on image 193 and the swing sound plays on image
			// 129, so the sound and the hit fall on different frames.
			m_damageFrames.Add(193);
			m_attackSoundFrames.Add(129);
			
			m_idleAnimation = new SpriteAnimation("Enemies/Enemy1Idle");
			m_walkingAnimation = new SpriteAnimation("Enemies/Enemy1Walking");
			m_fallingAnimation = new SpriteAnimation("Enemies/Enemy1Falling");
			m_attackAnimation = new SpriteAnimation("Enemies/Enemy1Attack");
			m_chargingAnimation = new SpriteAnimation("Enemies/Enemy1Recharging");
			m_rechargingAnimation = new SpriteAnimation("Enemies/Enemy1Recharging");
			m_hitAnimation = new SpriteAnimation("Enemies/Enemy1Hit");
			
			m_bulletFlyingAnimation = new SpriteAnimation("Bullets/Bullet1Flying");
			m_bulletExplodingAnimation = new SpriteAnimation("Bullets/Bullet1Exploding");
			
			m_walkingSoundName = "ENEMY_Melee_Walk_Loop";
			m_attackSoundNames = new string[] { "ENEMY_Melee_Fist_Swing01",  "ENEMY_Melee_Fist_Swing02",  "ENEMY_Melee_Fist_Swing03" };
			m_hitSoundNames = new string[] { "PLAYER_Health_Down01",  "PLAYER_Health_Down02",  "PLAYER_Health_Down03" };
		}
	}
}
