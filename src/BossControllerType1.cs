/*
 * Drives a three-stage boss that walks toward the player, fires while walking when the player is
 * within 5 units, and from its second stage plants turret enemies when the player is farther away.
 * Each time its hit points run out, receiveDamage advances m_stage, swaps the whole animation set
 * and reloads hit points and walking speed from the per-stage arrays. The third depletion sends
 * the boss into Falling, and the kill reward then goes to every player. update clears the
 * firing-while-walking flag before the base update, _updateWalking sets it again, and render reads
 * it to choose which image to draw.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;

namespace ActionCommander
{
	public class BossControllerType1 : EnemyController
	{
		/// <summary>
		/// Indexed by m_stage, which starts at 0; receiveDamage reads indexes 1 and 2 after each
		/// depletion, so the second depletion sets 7000 hit points and a walking speed of 2.0.
		/// </summary>
		private readonly int[] m_hitPointsPerStage = new int[] { 7000, 14000, 7000 };
		private readonly float[] m_walkingSpeedPerStage = new float[] { 0.8f, 1.2f, 2.0f };

		/// <summary>
		/// Player distance, in world units, up to which the boss fires while walking; beyond it the
		/// boss may plant a turret instead.
		/// </summary>
		private readonly float m_fireWhileWalkingDistanceThreshold = 5.0f;

		private SpriteAnimation m_firingWhileWalkingAnimation = null;
		private SpriteAnimation m_placeTurretAnimation = null;

		private int m_stage = 0;

		/// <summary>
		/// Seconds between turret placements; the timer counts down only during walking updates and
		/// is refilled when a placement animation ends.
		/// </summary>
		private readonly float m_turretPlacementTime = 8.5f;
		private float m_turretPlacementTimer;

		/// <summary>
		/// Last frame indexes seen for the firing and turret animations, so an action tied to a
		/// frame happens once even if several updates land on that frame.
		/// </summary>
		private int m_currentWalkingAttackFrameIndex = -1;
		private int m_currentTurretPlacementFrameIndex = -1;

		/// <summary>
		/// Cleared at the start of every update and set again by _updateWalking; render draws the
		/// firing animation while it is true.
		/// </summary>
		private bool m_isFiringWhileWalking = false;

		protected List<int> m_walkingDamageFrames = new List<int>();
		protected List<int> m_placeTurretFrames = new List<int>();

		protected List<int> m_walkingFootstepFrames = new List<int>();

		protected int m_lastFootstepPlayed = -1;

		private bool m_killAwarded = false;

		private readonly string m_footstepSound = "BOSS_01_Walk";

		private readonly string m_turretSound = "BOSS_01_TurretPlace";

		public BossControllerType1(Vector2 spawnPosition, string spawnAnimation)
			: base(spawnPosition, spawnAnimation)
		{
			// SightRange has to be this big because the player can activate an object at its spawnPosition...
			m_sightRange = 20.0f;
			// The player should be able to get pretty close without the boss hearing him.
			m_hearingRange = 0.0f;
			m_walkingSpeed = m_walkingSpeedPerStage[0];

			m_vulnerableWhileMoving = true;
			m_vulnerableWhileStanding = true;
			m_startHitPoints = m_hitPointsPerStage[0];
			m_attackDistanceThreshold = 2.0f;
			m_damagePoints = 20;
			m_radius = 0.55f;
			m_scale = 1.2f;
			m_alertDelay = 0.1f;
			m_points = 50000;

			m_bulletOffset = new Vector2(-0.45f, 0.5f);

			m_damageFrames.Add(445);
			m_damageFrames.Add(447);

			m_damageFrames.Add(509);
			m_damageFrames.Add(511);

			m_damageFrames.Add(574);
			m_damageFrames.Add(576);

			m_attackSoundFrames.Add(445);
			m_attackSoundFrames.Add(447);

			m_attackSoundFrames.Add(509);
			m_attackSoundFrames.Add(511);

			m_attackSoundFrames.Add(574);
			m_attackSoundFrames.Add(576);

			// Using the 'even' frames.
			m_walkingFootstepFrames.Add(425);
			m_walkingFootstepFrames.Add(457);
			m_walkingFootstepFrames.Add(489);
			m_walkingFootstepFrames.Add(521);
			m_walkingFootstepFrames.Add(554);
			m_walkingFootstepFrames.Add(586);

			// Using the 'odd' frames.
			m_walkingFootstepFrames.Add(432);
			m_walkingFootstepFrames.Add(464);
			m_walkingFootstepFrames.Add(496);
			m_walkingFootstepFrames.Add(528);
			m_walkingFootstepFrames.Add(561);
			m_walkingFootstepFrames.Add(594);

			m_idleAnimation = new SpriteAnimation("Boss1/Boss1State1Idle");
			m_walkingAnimation = new SpriteAnimation("Boss1/Boss1State1Walking");
			m_fallingAnimation = new SpriteAnimation("Boss1/Boss1State3Falling");
			m_attackAnimation = new SpriteAnimation("Boss1/Boss1State1Attack");
			m_chargingAnimation = new SpriteAnimation("Boss1/Boss1State1Recharging");
			m_rechargingAnimation = new SpriteAnimation("Boss1/Boss1State1Recharging");
			m_hitAnimation = new SpriteAnimation("Boss1/Boss1State1Hit");

			m_firingWhileWalkingAnimation = new SpriteAnimation("Boss1/Boss1State1WalkingFiring");
			m_placeTurretAnimation = new SpriteAnimation("Boss1/Boss1State1PlacingTurret");

			m_walkingDamageFrames.Add(458);
			m_walkingDamageFrames.Add(460);
			m_walkingDamageFrames.Add(462);
			m_walkingDamageFrames.Add(464);
			m_walkingDamageFrames.Add(466);
			m_walkingDamageFrames.Add(468);
			m_walkingDamageFrames.Add(470);
			m_walkingDamageFrames.Add(472);

			m_placeTurretFrames.Add(443);
			m_placeTurretFrames.Add(507);
			m_placeTurretFrames.Add(572);

			m_bulletFlyingAnimation = new SpriteAnimation("Bullets/Bullet1Flying");
			m_bulletExplodingAnimation = new SpriteAnimation("Bullets/Bullet1Exploding");

			m_walkingSoundName = "ENEMY_Melee_Walk_Loop";

			m_attackSoundNames = new string[] { "ENEMY_Fire_Normal01",
												"ENEMY_Fire_Normal02" };

			m_hitSoundNames = new string[] { "PLAYER_Health_Down01",
											 "PLAYER_Health_Down02",
											 "PLAYER_Health_Down03" };

			m_stage = 0;
			// The timer counts down during every walking update from here on, including in the
			// first stage, so it may already be spent when turret placement becomes possible in
			// the second stage.
			m_turretPlacementTimer = m_turretPlacementTime;
		}

		protected override void _enterState(State state, SpriteAnimation animation)
		{
			base._enterState(state, animation);

			if (state == State.Walking)
			{
				// The firing-while-walking animation is driven only by this class, so it is
				// started here whenever the boss enters Walking.
				m_firingWhileWalkingAnimation.start();
			}
		}

		protected override void _updateWalking(float deltaTime, bool playerObscured)
		{
			// Counts down only while above zero, so the timer stops at a small negative value
			// instead of falling further.
			if (m_turretPlacementTimer > 0.0f)
			{
				m_turretPlacementTimer -= deltaTime;
			}

			base._updateWalking(deltaTime, playerObscured);

			// A footstep plays when the shown image is a footstep frame and its frame index
			// differs from the last one played, so a frame held over several updates sounds once.
			if (m_walkingFootstepFrames.Contains(m_animation.CurrentImageId) == true
				&& m_lastFootstepPlayed != m_animation.CurrentFrameIndex)
			{
				SoundManager.Instance.playEffect(m_footstepSound, false, 1.0f);

				m_lastFootstepPlayed = m_animation.CurrentFrameIndex;
			}

			// Begin firing while walking...
			if (m_state == State.Walking)
			{
				// Reached only if the boss is still Walking after the base update; the firing
				// animation advances alongside the walking one.
				m_firingWhileWalkingAnimation.update(deltaTime);

				if (playerObscured == false)
				{
					Vector2 aimDirection = m_lastKnownPlayerPosition - m_position;
					float distanceToPlayer = aimDirection.Length();

					if (distanceToPlayer <= m_fireWhileWalkingDistanceThreshold)
					{
						m_isFiringWhileWalking = true;

						// A bullet goes out when the firing animation reaches a new frame whose
						// image is a walking damage frame; the length check skips aiming with a
						// zero vector when the boss stands on the last known player position.
						if (m_currentWalkingAttackFrameIndex != m_firingWhileWalkingAnimation.CurrentFrameIndex
							&& m_walkingDamageFrames.Contains(m_firingWhileWalkingAnimation.CurrentImageId) == true)
						{
							if (aimDirection.LengthSquared() > 0.0f)
							{
								_fireBullet(aimDirection);
								_playAttackSound();
							}
						}
					}
					else
					{
						if (m_stage > 0)
						{
							// Needs the turret timer spent and EnemiesAlive at most
							// m_maxSpawnedEnemies, because the comparison is against that value
							// plus one.
							if (m_turretPlacementTimer <= 0.0f
							    && EnemyManager.Instance.EnemiesAlive < m_maxSpawnedEnemies + 1)
							{
								_enterState(State.BossCustomState2, m_placeTurretAnimation);
							}
						}
					}
				}

				// Stored after the checks so the next update can tell whether the firing animation
				// has moved to a new frame.
				m_currentWalkingAttackFrameIndex = m_firingWhileWalkingAnimation.CurrentFrameIndex;
			}
		}

		protected override void _updateBossCustomState2(float deltaTime, bool playerObscured)
		{
			// When the placement animation finishes, the timer is refilled to 8.5 seconds and the
			// boss goes back to walking.
			if (m_animation.Running == false)
			{
				m_turretPlacementTimer = m_turretPlacementTime;
				_enterState(State.Walking, m_walkingAnimation);
			}
			else
			{
				// Spawn the new enemy...
				if (m_currentTurretPlacementFrameIndex != m_placeTurretAnimation.CurrentFrameIndex
					&& m_placeTurretFrames.Contains(m_placeTurretAnimation.CurrentImageId) == true)
				{
					Vector2 spawnPosition = Position;

					Vector2 direction = m_lastKnownPlayerPosition - m_position;
					// The turret is placed half a unit toward the last known player position only
					// when the boss is more than about 0.71 units away (squared distance above
					// 0.5); otherwise it spawns on the boss itself.
					if (direction.LengthSquared() > 0.5f)
					{
						spawnPosition += direction.Normalize() * 0.5f;
					}

					EnemyController controller = new EnemyControllerType5(spawnPosition, null);
					// Registering raises EnemiesAlive at once, which counts toward the cap checked
					// before the next placement, while the manager adds the turret to its update
					// list only on its next update.
					EnemyManager.Instance.register(controller);
					controller.start();

					SoundManager.Instance.playEffect(m_turretSound, false, 1.0f);
				}
			}

			// Stored on every call, including the one that ends the placement.
			m_currentTurretPlacementFrameIndex = m_placeTurretAnimation.CurrentFrameIndex;
		}

		protected override void _updateFalling(float deltaTime)
		{
			// Points are handed out once, on the first update after the fall animation has finished.
			if (m_animation.Running == false
				&& m_killAwarded == false)
			{
				// Set before the loop so later Falling updates skip the reward.
				m_killAwarded = true;
				for (int i = 0; i < PlayerManager.Instance.Count; ++i)
				{
					PlayerController controller = (PlayerController)PlayerManager.Instance.getGameObjectByIndex(i);
					controller.onKilledBoss(m_points);
				}
			}
		}

		public override bool receiveDamage(int hitPoints, PlayerController instigator)
		{
			// A falling boss takes no more hits, and the hit is reported as not landed.
			if (m_state == State.Falling)
			{
				return false;
			}

			// Excess damage is dropped, because the next stage reloads its full hit points: with
			// 7000 left, a 9000 hit moves the boss to stage 1 with 14000.
			m_hitPoints -= hitPoints;

			if (m_hitSoundNames != null
				&& m_hitSoundNames.Length > 0)
			{
				int randomIndex = RandomManager.Instance.getValue(0, m_hitSoundNames.Length);
				SoundManager.SoundSource source;
				source = SoundManager.Instance.playEffect(m_hitSoundNames[randomIndex], false, 1.0f);
				source.PositionalAttenuation = true;
				source.Position = m_position;
			}

			if (m_hitPoints <= 0)
			{
				// Depletion in stage 0 loads the State2 set through the else branch, depletion in
				// stage 1 loads the State3 set, and depletion in stage 2 starts the fall.
				m_stage++;

				if (m_stage == 3)
				{
					_enterState(State.Falling, m_fallingAnimation);
				}
				else if (m_stage == 2)
				{
					m_idleAnimation = new SpriteAnimation("Boss1/Boss1State3Idle");
					m_walkingAnimation = new SpriteAnimation("Boss1/Boss1State3Walking");
					m_attackAnimation = new SpriteAnimation("Boss1/Boss1State3Attack");
					m_chargingAnimation = new SpriteAnimation("Boss1/Boss1State3Recharging");
					m_rechargingAnimation = new SpriteAnimation("Boss1/Boss1State3Recharging");
					m_hitAnimation = new SpriteAnimation("Boss1/Boss1State3Hit");

					m_firingWhileWalkingAnimation = new SpriteAnimation("Boss1/Boss1State3WalkingFiring");
					m_placeTurretAnimation = new SpriteAnimation("Boss1/Boss1State3PlacingTurret");

					m_hitPoints = m_hitPointsPerStage[m_stage];
					m_walkingSpeed = m_walkingSpeedPerStage[m_stage];
					_enterState(State.Walking, m_walkingAnimation);
				}
				else
				{
					m_idleAnimation = new SpriteAnimation("Boss1/Boss1State2Idle");
					m_walkingAnimation = new SpriteAnimation("Boss1/Boss1State2Walking");
					m_attackAnimation = new SpriteAnimation("Boss1/Boss1State2Attack");
					m_chargingAnimation = new SpriteAnimation("Boss1/Boss1State2Recharging");
					m_rechargingAnimation = new SpriteAnimation("Boss1/Boss1State2Recharging");
					m_hitAnimation = new SpriteAnimation("Boss1/Boss1State2Hit");

					m_firingWhileWalkingAnimation = new SpriteAnimation("Boss1/Boss1State2WalkingFiring");
					m_placeTurretAnimation = new SpriteAnimation("Boss1/Boss1State2PlacingTurret");

					m_hitPoints = m_hitPointsPerStage[m_stage];
					m_walkingSpeed = m_walkingSpeedPerStage[m_stage];
					_enterState(State.Walking, m_walkingAnimation);
				}
			}
			else
			{
				// A hit that does not end the stage replays the hit animation from the start, and
				// render draws it over everything else while it runs.
				if (m_hitAnimation != null)
				{
					m_hitAnimation.rewind();
					m_hitAnimation.start();
				}
			}

			return true;
		}

		public override void update(float deltaTime)
		{
			// Cleared first, so the flag is true only for updates in which _updateWalking finds
			// the visible player within firing range.
			m_isFiringWhileWalking = false;

			base.update(deltaTime);
		}

		public override void render()
		{
			// Draw order: a running hit animation comes first, then the firing-while-walking
			// animation, then the current state's animation.
			if (m_hitAnimation != null
			    && m_hitAnimation.Running == true)
			{
				SpriteRenderer.Instance.render(m_position, m_hitAnimation.CurrentImageId, m_scale);
			}
			else if (m_isFiringWhileWalking == true)
			{
				SpriteRenderer.Instance.render(m_position, m_firingWhileWalkingAnimation.CurrentImageId, m_scale);
			}
			else
			{
				SpriteRenderer.Instance.render(m_position, m_animation.CurrentImageId, m_scale);
			}
		}

		protected override void _fireBullet(Vector2 direction)
		{
			base._fireBullet(direction);

			// Flips the offset's X after each shot, so successive shots alternate it between -0.45
			// and 0.45, starting at -0.45.
			m_bulletOffset.X = -m_bulletOffset.X;
		}
	}
}
