/*
 * Runs one enemy as a state machine that is advanced once per frame. start picks the spawn or idle
 * animation. update then advances the animations, checks whether the tracked player is in sight,
 * and calls the handler for the current State. Every state change goes through _enterState, which
 * rewinds the new animation and starts or stops the looping walking sound. Idle picks the nearest
 * visible living player, Walking heads for that player's last seen spot, and Charging, Attacking
 * and Recharging repeat until the player is lost. receiveDamage moves the enemy to Falling once
 * its hit points run out, and each EnemyControllerType class sets only tuning fields, animations
 * and sounds in its constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sce.PlayStation.Core;

namespace ActionCommander
{
	/// <summary>
	/// Holds all enemy behaviour; derived constructors tune it by overwriting the protected fields
	/// before start is called.
	/// </summary>
	public abstract class EnemyController : IGameObject
	{

		/// <summary>
		/// The usual cycle is Spawning, Idle, Alerted, Walking, Charging, Attacking, Recharging,
		/// then back to Walking or straight to Attacking. Falling is entered on death, and nothing
		/// in this class leaves it or enters the three boss states.
		/// </summary>
		public enum State
		{
			Spawning,
			Idle,
			Alerted,
			Walking,
			Falling,
			Attacking,
			Charging,
			Recharging,
			BossCustomState1,
			BossCustomState2,
			BossCustomState3
		}
		
		protected SpriteAnimation m_bulletFlyingAnimation;
		protected SpriteAnimation m_bulletExplodingAnimation;
		
		protected SpriteAnimation m_idleAnimation;
		protected SpriteAnimation m_walkingAnimation;
		protected SpriteAnimation m_fallingAnimation;
		protected SpriteAnimation m_attackAnimation;
		protected SpriteAnimation m_chargingAnimation;
		protected SpriteAnimation m_rechargingAnimation;
		protected SpriteAnimation m_hitAnimation;
		
		/// <summary>
		/// The animation being shown; it is null until start runs, so update and render must not be
		/// called before start.
		/// </summary>
		protected SpriteAnimation m_animation;
		protected SpriteAnimation m_spawnAnimation;
		
		protected Vector2 m_position;
		public Vector2 Position {
			get { return m_position; }
			set { m_position = value;}
		}
		
		/// <summary>
		/// Set from m_startHitPoints by start and lowered by receiveDamage; zero or below kills the
		/// enemy.
		/// </summary>
		protected int m_hitPoints;

		// This is the starting hp value, it shouldn't be changed
		protected int m_startHitPoints = 40;
				
		protected State m_state = State.Idle;
		public State CurrentState {
			get { return m_state; }
		}
		
		/// <summary>
		/// A speed of zero makes the enemy stationary: _updateWalking never moves it, and
		/// receiveDamage lets it lock onto whoever hit it.
		/// </summary>
		protected float m_walkingSpeed = 1.0f;
		/// <summary>
		/// A visible player whose last known position is at or within this distance is attacked
		/// instead of approached.
		/// </summary>
		protected float m_attackDistanceThreshold = 1.0f;
		protected float m_meleeAttackRange = 1.0f;
		protected int m_damagePoints = 20;
		protected float m_radius = 0.2f;
		public float Radius {
			get { return m_radius; }
		}
		
		protected float m_scale = 0.7f;
		
		protected float m_hearingRange = 0.0f;
		protected float m_sightRange = 100.0f;
		protected float m_alertDelay = 0.5f;
		protected float m_bulletSpeed = 5.0f;

		protected int m_points;
		
		protected bool m_melee = false;
		protected bool m_vulnerableWhileMoving = true;
		protected bool m_vulnerableWhileStanding = true;
		/// <summary>
		/// False while Falling, while Walking unless m_vulnerableWhileMoving is set, and while
		/// Attacking or Charging unless m_vulnerableWhileStanding is set. For example,
		/// EnemyControllerType7 cannot be shot while walking and EnemyControllerType8 cannot be
		/// shot while charging.
		/// </summary>
		public virtual bool BulletCollisionEnabled {
			get {
				return 
					((m_state != State.Falling) && 
					 (m_state != State.Walking || m_vulnerableWhileMoving) && 
					 ((m_state != State.Attacking && m_state != State.Charging) || m_vulnerableWhileStanding));
			}
		}

		protected static readonly int m_maxSpawnedEnemies = 25;
		
		/// <summary>
		/// Set when Idle spots a player or when a stationary enemy is hit, and cleared when a chase
		/// is given up.
		/// </summary>
		protected PlayerController m_trackedPlayerController;
		
		protected string m_walkingSoundName = null;
		protected string[] m_attackSoundNames = null;
		protected string[] m_hitSoundNames = null;
		
		protected SoundManager.SoundSource m_walkingSound;		
		
		/// <summary>
		/// Refreshed only while the tracked player is in sight, so an enemy that loses sight walks
		/// to where the player was last seen.
		/// </summary>
		protected Vector2 m_lastKnownPlayerPosition;
		protected float m_alertTimer;

		/// <summary>
		/// Animation image ids, matched against CurrentImageId rather than against frame indices,
		/// on which an attack deals damage or plays its sound.
		/// </summary>
		protected List<int> m_damageFrames = new List<int>();
		protected List<int> m_attackSoundFrames = new List<int>();
		
		/// <summary>
		/// The frame index handled in the previous Attacking update; -1 means none yet, so the
		/// first frame of a new attack always counts.
		/// </summary>
		protected int m_currentAttackFrameIndex = -1;
		protected Vector2 m_bulletOffset;
		
		public EnemyController (Vector2 spawnPosition, string spawnAnimation)
		{
			m_position = spawnPosition;
			if (spawnAnimation != null)
				m_spawnAnimation = new SpriteAnimation(spawnAnimation);
		}
		
		/// <summary>
		/// Restores hit points from m_startHitPoints and starts either the spawn animation in
		/// Spawning or the idle animation. Without a spawn animation the state keeps its current
		/// value, which is Idle for a new enemy.
		/// </summary>
		public void start()
		{
			m_hitPoints = m_startHitPoints;
			if (m_spawnAnimation != null)
			{
				m_state = State.Spawning;
				m_animation = m_spawnAnimation;
			}
			else
			{
				m_animation = m_idleAnimation;
			}
			m_animation.start();
			m_alertTimer = 0.0f;
		}
		
		public virtual void update(float deltaTime)
		{
			Application.Instance.ResetDebugClock();
			m_animation.update(deltaTime);
			
			// The hit animation runs alongside the state's animation, so render can show it in
			// place of that animation without stopping the state's progress.
			if (m_hitAnimation != null)
			{
				m_hitAnimation.update(deltaTime);
			}
			
			Application.Instance.LogDebugTiming("Animation");
			
			// Counts as obscured unless the tracked player is alive and in sight this frame;
			// Walking, Attacking and Recharging rely on this flag.
			bool playerObscured = true;

			if (m_trackedPlayerController != null && m_trackedPlayerController.IsAlive)
			{
				if (!_isPlayerObscured(m_trackedPlayerController))
				{
					m_lastKnownPlayerPosition = m_trackedPlayerController.Camera.Position2D;
					playerObscured = false;
				}
			}
			
			switch (m_state)
			{
			case State.Spawning:
				if (!m_animation.Running)
				{
					_enterState(State.Idle, m_idleAnimation);
				}
				break;
			case State.Idle:
				_updateIdle();
				Application.Instance.LogDebugTiming("Idle");
				break;
			case State.Alerted:
				_updateAlerted(deltaTime);
				Application.Instance.LogDebugTiming("Alerted");
				break;
			case State.Walking:
				_updateWalking(deltaTime, playerObscured);
				Application.Instance.LogDebugTiming("Walking");
				break;
			case State.Falling:
				_updateFalling(deltaTime);
				break;
			case State.Charging:
				_updateCharging();
				break;
			case State.Attacking:
				_updateAttacking(playerObscured);
				Application.Instance.LogDebugTiming("Attacking");
				break;
			case State.Recharging:
				_updateRecharging(playerObscured);
				Application.Instance.LogDebugTiming("Recharging");
				break;
			case State.BossCustomState1:
				_updateBossCustomState1(deltaTime, playerObscured);
				break;
			case State.BossCustomState2:
				_updateBossCustomState2(deltaTime, playerObscured);
				break;
			case State.BossCustomState3:
				_updateBossCustomState3(deltaTime, playerObscured);
				break;
			}
		}
		
		public virtual void render()
		{
			if (m_hitAnimation != null && m_hitAnimation.Running)
			{
				SpriteRenderer.Instance.render(this.m_position, m_hitAnimation.CurrentImageId, m_scale);
			}
			else
			{
				SpriteRenderer.Instance.render(this.m_position, m_animation.CurrentImageId, m_scale);
			}
		}
		
		/// <summary>
		/// Returns true for a hit that lands. A hit on a foe already falling, such as a dash that
		/// ends on it, is ignored and returns false, so a kill is counted once.
		/// </summary>
		public virtual bool receiveDamage(int hitPoints, PlayerController instigator)
		{
			if (m_state == State.Falling)
			{
				return false;
			}

			m_hitPoints -= hitPoints;

			if (m_hitSoundNames != null && m_hitSoundNames.Length > 0)
			{
				// Picks one hit sound at random and plays it once at the enemy's position.
				int index = RandomManager.Instance.getValue(0, m_hitSoundNames.Length);

				SoundManager.SoundSource sound = SoundManager.Instance.playEffect(m_hitSoundNames[index], false, 1);
				sound.PositionalAttenuation = true;
				sound.Position = m_position;
			}
			
			if (m_hitPoints > 0)
			{
				if (m_hitAnimation != null)
				{
					m_hitAnimation.rewind();
					m_hitAnimation.start();
				}
				// A stationary enemy that is tracking no one locks onto the shooter and charges at
				// once. Even a shooter beyond its sight range then draws at least one shot back.
				if (instigator != null && m_walkingSpeed == 0.0f && m_trackedPlayerController == null)
				{
					m_trackedPlayerController = instigator;
					m_lastKnownPlayerPosition = m_trackedPlayerController.Camera.Position2D;
					_enterState(State.Charging, m_chargingAnimation);
				}
			}
			else
			{
				// Credits the instigator with m_points, for example 500 for EnemyControllerType2.
				if (instigator != null)
					instigator.onKilledEnemy(m_points);
				EnemyManager.Instance.EnemiesAlive--;			
				_enterState(State.Falling, m_fallingAnimation);
			}
			
			return true;
		}
		
		
		/// <summary>
		/// Resets m_currentAttackFrameIndex and rewinds the given animation. An animation object
		/// reused by several states, such as the idle one for Idle and Alerted, therefore restarts
		/// on each entry.
		/// </summary>
		protected virtual void _enterState(State state, SpriteAnimation animation)
		{
			m_state = state;
			// Entering any state other than Walking or Alerted stops the walking loop.
			switch (m_state)
			{
			case State.Alerted:
				m_alertTimer = 0.0f;
				break;
			case State.Walking:
				if (m_walkingSound == null && m_walkingSoundName != null)
				{
					m_walkingSound = SoundManager.Instance.playEffect(m_walkingSoundName, true, 1);
			 		m_walkingSound.PositionalAttenuation = true;
			 		m_walkingSound.Position = m_position;
				}
				break;
			default:
				if (m_walkingSound != null)
				{
					SoundManager.Instance.stopEffect(m_walkingSound);
					m_walkingSound = null;
				}
				break;
			}
			
			m_currentAttackFrameIndex = -1;
			m_animation = animation;
			m_animation.rewind();
			m_animation.start();
		}

		/// <summary>
		/// A player beyond m_sightRange counts as obscured without casting a ray; within range, the
		/// result of castRay is used as is. Example: EnemyControllerType2 has a sight range of 5,
		/// so a player 6 away gives 36 &gt; 25 and is obscured.
		/// </summary>
		private bool _isPlayerObscured(PlayerController playerController)
		{
			Vector2 direction = playerController.Camera.Position2D - m_position;
			if (direction.LengthSquared() <= m_sightRange * m_sightRange)
			{
				var ray = new Ray2(m_position, direction);
				return MapController.Instance.castRay(ray);			
			}
			else return true;
		}

		/// <summary>
		/// Tracks the nearest living player in sight, measured by squared distance; on a tie the
		/// lower player index wins because the comparison is strict. With nobody in sight the enemy
		/// stays Idle and scans again on the next update.
		/// </summary>
		protected virtual void _updateIdle()
		{
			List<PlayerController> playerControllersInSight = new List<PlayerController>();
			
			for (int i = 0; i < PlayerManager.Instance.Count; ++i)
			{
				PlayerController playerController = (PlayerController)PlayerManager.Instance.getGameObjectByIndex(i);
				if (playerController.IsAlive)
				{
					if (!_isPlayerObscured(playerController))
					{
						playerControllersInSight.Add(playerController);
					}
				}
			}
			
			float bestSquaredDistance = Single.MaxValue;
			PlayerController bestController = null;
			foreach (PlayerController playerController in playerControllersInSight)
			{
				float squaredDistance = (playerController.Camera.Position2D - this.m_position).LengthSquared();		
				if (squaredDistance < bestSquaredDistance)
				{
					bestSquaredDistance = squaredDistance;
					bestController = playerController;
				}
			}
			
			if (bestController != null)
			{
				m_trackedPlayerController = bestController;
				m_lastKnownPlayerPosition = m_trackedPlayerController.Camera.Position2D;
				
				_enterState(State.Alerted, m_idleAnimation);				
			}
		}

		/// <summary>
		/// With a delay of 0.1 and updates of 0.04 seconds, the enemy starts walking on the third
		/// update, when the timer reaches 0.12.
		/// </summary>
		protected virtual void _updateAlerted(float deltaTime)
		{
			m_alertTimer += deltaTime;
			
			if (m_alertTimer >= m_alertDelay)
			{
				_enterState(State.Walking, m_walkingAnimation);
			}
		}
		
		/// <summary>
		/// Heads for m_lastKnownPlayerPosition, not for the player's live position. A visible
		/// player is approached until within m_attackDistanceThreshold and then charged, while a
		/// hidden player's last spot is approached to within 0.1 and then dropped. At speed zero
		/// the move is skipped, so the enemy charges at once if it sees the player and goes Idle
		/// otherwise.
		/// </summary>
		protected virtual void _updateWalking(float deltaTime, bool playerObscured)
		{
			// Player dead or doesnt exist any more
			if (m_trackedPlayerController == null || !m_trackedPlayerController.IsAlive)
			{
				_enterState(State.Idle, m_idleAnimation);
			}
			else
			{
				Vector2 playerDirection = m_lastKnownPlayerPosition - m_position;
				
				if (((playerObscured && playerDirection.Length() > 0.1f) || (!playerObscured && playerDirection.Length() > m_attackDistanceThreshold)) && m_walkingSpeed > 0.0f)
				{
					playerDirection = playerDirection / playerDirection.Length();
					// Step length is speed times deltaTime, for example 1.0 × 0.02 = 0.02 units.
					Vector2 velocity = playerDirection * m_walkingSpeed * deltaTime;

					if (MapController.Instance == null)
					{
						m_position += velocity;
					}
					else
					{
						Vector2 oldPosition = m_position;
						MapController.Instance.processMovement(ref m_position, velocity, m_radius);

						// Stall check while the player is hidden: moving less than about 0.32 of
						// the intended step ends the chase. Example: an intended step of 0.02 and
						// an actual move of 0.005 give 0.000025 < 0.1 × 0.0004 = 0.00004, so the
						// enemy goes Idle.
						if (playerObscured && (m_position - oldPosition).LengthSquared() < 0.1f * velocity.LengthSquared())
						{
							m_trackedPlayerController = null;
							_enterState(State.Idle, m_idleAnimation);
						}
					}
					
				}
				else
				{
					// At threshold
					if (playerObscured)
					{
						// Player obscured: no attack, forget player, go back to idle
						m_trackedPlayerController = null;
						_enterState(State.Idle, m_idleAnimation);
					}
					else
					{
						// Player visible: attacK!
						_enterState(State.Charging, m_chargingAnimation);
					}
				}
				
				// Moves the positional loop along with the enemy; if a state change above stopped
				// the loop, this reference is null.
				if (m_walkingSound != null)
				{
					m_walkingSound.Position = m_position;
				}
			}
		}

		/// <summary>
		/// Each new frame index whose image id is listed plays the sound or deals the damage once,
		/// even if that frame lasts several updates. Melee damage needs the live player within
		/// m_meleeAttackRange and in sight, while ranged types fire whether or not the player is
		/// obscured.
		/// </summary>
		protected virtual void _updateAttacking(bool playerObscured)
		{
			if (m_currentAttackFrameIndex != m_animation.CurrentFrameIndex && m_attackSoundFrames.Contains(m_animation.CurrentImageId))
			{
				_playAttackSound();
			}
			
			if (m_currentAttackFrameIndex != m_animation.CurrentFrameIndex && m_damageFrames.Contains(m_animation.CurrentImageId))
			{
				if (m_trackedPlayerController != null && m_trackedPlayerController.IsAlive)
				{
					Vector2 playerDirection = m_trackedPlayerController.Camera.Position2D - m_position;

					if (m_melee)
					{
						if (playerDirection.LengthSquared() <= m_meleeAttackRange * m_meleeAttackRange)
						{							
							if (!playerObscured)
							{
								m_trackedPlayerController.receiveDamage(m_damagePoints);
							}
						}
				 	}
					else
					{
						_fireBullet(playerDirection);
					}
				}
			}
			
			// Recorded after the checks, so the next update skips this frame.
			m_currentAttackFrameIndex = m_animation.CurrentFrameIndex;
			
			if (!m_animation.Running)
			{
				_enterState(State.Recharging, m_rechargingAnimation);
			}
		}
		
		/// <summary>
		/// Charging lasts exactly as long as its animation, and the player is not checked here.
		/// </summary>
		protected virtual void _updateCharging()
		{
			if (!m_animation.Running)
			{
				_enterState(State.Attacking, m_attackAnimation);
			}
		}
		
		/// <summary>
		/// Once the recharge animation ends, a hidden player, or a last known position beyond the
		/// threshold, sends the enemy Walking; otherwise it attacks again at once and skips
		/// Charging.
		/// </summary>
		protected virtual void _updateRecharging(bool playerObscured)
		{
			// Player dead or doesnt exist any more
			if (m_trackedPlayerController == null || !m_trackedPlayerController.IsAlive)
			{
				_enterState(State.Idle, m_idleAnimation);
			}
			else
			{
				if (!m_animation.Running)
				{
					// After recharge animation: if we still have to walk, walk, else attack
					Vector2 playerDirection = m_lastKnownPlayerPosition - m_position;
					float playerDistance = playerDirection.Length();
					
					if (playerDistance > m_attackDistanceThreshold || playerObscured)
					{
						_enterState(State.Walking, m_walkingAnimation);
					}
					else
					{
						_enterState(State.Attacking, m_attackAnimation);
					}
				}
			}
		}
		
		protected virtual void _updateFalling(float deltaTime)
		{
		}
		
		/// <summary>
		/// These hooks are empty here, so the boss states do nothing unless a subclass overrides
		/// them.
		/// </summary>
		protected virtual void _updateBossCustomState1(float deltaTime, bool playerObscured)
		{
		}

		protected virtual void _updateBossCustomState2(float deltaTime, bool playerObscured)
		{
		}
		
		protected virtual void _updateBossCustomState3(float deltaTime, bool playerObscured)
		{
		}
		
		protected void _playAttackSound()
		{
			if (m_attackSoundNames != null && m_attackSoundNames.Length > 0)
			{
				int index = RandomManager.Instance.getValue(0, m_attackSoundNames.Length);
				
				SoundManager.SoundSource sound = SoundManager.Instance.playEffect(m_attackSoundNames[index], false, 1);
				sound.PositionalAttenuation = true;
				sound.Position = m_position;				
			}
		}
		
		/// <summary>
		/// 2D ground positions map to 3D as (X, height, Y). Shots aim 0.3 above the player and
		/// start at ground level plus m_bulletOffset, rotated about Y by the render camera's angle.
		/// Velocity is the unit vector to the target scaled to m_bulletSpeed. When the player
		/// stands exactly on the enemy, no bullet is fired.
		/// </summary>
		protected virtual void _fireBullet(Vector2 direction)
		{
			if (direction.LengthSquared() > 0)
			{
				// Calculate positions
				Vector3 playerPos = new Vector3(m_trackedPlayerController.Camera.Position2D.X, 0.3f, m_trackedPlayerController.Camera.Position2D.Y);
								
				Vector3 offsetPos = Matrix4.RotationY(Renderer.Instance.Camera.Angle).TransformPoint(new Vector3(m_bulletOffset.X, m_bulletOffset.Y, 0.1f));
				Vector3 bulletPos = new Vector3(m_position.X, 0.0f, m_position.Y) + offsetPos;
				
				Vector3 bulletVelocity = (playerPos - bulletPos).Normalize();
				bulletVelocity *= m_bulletSpeed;
				
				// Create bullet controller
				EnemyBulletController bulletController = new EnemyBulletController(bulletPos, bulletVelocity, m_damagePoints, m_bulletFlyingAnimation, m_bulletExplodingAnimation);
				
				// Add to EnemyBulletManager
				EnemyBulletManager.Instance.register(bulletController);
			}
		}
	}
}
