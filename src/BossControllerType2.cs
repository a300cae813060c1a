/*
 * Drives a three-stage boss that replaces attacks with a stomp that hatches a nearby egg, whenever
 * its stomp timer has run out and the enemy count is under the cap. On its first update it
 * collects every prop that is an EggController. Each stomp hatches the first listed egg lying
 * between 0.5 and 2.0 units away and moves that egg to the back of the list. Running out of hit
 * points advances m_stage, swapping animation sets and reloading hit points and stomp delay, and
 * the third depletion drops the boss into Falling and rewards every player.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;

namespace ActionCommander
{
	public class BossControllerType2 : EnemyController
	{
		private SpriteAnimation m_stompAnimation;

		private float m_stompTimer;

		/// <summary>
		/// Seconds between stomps for each stage; the last stage stomps twice as often.
		/// </summary>
		private readonly float[] m_spawnDelayPerStage = new float[] { 8.0f, 8.0f, 4.0f };
		private readonly int[] m_hitPointsPerStage = new int[] { 85000, 170000, 85000 };

		protected List<int> m_spawnCrawlerFrames = new List<int>();

		protected List<EggController> m_eggControllers = new List<EggController>();

		private int m_stage;

		private bool m_killAwarded = false;

		/// <summary>
		/// True until the first update has collected the egg props.
		/// </summary>
		protected bool m_firstFrame;

		/// <summary>
		/// Eggs hatch only strictly between these distances from the boss; the check compares
		/// squares, 0.25 and 4.0.
		/// </summary>
		private readonly float m_eggMinDistance = 0.5f;
		private readonly float m_eggMaxDistance = 2.0f;

		/// <summary>
		/// Last stomp frame index seen, so each egg-spawn frame hatches at most one egg even if
		/// several updates land on it.
		/// </summary>
		private int m_currentStompFrameIndex = -1;

		protected List<int> m_footstepFrames = new List<int>();

		protected int m_lastFootstepFrame = -1;

		private readonly string m_footstepSound = "BOSS_03_FootStep";

		protected List<int> m_stompSoundFrames = new List<int>();

		private readonly string m_stompSound = "BOSS_02_Stomp";

		protected int m_lastStompPlayed = -1;

		private readonly string m_eggHatchSound = "BOSS_03_Pain01";

		public BossControllerType2(Vector2 spawnPosition, string spawnAnimation)
			: base(spawnPosition, spawnAnimation)
		{
			// SightRange has to be this big because the player can activate an object at its spawnPosition...
			m_sightRange = 20.0f;
			// The player should be able to get pretty close without the boss hearing him.
			m_hearingRange = 0.0f;
			m_walkingSpeed = 2.0f;

			m_vulnerableWhileMoving = true;
			m_vulnerableWhileStanding = true;
			m_startHitPoints = m_hitPointsPerStage[0];
			m_attackDistanceThreshold = 5.0f;
			m_damagePoints = 20;
			m_radius = 0.5f;
			m_scale = 1.0f;
			m_alertDelay = 0.1f;
			m_points = 100000;
			m_melee = false;

			m_bulletOffset = new Vector2(0.0f, 0.7f);

			m_damageFrames.Add(173);
			m_damageFrames.Add(205);
			m_damageFrames.Add(237);

			m_attackSoundFrames.Add(173);
			m_attackSoundFrames.Add(205);
			m_attackSoundFrames.Add(237);

			m_footstepFrames.Add(178);
			m_footstepFrames.Add(180);

			m_footstepFrames.Add(210);
			m_footstepFrames.Add(212);

			m_footstepFrames.Add(242);
			m_footstepFrames.Add(244);

			m_stompSoundFrames.Add(184);

			m_stompSoundFrames.Add(215);

			m_stompSoundFrames.Add(248);

			m_spawnCrawlerFrames.Add(187);
			m_spawnCrawlerFrames.Add(219);
			m_spawnCrawlerFrames.Add(251);

			m_idleAnimation = new SpriteAnimation("Boss2/Boss3State1Idle");
			m_walkingAnimation = new SpriteAnimation("Boss2/Boss3State1Walking");
			m_fallingAnimation = new SpriteAnimation("Boss2/Boss3State3Falling");
			m_attackAnimation = new SpriteAnimation("Boss2/Boss3State1Attack");
			m_chargingAnimation = new SpriteAnimation("Boss2/Boss3State1Idle");
			m_rechargingAnimation = new SpriteAnimation("Boss2/Boss3State1Idle");
			m_hitAnimation = new SpriteAnimation("Boss2/Boss3State1Hit");

			m_stompAnimation = new SpriteAnimation("Boss2/Boss3State1Stomp");

			m_bulletFlyingAnimation = new SpriteAnimation("Bullets/Bullet4Flying");
			m_bulletExplodingAnimation = new SpriteAnimation("Bullets/Bullet4Exploding");

			// Footstep sound instead...
			m_walkingSoundName = null;

			m_attackSoundNames = new string[] {"BOSS_02_Attack"};

			m_hitSoundNames = new string[] { "PLAYER_Health_Down01",
											 "PLAYER_Health_Down02",
											 "PLAYER_Health_Down03" };

			m_stage = 0;
			m_stompTimer = m_spawnDelayPerStage[m_stage];

			m_firstFrame = true;
		}

		public override void update(float deltaTime)
		{
			if (m_firstFrame == true)
			{
				// Props that fail the cast are skipped through the empty catch; eggs added to the
				// prop manager after this scan are not collected here.
				for (int i = 0; i < PropManager.Instance.Count; ++i)
				{
					EggController controller = null;
					try
					{
						controller = (EggController)PropManager.Instance.getGameObjectByIndex(i);
					}
					catch (Exception)
					{
					}

					if (controller != null)
					{
						m_eggControllers.Add(controller);
					}
				}

				m_firstFrame = false;
			}

			// Counts down on every update in any state, and stops once it reaches zero or less.
			if (m_stompTimer > 0.0f)
			{
				m_stompTimer -= deltaTime;
			}

			base.update(deltaTime);
		}

		protected override void _enterState(State state, SpriteAnimation animation)
		{
			// Any switch into Attacking becomes a stomp when the timer is spent and EnemiesAlive
			// is at most m_maxSpawnedEnemies.
			if (state == State.Attacking
				&& m_stompTimer <= 0.0f
				&& EnemyManager.Instance.EnemiesAlive < m_maxSpawnedEnemies + 1)
			{
				state = State.BossCustomState1;
				animation = m_stompAnimation;
			}

			base._enterState(state, animation);
		}

		protected override void _updateWalking(float deltaTime, bool playerObscured)
		{
			base._updateWalking(deltaTime, playerObscured);

			// Footsteps follow m_walkingAnimation rather than the current animation, and play once
			// per frame index.
			if (m_footstepFrames.Contains(m_walkingAnimation.CurrentImageId) == true
			    && m_lastFootstepFrame != m_walkingAnimation.CurrentFrameIndex)
			{
				SoundManager.Instance.playEffect(m_footstepSound, false, 1.0f);
				m_lastFootstepFrame = m_walkingAnimation.CurrentFrameIndex;
			}

			if (m_state == State.Walking)
			{
				// A walking boss stomps as soon as the same conditions hold, without waiting for
				// an attack.
				if (m_stompTimer <= 0.0f
					&& EnemyManager.Instance.EnemiesAlive < m_maxSpawnedEnemies + 1)
				{
					_enterState(State.BossCustomState1, m_stompAnimation);
				}
			}
		}

		protected override void _updateBossCustomState1(float deltaTime, bool playerObscured)
		{
			if (m_animation.Running == false)
			{
				// When the stomp ends, the current stage's delay is reloaded and the boss
				// recharges; in the last stage that delay is 4 seconds.
				m_stompTimer = m_spawnDelayPerStage[m_stage];

				_enterState(State.Recharging, m_rechargingAnimation);
			}
			else
			{
				// Spawn egg on spawn-enemy airstomp...
				if (m_currentStompFrameIndex != m_stompAnimation.CurrentFrameIndex
					&& m_spawnCrawlerFrames.Contains(m_stompAnimation.CurrentImageId) == true)
				{
					// The hatched egg goes to the end of the list, so it isn't always picked first...
					List<EggController> queue = new List<EggController>();
					EggController toHatch = null;

					// Picks the first egg in range and queues the others in their order: eggs A,
					// B, C with only B in range become A, C, B after B hatches.
					foreach (EggController controller in m_eggControllers)
					{
						if (toHatch == null)
						{
							float squaredDistance = (controller.Position - Position).LengthSquared();
							if (squaredDistance < m_eggMaxDistance * m_eggMaxDistance
								&& squaredDistance > m_eggMinDistance * m_eggMinDistance)
							{
								toHatch = controller;
							}
							else
							{
								queue.Add(controller);
							}
						}
						else
						{
							queue.Add(controller);
						}
					}

					if (toHatch != null)
					{
						queue.Add(toHatch);
						toHatch.Hatch();
						SoundManager.Instance.playEffect(m_eggHatchSound, false, 1.0f);
					}

					// Hatched eggs stay in the list; if no egg is in range, the order is kept and
					// nothing hatches.
					m_eggControllers = queue;
				}
			}

			// Play sounds...
			if (m_stompSoundFrames.Contains(m_stompAnimation.CurrentImageId) == true
			    && m_lastStompPlayed != m_stompAnimation.CurrentFrameIndex)
			{
				// Stomp sounds are checked on every call, once per frame index, apart from the
				// spawn logic above.
				SoundManager.Instance.playEffect(m_stompSound, false, 1.0f);
				m_lastStompPlayed = m_stompAnimation.CurrentFrameIndex;
			}

			m_currentStompFrameIndex = m_stompAnimation.CurrentFrameIndex;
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

			// Excess damage is dropped, because the next stage reloads its full hit points.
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
				// Unlike the first boss type, a stage change here keeps the current state and
				// walking speed: stage 1 gets 170000 hit points and an 8-second delay, and stage 2
				// gets 85000 and 4 seconds.
				m_stage++;

				if (m_stage == 3)
				{
					_enterState(State.Falling, m_fallingAnimation);
				}
				else if (m_stage == 2)
				{
					m_idleAnimation = new SpriteAnimation("Boss2/Boss3State3Idle");
					m_walkingAnimation = new SpriteAnimation("Boss2/Boss3State3Walking");
					m_attackAnimation = new SpriteAnimation("Boss2/Boss3State3Attack");
					m_chargingAnimation = new SpriteAnimation("Boss2/Boss3State3Idle");
					m_rechargingAnimation = new SpriteAnimation("Boss2/Boss3State3Idle");
					m_hitAnimation = new SpriteAnimation("Boss2/Boss3State3Hit");

					m_stompAnimation = new SpriteAnimation("Boss2/Boss3State3Stomp");

					m_hitPoints = m_hitPointsPerStage[m_stage];
					m_stompTimer = m_spawnDelayPerStage[m_stage];
				}
				else
				{
					m_idleAnimation = new SpriteAnimation("Boss2/Boss3State2Idle");
					m_walkingAnimation = new SpriteAnimation("Boss2/Boss3State2Walking");
					m_attackAnimation = new SpriteAnimation("Boss2/Boss3State2Attack");
					m_chargingAnimation = new SpriteAnimation("Boss2/Boss3State2Idle");
					m_rechargingAnimation = new SpriteAnimation("Boss2/Boss3State2Idle");
					m_hitAnimation = new SpriteAnimation("Boss2/Boss3State2Hit");

					m_stompAnimation = new SpriteAnimation("Boss2/Boss3State2Stomp");

					m_hitPoints = m_hitPointsPerStage[m_stage];
					m_stompTimer = m_spawnDelayPerStage[m_stage];
				}
			}
			else
			{
				// A hit that does not end the stage replays the hit animation from the start.
				if (m_hitAnimation != null)
				{
					m_hitAnimation.rewind();
					m_hitAnimation.start();
				}
			}

			return true;
		}
	}
}
