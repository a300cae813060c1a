/*
 * Runs a three-stage melee boss: each time its hit points reach zero, it either moves to a tougher
 * stage or, after the third depletion, falls and awards points. On a stage change, receiveDamage
 * swaps the animation set, reloads hit points and speed from the per-stage tables, and enters
 * BossCustomState1 with the warp animation. When that animation ends, _updateBossCustomState1
 * drops a key, moves the boss to a spawn position and waits in BossCustomState2. The boss returns
 * to Idle once the first player's camera reaches a trigger position. m_stage indexes the per-stage
 * tables directly and the spawn and trigger tables as m_stage - 1, so those arrays must stay in
 * step.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;

namespace ActionCommander
{
	public class BossControllerType3 : EnemyController
	{
		/// <summary>
		/// Starting hit points per stage, indexed by m_stage: entry 0 is applied in the
		/// constructor, and entries 1 and 2 after each stage change.
		/// </summary>
		private readonly int[] m_hitPointsPerStage = new int[3]
		{
			200000,
			300000,
			400000
		};

		/// <summary>
		/// Walking speed per stage, indexed the same way as the hit point table.
		/// </summary>
		private readonly float[] m_walkingSpeedPerStage = new float[3]
		{
			2.3f,
			2.7f,
			3.1f
		};

		/// <summary>
		/// Where the boss is placed after a warp, indexed by m_stage - 1: entry 0 after the first
		/// stage change, entry 1 after the second.
		/// </summary>
		private readonly Vector2[] m_spawnPositions = new Vector2[2]
		{
			new Vector2(15.5f, 9.5f),
			new Vector2(15.5f, 17.5f)
		};

		/// <summary>
		/// The first player's camera must come within one unit of this point to wake the boss after
		/// a warp, indexed by m_stage - 1.
		/// </summary>
		private readonly Vector2[] m_triggerPositions = new Vector2[2]
		{
			new Vector2(15.5f, 22.5f),
			new Vector2(15.5f, 11.5f)
		};

		private readonly string m_teleportSound = "BOSS_04_Teleport";

		private readonly string m_footstepSound = "BOSS_03_FootStep";

		private readonly string m_attackSound = "BOSS_03_Attack";

		private SpriteAnimation m_teleportAnimation;

		/// <summary>
		/// Counts depletions, from 0 to 3; at 3 the boss is falling and receiveDamage ignores
		/// further hits.
		/// </summary>
		private int m_stage;

		/// <summary>
		/// Makes _updateFalling hand out the kill points only once.
		/// </summary>
		private bool m_killAwarded;

		/// <summary>
		/// Set when the left footstep sound plays and cleared once the animation shows any other
		/// frame, so the sound plays once per pass through that frame rather than on every update.
		/// </summary>
		private bool m_leftFootstepPlayed;

		private bool m_rightFootstepPlayed;

		/// <summary>
		/// Frame indices of the walking animation that produce footsteps, compared with
		/// CurrentFrameIndex.
		/// </summary>
		private int m_leftFootstepFrame = 1;

		private int m_rightFootstepFrame = 3;

		private List<int> m_footstepFrames = new List<int>();

		private int m_lastFootstepFrame = -1;

		/// <summary>
		/// Configures the base controller with stage-0 values from the tables and the first
		/// animation set; the frame numbers go into the base class's damage and attack-sound lists.
		/// </summary>
		public BossControllerType3(Vector2 spawnPosition, string spawnAnimation)
			: base(spawnPosition, spawnAnimation)
		{
			m_sightRange = 20f;
			m_hearingRange = 0f;
			m_walkingSpeed = m_walkingSpeedPerStage[0];
			m_vulnerableWhileMoving = true;
			m_vulnerableWhileStanding = true;
			m_startHitPoints = m_hitPointsPerStage[0];
			m_attackDistanceThreshold = 1f;
			m_meleeAttackRange = 1.75f;
			m_damagePoints = 35;
			m_radius = 0.5f;
			m_scale = 1f;
			m_alertDelay = 0.1f;
			m_points = 250000;
			m_melee = true;
			m_damageFrames.Add(303);
			m_damageFrames.Add(335);
			m_damageFrames.Add(367);
			m_attackSoundFrames.Add(302);
			m_attackSoundFrames.Add(334);
			m_attackSoundFrames.Add(366);
			m_footstepFrames.Add(298);
			m_footstepFrames.Add(300);
			m_footstepFrames.Add(330);
			m_footstepFrames.Add(332);
			m_footstepFrames.Add(362);
			m_footstepFrames.Add(364);
			m_idleAnimation = new SpriteAnimation("Boss3/Boss3State1Idle");
			m_walkingAnimation = new SpriteAnimation("Boss3/Boss3State1Walking");
			m_fallingAnimation = new SpriteAnimation("Boss3/Boss3State3Falling");
			m_attackAnimation = new SpriteAnimation("Boss3/Boss3State1Attack");
			m_chargingAnimation = new SpriteAnimation("Boss3/Boss3State1Recharging");
			m_rechargingAnimation = new SpriteAnimation("Boss3/Boss3State1Recharging");
			m_hitAnimation = new SpriteAnimation("Boss3/Boss3State1Hit");
			m_teleportAnimation = new SpriteAnimation("Boss3/Boss3State1Warp");
			m_walkingSoundName = null;
			m_attackSoundNames = new string[3]
			{
				"BOSS_03_Attack",
				"ENEMY_Melee_Fist_Swing02",
				"ENEMY_Melee_Fist_Swing03"
			};
			m_hitSoundNames = new string[3] { "PLAYER_Health_Down01", "PLAYER_Health_Down02", "PLAYER_Health_Down03" };
			m_stage = 0;
		}

		/// <summary>
		/// The reference comparison matches only after receiveDamage has assigned the new stage's
		/// warp animation, which it does before entering BossCustomState1, so the teleport sound
		/// plays on each stage change.
		/// </summary>
		protected override void _enterState(State state, SpriteAnimation animation)
		{
			base._enterState(state, animation);
			if (animation == m_teleportAnimation)
			{
				SoundManager.Instance.playEffect(m_teleportSound, false, 1f);
			}
		}

		protected override void _updateWalking(float deltaTime, bool playerObscured)
		{
			// Footsteps are checked after the base walking update, against the frame it left the
			// animation on; if an update skips over a footstep frame entirely, no sound plays for
			// that step.
			base._updateWalking(deltaTime, playerObscured);
			if (m_animation.CurrentFrameIndex != m_leftFootstepFrame)
			{
				m_leftFootstepPlayed = false;
			}
			if (m_animation.CurrentFrameIndex != m_rightFootstepFrame)
			{
				m_rightFootstepPlayed = false;
			}
			if (m_animation.CurrentFrameIndex == m_leftFootstepFrame && !m_leftFootstepPlayed)
			{
				SoundManager.Instance.playEffect(m_footstepSound, false, 1f);
				m_leftFootstepPlayed = true;
			}
			if (m_animation.CurrentFrameIndex == m_rightFootstepFrame && !m_rightFootstepPlayed)
			{
				SoundManager.Instance.playEffect(m_footstepSound, false, 1f);
				m_rightFootstepPlayed = true;
			}
		}

		protected override void _updateFalling(float deltaTime)
		{
			// Points are awarded once, on the first update after the fall animation has ended.
			if (!m_animation.Running && !m_killAwarded)
			{
				m_killAwarded = true;
				int count = PlayerManager.Instance.Count;
				// Every registered player receives the same m_points, 250000.
				for (int i = 0; i < count; i++)
				{
					((PlayerController)PlayerManager.Instance.getGameObjectByIndex(i)).onKilledBoss(m_points);
				}
			}
		}

		/// <summary>
		/// Runs while the warp animation plays. When it stops, the key is dropped at the old
		/// position before the boss moves: green when m_stage is 1, blue when it is 2.
		/// </summary>
		protected override void _updateBossCustomState1(float deltaTime, bool playerObscured)
		{
			if (!m_animation.Running)
			{
				PickupController pickupController = ((m_stage != 1) ? new PickupController(PickupController.PickupType.KeyBlue, Position, "KeyBlue") : new PickupController(PickupController.PickupType.KeyGreen, Position, "KeyGreen"));
				PickupManager.Instance.register(pickupController);
				Position = m_spawnPositions[m_stage - 1];
				_enterState(State.BossCustomState2, m_idleAnimation);
			}
		}

		/// <summary>
		/// Only player 0 is tested. Squared length at most 1 means within one unit, for example a
		/// camera at (15.5, 21.8) against trigger (15.5, 22.5). With no players, the boss stays in
		/// this state.
		/// </summary>
		protected override void _updateBossCustomState2(float deltaTime, bool playerObscured)
		{
			if (PlayerManager.Instance.Count > 0)
			{
				PlayerController playerController = (PlayerController)PlayerManager.Instance.getGameObjectByIndex(0);
				if ((playerController.Camera.Position2D - m_triggerPositions[m_stage - 1]).LengthSquared() <= 1f)
				{
					_enterState(State.Idle, m_idleAnimation);
				}
			}
		}

		/// <summary>
		/// Returns true when the hit was applied.
		/// </summary>
		public override bool receiveDamage(int hitPoints, PlayerController instigator)
		{
			// While the teleport animation plays or the boss falls it takes no damage and the hit
			// is reported as not landed.
			if (m_state == State.BossCustomState1 || m_state == State.Falling)
			{
				return false;
			}
			// Hit points may go below zero; the surplus is not carried into the next stage,
			// because the stage change reloads hit points from the table.
			m_hitPoints -= hitPoints;
			if (m_hitSoundNames != null && m_hitSoundNames.Length > 0)
			{
				int index = RandomManager.Instance.getValue(0, m_hitSoundNames.Length);
				SoundManager.SoundSource soundSource = SoundManager.Instance.playEffect(m_hitSoundNames[index], false, 1f);
				soundSource.PositionalAttenuation = true;
				soundSource.Position = m_position;
			}
			// Trace: 200000 hit points depleted sets m_stage to 1 and takes the final branch
			// (State2 assets, 300000 hit points, speed 2.7). The next depletion sets m_stage to 2
			// (State3 assets, 400000, 3.1), and the third enters Falling.
			if (m_hitPoints <= 0)
			{
				m_stage++;
				if (m_stage == 3)
				{
					_enterState(State.Falling, m_fallingAnimation);
				}
				else if (m_stage == 2)
				{
					m_idleAnimation = new SpriteAnimation("Boss3/Boss3State3Idle");
					m_walkingAnimation = new SpriteAnimation("Boss3/Boss3State3Walking");
					m_attackAnimation = new SpriteAnimation("Boss3/Boss3State3Attack");
					m_chargingAnimation = new SpriteAnimation("Boss3/Boss3State3Recharging");
					m_rechargingAnimation = new SpriteAnimation("Boss3/Boss3State3Recharging");
					m_hitAnimation = new SpriteAnimation("Boss3/Boss3State3Hit");
					m_teleportAnimation = new SpriteAnimation("Boss3/Boss3State3Warp");
					m_hitPoints = m_hitPointsPerStage[m_stage];
					m_walkingSpeed = m_walkingSpeedPerStage[m_stage];
					_enterState(State.BossCustomState1, m_teleportAnimation);
				}
				else
				{
					m_idleAnimation = new SpriteAnimation("Boss3/Boss3State2Idle");
					m_walkingAnimation = new SpriteAnimation("Boss3/Boss3State2Walking");
					m_attackAnimation = new SpriteAnimation("Boss3/Boss3State2Attack");
					m_chargingAnimation = new SpriteAnimation("Boss3/Boss3State2Recharging");
					m_rechargingAnimation = new SpriteAnimation("Boss3/Boss3State2Recharging");
					m_hitAnimation = new SpriteAnimation("Boss3/Boss3State2Hit");
					m_teleportAnimation = new SpriteAnimation("Boss3/Boss3State2Warp");
					m_hitPoints = m_hitPointsPerStage[m_stage];
					m_walkingSpeed = m_walkingSpeedPerStage[m_stage];
					_enterState(State.BossCustomState1, m_teleportAnimation);
				}
			}
			else
			{
				// A non-lethal hit restarts the hit animation from its first frame.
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
