/*
 * Runs a flying, ranged boss that keeps its distance from the player, periodically summons enemies
 * and teleports away when hit. In the Walking state it backs off when the player is closer than 5
 * units and counts down m_warpTimer. At zero it enters BossCustomState1, whose end queues summons
 * with random delays on the side facing the player; update() releases them as their delays expire.
 * A hit landing while m_teleportTimer has run out does no damage and sends the boss to
 * BossCustomState2, which moves it to a distant open floor tile. Each of three stages changes the
 * hit points, the summon interval and the summoned enemy type; after the third, the boss falls and
 * awards points.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;

namespace ActionCommander
{
	public class BossControllerType4 : EnemyController
	{
		/// <summary>
		/// One queued summon: where it appears and the seconds left before update() creates it.
		/// </summary>
		private class SpawnOperation
		{
			public Vector2 m_position;

			public float m_delay;
		}

		/// <summary>
		/// Seconds between summons per stage. Entry 0 seeds m_warpTimer; the current stage's entry
		/// is reloaded after each summon and each stage change.
		/// </summary>
		private readonly float[] m_spawnDelayPerStage = new float[3] { 5f, 4f, 10f };

		/// <summary>
		/// Hit points per stage, indexed by m_stage.
		/// </summary>
		private readonly int[] m_hitPointsPerStage = new int[3] { 150000, 300000, 150000 };

		/// <summary>
		/// The boss moves away from the last known player position while within this many units;
		/// the check compares squared distances.
		/// </summary>
		private readonly float m_fleeIfCloserThanDistance = 5f;

		/// <summary>
		/// Cooldown, in seconds, after a hit-triggered teleport or a stage change; during it, hits
		/// deal damage instead of teleporting the boss.
		/// </summary>
		private readonly float m_teleportDelay = 6f;

		/// <summary>
		/// A teleport destination must be strictly farther than this from the current position.
		/// </summary>
		private readonly float m_minTeleportDistance = 5f;

		/// <summary>
		/// Multiplies each unit summon offset, placing enemies 0.7 units from the boss on each
		/// offset axis.
		/// </summary>
		private readonly float m_spawnRadius = 0.7f;

		/// <summary>
		/// Scales the random value drawn for each summon's delay.
		/// </summary>
		private readonly float m_maxSpawnDelay = 1.5f;

		private readonly string m_warpSoundBoss = "PLAYER_Time_Checkpoint";

		private readonly string m_warpSoundEnemy = "PLAYER_Time_Checkpoint";

		private readonly string m_teleportSound = "BOSS_04_Teleport";

		private readonly string m_hoverSoundName = "BOSS_04_Hoover_Loop";

		private SpriteAnimation m_warpingAnimation;

		private SpriteAnimation m_teleportAnimation;

		private float m_warpTimer;

		/// <summary>
		/// Starts at zero, so the first hit that gets past the state check triggers a teleport.
		/// </summary>
		private float m_teleportTimer;

		private int m_stage;

		private bool m_killAwarded;

		/// <summary>
		/// Teleport destinations, collected once in the constructor.
		/// </summary>
		private List<Vector2> m_teleportLocations = new List<Vector2>();

		private List<SpawnOperation> m_pendingSpawns = new List<SpawnOperation>();

		/// <summary>
		/// Handle of the looping hover sound, started on the first state entry and stopped in
		/// _updateFalling.
		/// </summary>
		private SoundManager.SoundSource m_hoverSound = null;

		public BossControllerType4(Vector2 spawnPosition, string spawnAnimation)
			: base(spawnPosition, spawnAnimation)
		{
			m_sightRange = 100f;
			m_hearingRange = 0f;
			m_walkingSpeed = 2f;
			m_vulnerableWhileMoving = true;
			m_vulnerableWhileStanding = true;
			m_startHitPoints = m_hitPointsPerStage[0];
			m_damagePoints = 10;
			m_radius = 0.5f;
			m_scale = 1.2f;
			m_alertDelay = 0.1f;
			m_points = 100000;
			m_melee = false;
			m_bulletOffset = new Vector2(0f, 0.7f);
			m_idleAnimation = new SpriteAnimation("Boss4/Boss4State1Flying");
			m_walkingAnimation = new SpriteAnimation("Boss4/Boss4State1Flying");
			m_fallingAnimation = new SpriteAnimation("Boss4/Boss4State3Falling");
			m_chargingAnimation = new SpriteAnimation("Boss4/Boss4State1Flying");
			m_rechargingAnimation = new SpriteAnimation("Boss4/Boss4State1Flying");
			m_hitAnimation = new SpriteAnimation("Boss4/Boss4State1Hit");
			m_warpingAnimation = new SpriteAnimation("Boss4/Boss4State1Warp");
			m_teleportAnimation = new SpriteAnimation("Boss4/Boss4State1Teleport");
			m_walkingSoundName = null;
			m_attackSoundNames = new string[2] { "ENEMY_Fire_Normal01", "ENEMY_Fire_Normal02" };
			m_hitSoundNames = new string[3] { "PLAYER_Health_Down01", "PLAYER_Health_Down02", "PLAYER_Health_Down03" };
			m_stage = 0;
			m_warpTimer = m_spawnDelayPerStage[0];
			m_teleportTimer = 0f;
			// Each interior tile whose own cell and four orthogonal neighbours are floor becomes a
			// destination, stored as (column, row). Skipping the border rows and columns keeps the
			// neighbour lookups inside the map.
			for (int i = 1; i < MapController.Instance.Depth - 1; i++)
			{
				for (int j = 1; j < MapController.Instance.Width - 1; j++)
				{
					if (MapController.Instance.IsFloorTile(j, i) && MapController.Instance.IsFloorTile(j + 1, i) && MapController.Instance.IsFloorTile(j - 1, i) && MapController.Instance.IsFloorTile(j, i + 1) && MapController.Instance.IsFloorTile(j, i - 1))
					{
						m_teleportLocations.Add(new Vector2(j, i));
					}
				}
			}
		}

		/// <summary>
		/// Ages the teleport cooldown and the pending summons before the base update runs the state
		/// logic.
		/// </summary>
		public override void update(float deltaTime)
		{
			if (m_teleportTimer > 0f)
			{
				m_teleportTimer -= deltaTime;
			}
			if (m_pendingSpawns.Count > 0)
			{
				// Finished operations are removed after the loop because removing inside the
				// foreach would break the enumeration. The enemy type comes from m_stage at
				// release time, not when the summon was queued; if the factory returns null, the
				// operation stays queued and is retried on each update.
				List<SpawnOperation> finishedSpawns = new List<SpawnOperation>();
				foreach (SpawnOperation pendingSpawn in m_pendingSpawns)
				{
					pendingSpawn.m_delay -= deltaTime;
					if (pendingSpawn.m_delay <= 0f)
					{
						EnemyController enemyController = _spawnEnemyControllerToSpawnForStage(m_stage, pendingSpawn.m_position);
						if (enemyController != null)
						{
							EnemyManager.Instance.register(enemyController);
							enemyController.start();
							SoundManager.Instance.playEffect(m_warpSoundEnemy, false, 1f);
							finishedSpawns.Add(pendingSpawn);
						}
					}
				}
				foreach (SpawnOperation finishedSpawn in finishedSpawns)
				{
					m_pendingSpawns.Remove(finishedSpawn);
				}
			}
			base.update(deltaTime);
		}

		/// <summary>
		/// Only the first state entry starts the hover sound; later entries reuse the stored
		/// handle.
		/// </summary>
		protected override void _enterState(State state, SpriteAnimation animation)
		{
			base._enterState(state, animation);
			if (m_hoverSound == null)
			{
				m_hoverSound = SoundManager.Instance.playEffect(m_hoverSoundName, true, 1f);
			}
		}

		protected override void _updateWalking(float deltaTime, bool playerObscured)
		{
			// Replaces the base walking logic; this boss never moves toward the player.
			if (m_trackedPlayerController == null || !m_trackedPlayerController.IsAlive)
			{
				_enterState(State.Idle, m_idleAnimation);
				return;
			}
			if (m_warpTimer > 0f)
			{
				m_warpTimer -= deltaTime;
			}
			// If the enemy cap is reached, the timer stays at or below zero and this check repeats
			// every update, so the summon starts as soon as the count drops.
			if (m_warpTimer <= 0f && EnemyManager.Instance.EnemiesAlive < EnemyController.m_maxSpawnedEnemies + 1)
			{
				SoundManager.Instance.playEffect(m_warpSoundBoss, false, 1f);
				_enterState(State.BossCustomState1, m_warpingAnimation);
				return;
			}
			Vector2 playerDirection = m_lastKnownPlayerPosition - m_position;
			float squaredDistance = playerDirection.LengthSquared();
			// The squaredDistance > 0 test keeps Normalize away from a zero vector. Example: speed
			// 2 and deltaTime 0.016 move the boss 0.032 units directly away from the player.
			if (squaredDistance < m_fleeIfCloserThanDistance * m_fleeIfCloserThanDistance && squaredDistance > 0f)
			{
				Vector2 velocity = -playerDirection.Normalize() * m_walkingSpeed * deltaTime;
				if (MapController.Instance == null)
				{
					m_position += velocity;
				}
				else
				{
					Vector2 oldPosition = m_position;
					MapController.Instance.processMovement(ref m_position, velocity, m_radius);
					// If the player is hidden and collision cut the step to under a tenth of its
					// requested squared length, the boss forgets the player and idles.
					if (playerObscured && (m_position - oldPosition).LengthSquared() < 0.1f * velocity.LengthSquared())
					{
						m_trackedPlayerController = null;
						_enterState(State.Idle, m_idleAnimation);
					}
				}
			}
			if (m_walkingSound != null)
			{
				m_walkingSound.Position = m_position;
			}
		}

		protected override void _updateFalling(float deltaTime)
		{
			// Points are awarded once, on the first update after the fall animation has ended.
			if (!m_animation.Running && !m_killAwarded)
			{
				m_killAwarded = true;
				int count = PlayerManager.Instance.Count;
				for (int i = 0; i < count; i++)
				{
					((PlayerController)PlayerManager.Instance.getGameObjectByIndex(i)).onKilledBoss(m_points);
					SoundManager.Instance.stopEffect(m_hoverSound);
				}
			}
		}

		/// <summary>
		/// Picks the summoned enemy type and its warp-in animation from the stage; stage 3 or
		/// higher gives null.
		/// </summary>
		private EnemyController _spawnEnemyControllerToSpawnForStage(int stage, Vector2 spawnPosition)
		{
			switch (stage)
			{
				case 0:
					return new EnemyControllerType1(spawnPosition, "Boss4/Boss4State1Warp");
				case 1:
					return new EnemyControllerType3(spawnPosition, "Boss4/Boss4State2Warp");
				case 2:
					return new EnemyControllerType4(spawnPosition, "Boss4/Boss4State3Warp");
				default:
					return null;
			}
		}

		private void _spawnEnemy(Vector2 spawnPosition)
		{
			// The random delay makes the summoned enemies appear at staggered times rather than
			// all together.
			float delay = RandomManager.Instance.getValue() * m_maxSpawnDelay;
			m_pendingSpawns.Add(new SpawnOperation
			{
				m_position = spawnPosition,
				m_delay = delay
			});
		}

		/// <summary>
		/// Spawns toward side x: straight ahead, the two diagonals ahead, and the two perpendicular
		/// neighbours. Example: a boss at (10.4, 6.8) with x = 1 is on tile (10, 6); offset (1, -1)
		/// checks tile (11, 5) and, if that tile is floor, queues a spawn at (11.1, 6.1).
		/// </summary>
		private void _spawnEnemiesPosX(float x)
		{
			Vector2[] offsets = new Vector2[5]
			{
				new Vector2(x, 0f),
				new Vector2(x, -1f),
				new Vector2(x, 1f),
				new Vector2(0f, -1f),
				new Vector2(0f, 1f)
			};
			Vector2 tile = new Vector2((int)m_position.X, (int)m_position.Y);
			foreach (Vector2 offset in offsets)
			{
				if (MapController.Instance.IsFloorTile((int)(tile.X + offset.X), (int)(tile.Y + offset.Y)))
				{
					_spawnEnemy(m_position + offset * m_spawnRadius);
				}
			}
		}

		/// <summary>
		/// Mirrors _spawnEnemiesPosX with the axes swapped, for a player who is mainly above or
		/// below the boss.
		/// </summary>
		private void _spawnEnemiesPosY(float y)
		{
			Vector2[] offsets = new Vector2[5]
			{
				new Vector2(0f, y),
				new Vector2(-1f, y),
				new Vector2(1f, y),
				new Vector2(-1f, 0f),
				new Vector2(1f, 0f)
			};
			Vector2 tile = new Vector2((int)m_position.X, (int)m_position.Y);
			foreach (Vector2 offset in offsets)
			{
				if (MapController.Instance.IsFloorTile((int)(tile.X + offset.X), (int)(tile.Y + offset.Y)))
				{
					_spawnEnemy(m_position + offset * m_spawnRadius);
				}
			}
		}

		/// <summary>
		/// When the summon animation ends, the dominant axis of the player direction chooses the
		/// side; equal components fall to the Y branch. The warp timer then reloads for the current
		/// stage.
		/// </summary>
		protected override void _updateBossCustomState1(float deltaTime, bool playerObscured)
		{
			if (!m_animation.Running)
			{
				Vector2 playerDirection = m_lastKnownPlayerPosition - m_position;
				if (FMath.Abs(playerDirection.X) > FMath.Abs(playerDirection.Y))
				{
					if (playerDirection.X > 0f)
					{
						_spawnEnemiesPosX(1f);
					}
					else
					{
						_spawnEnemiesPosX(-1f);
					}
				}
				else if (playerDirection.Y > 0f)
				{
					_spawnEnemiesPosY(1f);
				}
				else
				{
					_spawnEnemiesPosY(-1f);
				}
				m_warpTimer = m_spawnDelayPerStage[m_stage];
				_enterState(State.Walking, m_walkingAnimation);
			}
		}

		/// <summary>
		/// Draws random destinations until one is farther than m_minTeleportDistance, that is, more
		/// than 25 in squared distance, and then resumes walking there.
		/// </summary>
		protected override void _updateBossCustomState2(float deltaTime, bool playerObscured)
		{
			if (!m_animation.Running)
			{
				while (true)
				{
					int index = RandomManager.Instance.getValue(0, m_teleportLocations.Count);
					if ((m_teleportLocations[index] - Position).LengthSquared() > m_minTeleportDistance * m_minTeleportDistance)
					{
						Position = m_teleportLocations[index];
						_enterState(State.Walking, m_walkingAnimation);
						SoundManager.Instance.playEffect(m_teleportSound, false, 1f);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Returns false for hits that do no damage: during a summon, a teleport or a fall, and for
		/// a hit that triggers a teleport.
		/// </summary>
		public override bool receiveDamage(int hitPoints, PlayerController instigator)
		{
			if (m_state == State.BossCustomState1 || m_state == State.BossCustomState2 || m_state == State.Falling)
			{
				return false;
			}
			// Trace: the first hit finds the timer at 0, teleports the boss and sets 6 seconds;
			// hits in the next 6 seconds deal damage, and the first hit after that teleports
			// again.
			if (m_teleportTimer <= 0f)
			{
				m_teleportTimer = m_teleportDelay;
				_enterState(State.BossCustomState2, m_teleportAnimation);
				return false;
			}
			m_hitPoints -= hitPoints;
			if (m_hitSoundNames != null && m_hitSoundNames.Length > 0)
			{
				int index = RandomManager.Instance.getValue(0, m_hitSoundNames.Length);
				SoundManager.SoundSource soundSource = SoundManager.Instance.playEffect(m_hitSoundNames[index], false, 1f);
				soundSource.PositionalAttenuation = true;
				soundSource.Position = m_position;
			}
			// Stage 1 loads the State2 assets, 300000 hit points and a 4-second summon interval;
			// stage 2 loads the State3 assets, 150000 and 10 seconds. Both restart the cooldown
			// and teleport immediately.
			if (m_hitPoints <= 0)
			{
				m_stage++;
				if (m_stage == 3)
				{
					_enterState(State.Falling, m_fallingAnimation);
				}
				else if (m_stage == 2)
				{
					m_idleAnimation = new SpriteAnimation("Boss4/Boss4State3Flying");
					m_walkingAnimation = new SpriteAnimation("Boss4/Boss4State3Flying");
					m_attackAnimation = new SpriteAnimation("Boss4/Boss4State3Warp");
					m_chargingAnimation = new SpriteAnimation("Boss4/Boss4State3Flying");
					m_rechargingAnimation = new SpriteAnimation("Boss4/Boss4State3Flying");
					m_hitAnimation = new SpriteAnimation("Boss4/Boss4State3Hit");
					m_warpingAnimation = new SpriteAnimation("Boss4/Boss4State3Warp");
					m_teleportAnimation = new SpriteAnimation("Boss4/Boss4State3Teleport");
					m_hitPoints = m_hitPointsPerStage[m_stage];
					m_warpTimer = m_spawnDelayPerStage[m_stage];
					m_teleportTimer = m_teleportDelay;
					_enterState(State.BossCustomState2, m_teleportAnimation);
				}
				else
				{
					m_idleAnimation = new SpriteAnimation("Boss4/Boss4State2Flying");
					m_walkingAnimation = new SpriteAnimation("Boss4/Boss4State2Flying");
					m_chargingAnimation = new SpriteAnimation("Boss4/Boss4State2Flying");
					m_rechargingAnimation = new SpriteAnimation("Boss4/Boss4State2Flying");
					m_hitAnimation = new SpriteAnimation("Boss4/Boss4State2Hit");
					m_warpingAnimation = new SpriteAnimation("Boss4/Boss4State2Warp");
					m_teleportAnimation = new SpriteAnimation("Boss4/Boss4State2Teleport");
					m_hitPoints = m_hitPointsPerStage[m_stage];
					m_warpTimer = m_spawnDelayPerStage[m_stage];
					m_teleportTimer = m_teleportDelay;
					_enterState(State.BossCustomState2, m_teleportAnimation);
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
