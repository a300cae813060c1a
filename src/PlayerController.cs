/*
 * Runs the first-person player. Each update reads the gamepad and, while the player is
 * controllable, turns touch and pad input into turning, movement, firing on a tap and dashing on a
 * double tap, then moves the camera through the map with friction and footstep sounds. A state
 * field picks what update does, and deactivate stores it so that activate can resume it. Hits
 * raise the weapon level and misses lower it through a short timed switch, which the HUD bar index
 * animates and which blocks firing while it runs. A dash pushes the enemies it touches and damages
 * them when it ends.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;

namespace ActionCommander
{
	public class PlayerController : IGameObject
	{
		#region Fields, Properties, Enums

		// Constants
		readonly float m_acceleration		= 50.0f;
		readonly float m_angularSensitivity	= 0.5f;
		/// <summary>
		/// This is the fraction of velocity removed per 60 Hz frame, applied as Pow(1 - 0.3,
		/// deltaTime * 60). At deltaTime 1/60 the velocity keeps 70% of itself, and at 1/30 it
		/// keeps 49%.
		/// </summary>
		readonly float m_friction			= 0.3f;
		readonly float m_angularFriction	= 0.075f;

		/// <summary>
		/// The touch thresholds are blended by the sensitivity setting s as max * (1 - s) + min *
		/// s. Higher sensitivity gives a smaller threshold, so a finger needs to move less for a
		/// full-scale turn or move.
		/// </summary>
		readonly float m_minTouchThreshold		= 0.05f;
		readonly float m_maxTouchThreshold		= 0.5f;
		readonly float m_minTouchThresholdMove	= 0.05f;
		readonly float m_maxTouchThresholdMove  = 0.35f;

		readonly float m_stickTreshold		= 0.05f;
		readonly float m_minStickScale		= 0.025f;
		readonly float m_maxStickScale		= 0.15f;

		/// <summary>
		/// A release within this many seconds that has not moved past the move threshold counts as
		/// a tap. Two left taps must fall within twice this time.
		/// </summary>
		readonly float m_tapDuration			= 0.2f;
		readonly float m_touchMoveThreshold		= 0.25f;
		readonly float m_weaponLevelSwitchDuration = 0.25f;

		readonly int m_startHitPoints = 100;
		readonly int m_maxHitPoints = 200;
		readonly int m_healthpackHitPoints = 20;

		readonly float m_averageDistanceTowardFootstep = 0.75f;
		readonly float m_distanceTowardFootstepVariance = 0.15f;

		readonly float m_redGazeDuration = 0.5f;
		readonly float m_redGazeIntensity = 0.5f;

		readonly int m_startAmmo = 100000;

		readonly float m_normalCameraHeight = 0.5f;
		readonly float m_dashCameraHeight = 0.25f;

		readonly float m_dashDuration = 0.5f;
		readonly float m_dashVelocity = 4.0f;

		readonly float m_enemyDashBacklashRatio = 4.0f;

		readonly float m_radius = 0.2f;

		readonly float m_stepsVolume = 0.5f;
		readonly float m_healthBlinkDuration = 1.0f;

		readonly int preSkipFrames = 0;

		/// <summary>
		/// The buffer holds the current sample plus postSkipFrames later ones, which makes 2 here.
		/// It reads the static field declared further down, which is initialized before any
		/// instance field.
		/// </summary>
		readonly int m_angularVelocityBufferSize =
		    (	1			// current only 
			    + postSkipFrames) 	// frame after skip  
		    ;

		// Members
		Camera							m_camera;

		// Touch data
		int								m_leftTouchId = -1;
		/// <summary>
		/// -1 means no finger owns this side of the screen. Touches with X &gt; 0 go to the right
		/// side and X &lt; 0 to the left side.
		/// </summary>
		int								m_rightTouchId = -1;

		Vector2							m_velocity;

		float							m_angularVelocity;
		float[]							m_angularVelocityBuffer;
		int								m_angularVelocityBufferCurrentSize;

		Vector2							m_leftStartPosition;
		/// <summary>
		/// This is the right finger's last X, rewritten on every move, so each move event turns by
		/// its own delta only.
		/// </summary>
		float							m_rightStartX;

		/// <summary>
		/// This counts time since the right finger went down. It is forced up to m_tapDuration once
		/// the finger moves far enough, so the release is no longer a tap.
		/// </summary>
		float							m_rightTimer;
		float							m_leftTimer;

		int								m_leftTapCount;
		float							m_leftTapTimer;

		/// <summary>
		/// A positive value is the countdown of a pending weapon level switch. A negative value
		/// means none is pending and firing is allowed.
		/// </summary>
		float							m_newWeaponTimer = -1.0f;
		int								m_newWeaponLevel;
		int								m_newWeaponLevelBlibs;

		// State
		public enum State
		{
			Idle,
			Controllable,
			Dashing,
			Dead,
			ReachedExit
		};
		State							m_state = State.Idle;
		/// <summary>
		/// This is the state that activate restores. deactivate records the current state here
		/// before going Idle.
		/// </summary>
		State							m_reactiveState = State.Controllable;

		int								m_hitPoints;

		/// <summary>
		/// This is the distance that must be walked before the next footstep sound. It is
		/// re-randomized after each step.
		/// </summary>
		float							m_distanceTowardsFootstep;
		float							m_travelledDistanceSinceFootstep = 0.0f;

		float							m_redGazeTimer = 0.0f;

		float							m_dashTimer = 0.0f;

		float							m_healthBlinkTimer = 0.0f;

		List<EnemyController>			m_dashedEnemies = new List<EnemyController>();
		public State CurrentState
		{
			get
			{
				return m_state;
			}
		}

		// Ammo
		int								m_ammo;

		// Camera
		float							m_cachedCameraAngle;

		// Pickups
		Dictionary<PickupController.PickupType, int> m_inventory
			= new Dictionary<PickupController.PickupType, int>();

		// GamePad
		Sce.PlayStation.Core.Input.GamePadButtons m_gamepadButtons;
		Sce.PlayStation.Core.Input.GamePadData m_gamepadData;

		#endregion

		#region Constructors

		public PlayerController()
		{
			m_camera = new Camera();

			m_angularVelocityBuffer = new float[m_angularVelocityBufferSize];

			// respawn reads MapController.Instance, so the map must already exist when a player is
			// constructed.
			respawn();
		}

		#endregion

		#region Properties

		public Camera Camera
		{
			get
			{
				return m_camera;
			}
		}

		public bool IsAlive
		{
			get
			{
				return m_state != State.Dead;
			}
		}

		public float WeaponRatio
		{
			get
			{
				// This is the fraction of blibs collected toward the next weapon level. For
				// example, 3 blibs out of 10 gives 0.3.
				WeaponInfo currentWeapon = WeaponManager.Instance.getWeaponByIndex(GlobalDataManager.Instance.CurrentWeaponLevel);
				return (float)GlobalDataManager.Instance.CurrentWeaponLevelBlibs
						/ currentWeapon.BlibsToNextLevel;
			}
		}

		public int WeaponBarIndex
		{
			get
			{
				// While no switch is pending, the index is the ratio times 30 truncated, so 0.3
				// gives 9. During a downgrade, which is marked by negative blibs, it shows 37 for
				// the first half of the switch and 36 after. During an upgrade it steps from 31 to
				// 36. For example, with the timer at 0.125 the ratio is 0.5, and (int)(2.5 + 0.5)
				// gives 31 + 3 = 34.
				if (m_newWeaponTimer > 0.0f)
				{
					if(GlobalDataManager.Instance.CurrentWeaponLevelBlibs < 0)
					{
						return (m_newWeaponTimer >= m_weaponLevelSwitchDuration * 0.5f) ? 37 /*= 31 + 6 */: 36 /* = 31 + 5 */;
					}
					else
					{
						float ratio = 1.0f - m_newWeaponTimer / m_weaponLevelSwitchDuration;
						int newIndex = (int)(ratio * 5.0f + 0.5f);

						return 31 + newIndex;
					}
				}
				else
				{
					return (int)(WeaponRatio * 30.0f);
				}
			}
		}

		public int HitPoints
		{
			get
			{
				return m_hitPoints;
			}
		}

		public float HealthBlinkTimer
		{
			get
			{
				return m_healthBlinkTimer;
			}
			set
			{
				m_healthBlinkTimer = value;
			}
		}

		public int Ammo
		{
			get
			{
				return m_ammo;
			}
		}

		public float Radius
		{
			get
			{
				return m_radius;
			}
		}

		#endregion

		#region Public Functions

		public void activate()
		{
			// activate only leaves Idle. Dead, Dashing and the other states are left unchanged.
			if (m_state == State.Idle)
			{
				m_state = m_reactiveState;
			}
		}

		public void deactivate()
		{
			m_reactiveState = m_state;

			m_state = State.Idle;
		}

		public bool HasPickup(PickupController.PickupType pickupType)
		{
			// After respawn, only the four key types have entries. Any other type throws
			// KeyNotFoundException from the dictionary indexer.
			return m_inventory[pickupType] > 0;
		}

		public void respawn()
		{
			// Position
			Vector2 spawnPoint = MapController.Instance.PlayerSpawnPoint;
			m_camera.Position = new Vector3(spawnPoint.X, m_normalCameraHeight, spawnPoint.Y);

			// Rotation
			m_cachedCameraAngle = MapController.Instance.PlayerSpawnAngle;
			m_camera.Angle = m_cachedCameraAngle;

			// Health
			m_hitPoints = m_startHitPoints;

			// Footsteps
			m_distanceTowardsFootstep = m_averageDistanceTowardFootstep;

			// Ammo
			m_ammo = m_startAmmo;

			// HUD
			HUDManager.Instance.RenderCrosshair = true;

			// State
			m_state = PlayerController.State.Idle;

			// Inventory
			m_inventory.Clear();
			// The keys are seeded with 0 so that HasPickup and the ++ in onPickup find their
			// entries.
			m_inventory.Add(PickupController.PickupType.KeyRed, 0);
			m_inventory.Add(PickupController.PickupType.KeyGreen, 0);
			m_inventory.Add(PickupController.PickupType.KeyBlue, 0);
			m_inventory.Add(PickupController.PickupType.KeyYellow, 0);

			// Sound
			SoundManager.Instance.ListenerPosition = m_camera.Position2D;

			_resetVelocityBuffer();
		}

		public void update(float deltaTime)
		{
			// The gamepad is read before the state handlers run. m_gamepadButtons still holds the
			// previous frame's buttons until the end of update, so _handleGamePad can detect new
			// presses.
			m_gamepadData = GamePad.GetData(0);

			switch (m_state)
			{
			case State.Idle:
				// DoNothing
				break;
			case State.Controllable:
				_handleControllable(deltaTime);
				break;
			case State.Dashing:
				_handleDashing(deltaTime);
				break;
			case State.Dead:
				break;
			}

			// These lines wrap the angles back into [-π, π]. A single correction is enough only
			// while an angle moves by less than 2π per frame.
			if (m_camera.Angle > (float)Math.PI) m_camera.Angle -= (float)(2.0 * Math.PI);
			if (m_camera.Angle < -(float)Math.PI) m_camera.Angle += (float)(2.0 * Math.PI);

			if (m_cachedCameraAngle > (float)Math.PI) m_cachedCameraAngle -= (float)(2.0 * Math.PI);
			if (m_cachedCameraAngle < -(float)Math.PI) m_cachedCameraAngle += (float)(2.0 * Math.PI);

			if (m_newWeaponTimer > 0.0f)
			{
				m_newWeaponTimer -= deltaTime;

				// The pending level is applied once the countdown passes zero. The timer is left
				// negative, which allows firing again.
				if (m_newWeaponTimer < 0.0f)
				{
					if (m_newWeaponLevel != GlobalDataManager.Instance.CurrentWeaponLevel)
					{
						GlobalDataManager.Instance.CurrentWeaponLevel = m_newWeaponLevel;
						GlobalDataManager.Instance.CurrentWeaponLevelBlibs = m_newWeaponLevelBlibs;

						SoundManager.Instance.playEffect("PLAYER_Pickup_Gun", false, 1.0f);
					}
				}
			}

			if (m_redGazeTimer > 0.0f)
			{
				m_redGazeTimer -= deltaTime;

				// The red flash fades from alpha 0.5 to 0 over 0.5 s; for example, with 0.25 s
				// left the alpha is 0.25. On death the timer is set to -1, so this fade is skipped
				// and the full red stays.
				if (m_redGazeTimer >= 0.0f)
				{
					float r = m_redGazeIntensity * m_redGazeTimer / m_redGazeDuration;
					FullScreenQuad.Instance.Color = new Vector4(1f, 0f, 0f, r);
				}
			}

			SoundManager.Instance.ListenerPosition = m_camera.Position2D;

			// The buttons are stored last, so the next frame compares against them for press
			// edges.
			m_gamepadButtons = m_gamepadData.Buttons;
		}

		public void render()
		{
		}

		/// <summary>
		/// This adds one blib, capped at the current weapon's threshold. On reaching the threshold
		/// while not on the last weapon, it schedules an upgrade to the next level with 0 blibs.
		/// For example, with a threshold of 10, going from 9 to 10 blibs starts the 0.25 s switch.
		/// </summary>
		public void onHitEnemy()
		{
			int currentWeaponLevel = GlobalDataManager.Instance.CurrentWeaponLevel;
			int nextBlibsLevel = WeaponManager.Instance.getWeaponByIndex(currentWeaponLevel)
										.BlibsToNextLevel;

			GlobalDataManager.Instance.CurrentWeaponLevelBlibs = Math.Min(GlobalDataManager.Instance.CurrentWeaponLevelBlibs + 1, nextBlibsLevel);

			if (GlobalDataManager.Instance.CurrentWeaponLevelBlibs == nextBlibsLevel
				&& currentWeaponLevel < WeaponManager.Instance.Count - 1)
			{
				m_newWeaponTimer = m_weaponLevelSwitchDuration;
				m_newWeaponLevel = GlobalDataManager.Instance.CurrentWeaponLevel + 1;
				m_newWeaponLevelBlibs = 0;
			}
		}

		/// <summary>
		/// Blibs are allowed to go negative here. WeaponBarIndex reads the negative value to show
		/// the downgrade frames until update applies the switch.
		/// </summary>
		public void onMissedEnemy()
		{
			GlobalDataManager.Instance.CurrentWeaponLevelBlibs -= 1;

			if (GlobalDataManager.Instance.CurrentWeaponLevelBlibs < 0)
			{
				m_newWeaponLevel = GlobalDataManager.Instance.CurrentWeaponLevel - 1;

				// Level 1 is the floor. Instead of switching, the level is clamped to 1 with 0
				// blibs immediately and no timer is set.
				if (m_newWeaponLevel < 1)
				{
					GlobalDataManager.Instance.CurrentWeaponLevel = 1;
					GlobalDataManager.Instance.CurrentWeaponLevelBlibs = 0;
				}
				else
				{
					m_newWeaponTimer = m_weaponLevelSwitchDuration;
					WeaponInfo newWeaponInfo = WeaponManager.Instance.getWeaponByIndex(m_newWeaponLevel);
					int nextBlibsLevel = newWeaponInfo.BlibsToNextLevel;

					// The player arrives on the lower weapon one blib short of climbing back up.
					m_newWeaponLevelBlibs = nextBlibsLevel - 1;
				}
			}
		}

		public void receiveDamage(int hitPoints)
		{
			// Damage only counts while the player is Controllable, so dashing, idle, dead or
			// exited players take none.
			if (m_state == State.Controllable)
			{
				m_hitPoints -= hitPoints;

				if (m_hitPoints <= 0)
				{
					HUDManager.Instance.RenderCrosshair = false;
					m_state = State.Dead;

					SoundManager.Instance.playEffect("PLAYER_Death01", false, 1.0f);

					FullScreenQuad.Instance.Color = new Vector4(1f, 0f, 0f, m_redGazeIntensity);
					m_redGazeTimer = -1.0f;
				}
				else
				{
					m_redGazeTimer = m_redGazeDuration;

					String[] names = new String[] {"PLAYER_Health_Down01", 
												   "PLAYER_Health_Down02", 
												   "PLAYER_Health_Down03"};
					int index = RandomManager.Instance.getValue(0, names.Length);
					SoundManager.Instance.playEffect(names[index], false, 1.0f);
				}
			}
		}

		/// <summary>
		/// This returns false only when health is already at m_maxHitPoints. In that case it just
		/// starts the health blink, unless a blink is already running. Every other case returns
		/// true, including pickup types with no case here.
		/// </summary>
		public bool onPickup(PickupController.PickupType pickupType)
		{
			switch (pickupType)
			{
				case PickupController.PickupType.HealthPack:
					if(m_hitPoints == m_maxHitPoints)
					{
						if(m_healthBlinkTimer <= 0.0f)
						{
							m_healthBlinkTimer = m_healthBlinkDuration;
						}

						return false;
					}

					m_hitPoints += m_healthpackHitPoints;
					// Health is clamped at the maximum; for example, 190 + 20 becomes 200.
					if (m_hitPoints > m_maxHitPoints) { m_hitPoints = m_maxHitPoints; }

					SoundManager.Instance.playEffect("PLAYER_Pickup_Health_Small", false, 1.0f);
					break;
				case PickupController.PickupType.KeyRed:
				case PickupController.PickupType.KeyGreen:
				case PickupController.PickupType.KeyBlue:
				case PickupController.PickupType.KeyYellow:
					m_inventory[pickupType]++;
					SoundManager.Instance.playEffect("PLAYER_Pickup_Key", false, 1.0f);
					break;
			}

			return true;
		}

		public void onKilledEnemy(int points)
		{
			// The points are scaled by the current weapon's multiplier and truncated toward zero.
			int multipliedPoints = (int)(WeaponManager.Instance.getWeaponByIndex(GlobalDataManager.Instance.CurrentWeaponLevel)
				.ScoreMulitplier * points);

			ScreenManager.Instance.addFloatingScore(multipliedPoints, ScreenManager.Instance.ScreenWidth >> 1, 5 + (ScreenManager.Instance.ScreenHeight >> 1));

			GlobalDataManager.Instance.LevelKills++;
			float killRatio;
			int killCount = GlobalDataManager.Instance.LevelKills;
			int totalKillCount = EnemyManager.Instance.Count;
			// The rating is 3 times the kill fraction, truncated. Killing everyone gives exactly
			// 3, while 5 kills out of 12 gives (int)1.25 = 1.
			if(killCount == totalKillCount)
			{
				killRatio = 1.0f;
			}
			else
			{
				killRatio = FMath.Clamp((float)killCount / totalKillCount, 0.0f, 1.0f);
			}
			GlobalDataManager.Instance.CurrentRating = (int)(3.0f * killRatio);
			GlobalDataManager.Instance.LevelScore += multipliedPoints;
		}

		public void onKilledBoss(int points)
		{
			// Killing the boss ends the level at once with the top rating, whatever the kill
			// count.
			m_state = State.ReachedExit;

			GlobalDataManager.Instance.LevelKills = 1;
			GlobalDataManager.Instance.CurrentRating = 3;
			GlobalDataManager.Instance.LevelScore += points;
		}

		#endregion

		#region Private Functions

		/// <summary>
		/// Clears touch ownership, taps, timers and all motion, so that touches from before the
		/// restore are not treated as still held.
		/// </summary>
		public void onApplicationRestore()
		{
			_resetVelocityBuffer();
			m_velocity = Vector2.Zero;
			m_angularVelocity = 0.0f;

			m_leftTouchId = -1;
			m_rightTouchId = -1;

			m_leftTapCount = 0;
			m_leftTapTimer = 0.0f;

			m_leftTimer = 0.0f;
			m_rightTimer = 0.0f;
		}

		private void _handleInput(float deltaTime)
		{
			List<TouchData> touchDataList = TouchManager.Instance.TouchDataList;

			// A side counts as released if it has no finger, or if its finger's ID appears in this
			// frame's list. An owned finger missing from the list gets a synthetic Up event after
			// the loop.
			bool leftTouchIsUp = (m_leftTouchId == -1);
			bool rightTouchIsUp = (m_rightTouchId == -1);

			foreach (TouchData touchData in touchDataList)
			{
				leftTouchIsUp = (touchData.ID == m_leftTouchId) || leftTouchIsUp;
				rightTouchIsUp = (touchData.ID == m_rightTouchId) || rightTouchIsUp;

				switch (touchData.Status)
				{
				case TouchStatus.Down:
					_handleTouchDown(touchData, deltaTime);
					break;
				case TouchStatus.Move:
					//Ignore invalid touches on the boundaries of the screen
					//On the right side Y = 0 position seems not to be invalid
					if(touchData.X == 0.0f && touchData.Y == 0.0f)
					{
						break;
					}

					// A finger that has crossed X = 0 is released and pressed again on the other
					// side, so it swaps roles and any tap or fire logic on release applies.
					if((touchData.ID == m_rightTouchId && touchData.X < 0.0f)
						|| (touchData.ID == m_leftTouchId && touchData.X >= 0.0f))
					{
						_handleTouchUp(touchData, deltaTime);
						_handleTouchDown(touchData, deltaTime);
					}

					_handleTouchMove(touchData, deltaTime);
					break;
				case TouchStatus.Up:
				case TouchStatus.Canceled:
					_handleTouchUp(touchData, deltaTime);
					break;
				}
			}

			if (!leftTouchIsUp)
			{
				var touchData = new TouchData();
				touchData.ID = m_leftTouchId;
				touchData.Status = TouchStatus.Up;
				_handleTouchUp(touchData, deltaTime);
			}

			if (!rightTouchIsUp)
			{
				var touchData = new TouchData();
				touchData.ID = m_rightTouchId;
				touchData.Status = TouchStatus.Up;
				_handleTouchUp(touchData, deltaTime);
			}

			_handleGamePad(deltaTime);

			// With no right finger on the screen, the camera coasts on m_angularVelocity, which
			// decays like m_friction but with the angular constant. m_rightTimer keeps climbing
			// until it reaches the tap duration.
			if (m_rightTouchId < 0)
			{
				m_camera.Angle += m_angularVelocity * deltaTime;
				m_angularVelocity *= FMath.Pow(1.0f - m_angularFriction, deltaTime * 60.0f);

				if (m_rightTimer < m_tapDuration)
				{
					m_rightTimer += deltaTime;
				}
			}
			else
			{
				m_rightTimer += deltaTime;

				// The camera follows the cached angle, which drags advance, only once the touch
				// can no longer be a tap. A quick tap therefore fires without first twisting the
				// aim.
				if (m_rightTimer >= m_tapDuration)
				{
					m_camera.Angle = m_cachedCameraAngle;
				}
			}

			if (m_leftTouchId >= 0)
			{
				m_leftTimer += deltaTime;
			}

			if (m_leftTapCount > 0)
			{
				m_leftTapTimer += deltaTime;
			}

		}

		private void _handleTouchDown(TouchData touchData, float deltaTime)
		{
			// Touches with Y at or below the pause fence threshold are ignored.
			if(touchData.Y <= PauseFence.Instance.TouchThreshold)
			{
				return;
			}

			if (m_rightTouchId == -1 && touchData.X > 0.0f)
			{
				m_rightTouchId = touchData.ID;
				m_rightStartX = touchData.X;

				m_angularVelocity = 0.0f;
				_resetVelocityBuffer();

				// A new right touch within the tap window of the last one snaps back to the cached
				// angle. Otherwise the current angle, including any coast, becomes the new cached
				// angle.
				if (m_rightTimer < m_tapDuration)
				{
					m_camera.Angle = m_cachedCameraAngle;
				}
				else
				{
					m_cachedCameraAngle = m_camera.Angle;
				}

				m_rightTimer = 0.0f;

			}
			else if (m_leftTouchId == -1 && touchData.X < 0.0f)
			{
				m_leftTouchId = touchData.ID;
				m_leftStartPosition = new Vector2(touchData.X, touchData.Y);
				m_leftTimer = 0.0f;

				// A left tap sequence is dropped once more than twice the tap duration has passed
				// since it began.
				if (m_leftTapCount > 0 && m_leftTapTimer > m_tapDuration * 2.0f)
				{
					m_leftTapTimer = 0.0f;
					m_leftTapCount = 0;
				}
			}
		}

		private readonly static int postSkipFrames = 1;
		/// <summary>
		/// The count starts at -preSkipFrames, so that many samples are discarded. With 0, none are
		/// discarded.
		/// </summary>
		void _resetVelocityBuffer()
		{
			m_angularVelocityBufferCurrentSize = -preSkipFrames;
		}

		void _addVelocityToBuffer(float velocity)
		{
			// When the buffer is full it shifts left and appends the new sample; for example, [a,
			// b] plus c becomes [b, c].
			if (m_angularVelocityBufferCurrentSize == m_angularVelocityBufferSize)
			{
				for (int i = 1; i < m_angularVelocityBufferCurrentSize; i++)
				{
					m_angularVelocityBuffer[i - 1] = m_angularVelocityBuffer[i];
				}

				m_angularVelocityBuffer[m_angularVelocityBufferCurrentSize - 1] = velocity;
				return;
			}

			//skip frame
			if (m_angularVelocityBufferCurrentSize < 0)
			{
				m_angularVelocityBufferCurrentSize++;
				return;
			}

			m_angularVelocityBuffer[m_angularVelocityBufferCurrentSize] = velocity;
			m_angularVelocityBufferCurrentSize++;
		}

		/// <summary>
		/// This returns the sample postSkipFrames older than the newest one, which is buffer[0]
		/// when two are held. It returns 0 until more than postSkipFrames samples have arrived, so
		/// turning lags one move event.
		/// </summary>
		float _getCurrentVelocity()
		{
			if (m_angularVelocityBufferCurrentSize > postSkipFrames)
			{
				return m_angularVelocityBuffer[m_angularVelocityBufferCurrentSize - 1 - postSkipFrames];
			}

			return 0.0f;
		}

		/// <summary>
		/// This averages every sample except the newest postSkipFrames ones. It returns 0 with too
		/// few samples, and a touch release uses the result as the fling speed.
		/// </summary>
		float _getAverageVelocity()
		{
			float sum = 0.0f;
			if (m_angularVelocityBufferCurrentSize > postSkipFrames)
			{
				for (int i = 0; i < m_angularVelocityBufferCurrentSize - postSkipFrames; i++)
				{
					sum += m_angularVelocityBuffer[i];
				}

				sum /= m_angularVelocityBufferCurrentSize - postSkipFrames;
			}

			return sum;
		}

		private void _handleTouchMove(TouchData touchData, float deltaTime)
		{
			float sensitivity = GlobalDataManager.Instance.SensitivityRatio;
			float viceVersaSensitivity = 1.0f - sensitivity;

			if (touchData.ID == m_rightTouchId)
			{
				float threshold = m_maxTouchThreshold * viceVersaSensitivity
							    + m_minTouchThreshold * (1.0f - viceVersaSensitivity);

				float positiveX = FMath.Max(touchData.X, 0.0f);
				float thresholdHalf = threshold * 0.5f;
				// The X delta is clamped to half the threshold and scaled to [-1, 1]. For example,
				// at sensitivity 0.5 the threshold is 0.275 and the half is 0.1375, so a move of
				// 0.05 gives 0.364.
				float scaledDistance =
					FMath.Clamp(positiveX - m_rightStartX, -thresholdHalf, thresholdHalf) / thresholdHalf;

				float multipliedTouchMoveTreshold = m_touchMoveThreshold * 0.8f;
				// The tap cutoff is 0.25 * 0.8 = 0.2 of the scaled range. Past it, the touch stops
				// being a tap.
				if (Math.Abs(scaledDistance) > multipliedTouchMoveTreshold)
				{
					m_rightTimer = m_tapDuration;
				}

				m_rightStartX = positiveX;

				// Each event turns by up to ±0.5 rad. Only the cached angle advances here;
				// _handleInput copies it to the camera once the tap window is over.
				float deltaAngle = scaledDistance * -m_angularSensitivity;
				float angularVelocity = deltaAngle / deltaTime;
				_addVelocityToBuffer(angularVelocity);
				m_angularVelocity = _getCurrentVelocity();
				m_cachedCameraAngle += m_angularVelocity * deltaTime;
	      

			}

			if (touchData.ID == m_leftTouchId)
			{
				float threshold = m_maxTouchThresholdMove * viceVersaSensitivity
							    + m_minTouchThresholdMove * (1.0f - viceVersaSensitivity);

				float negativeX = FMath.Min(touchData.X, 0.0f);
				float positiveY = touchData.Y;
				float thresholdHalf = threshold * 0.5f;
				// The offset is measured from where the left finger went down, not from its last
				// position, so the finger acts like a virtual stick.
				float scaledDistanceX =
					FMath.Clamp(negativeX - m_leftStartPosition.X, -thresholdHalf, thresholdHalf) / thresholdHalf;
				float scaledDistanceY =
					FMath.Clamp(positiveY - m_leftStartPosition.Y, -thresholdHalf, thresholdHalf) / thresholdHalf;

				Vector2 direction = new Vector2(scaledDistanceX, scaledDistanceY);
				// Offsets shorter than 0.25 are a dead zone. Longer ones rule out a tap and are
				// rotated by the camera angle into map space before accelerating.
				if (direction.Length() >= m_touchMoveThreshold)
				{
					m_leftTimer = m_tapDuration;

					direction = new Vector2(direction.X * FMath.Cos(m_camera.Angle) + direction.Y * FMath.Sin(m_camera.Angle),
											direction.X * -FMath.Sin(m_camera.Angle) + direction.Y * FMath.Cos(m_camera.Angle));

					m_velocity += direction * deltaTime * m_acceleration;
				}
			}
		}

		private void _handleTouchUp(TouchData touchData, float deltaTime)
		{
			if (touchData.ID == m_rightTouchId)
			{
				m_rightTouchId = -1;

				// Releasing a drag keeps turning at the buffered average speed, while a tap fires
				// and cancels the turn.
				m_angularVelocity = _getAverageVelocity();

				if (m_rightTimer < m_tapDuration)
				{
					_fire();
					m_cachedCameraAngle = m_camera.Angle;
					m_angularVelocity = 0.0f;
				}
			}
			else if (touchData.ID == m_leftTouchId)
			{
				m_leftTouchId = -1;

				if (m_leftTimer < m_tapDuration)
				{
					// A quick left release counts toward a double tap only inside twice the tap
					// window. The second counted tap dashes.
					if (m_leftTapTimer < m_tapDuration * 2.0f)
					{
						m_leftTapCount++;
					}

					if (m_leftTapCount == 2)
					{
						_dash(deltaTime);
					}
				}
			}
		}

		private void _handleGamePad(float deltaTime)
		{
			Vector2 direction = new Vector2(0, 0);

			if ((m_gamepadData.Buttons & GamePadButtons.Up) != 0)
			{
				direction.Y -= 1;
			}

			if ((m_gamepadData.Buttons & GamePadButtons.Down) != 0)
			{
				direction.Y += 1;
			}

			if ((m_gamepadData.Buttons & GamePadButtons.Left) != 0)
			{
				direction.X -= 1;
			}

			if ((m_gamepadData.Buttons & GamePadButtons.Right) != 0)
			{
				direction.X += 1;
			}

			if (direction.X != 0 || direction.Y != 0)
			{
				direction = new Vector2(direction.X * FMath.Cos(m_camera.Angle) + direction.Y * FMath.Sin(m_camera.Angle),
										direction.X * -FMath.Sin(m_camera.Angle) + direction.Y * FMath.Cos(m_camera.Angle));

				m_velocity += direction * deltaTime * m_acceleration;
			}

			if (FMath.Abs(m_gamepadData.AnalogRightX) > m_stickTreshold)
			{
				float sensitivity = GlobalDataManager.Instance.SensitivityRatio;

				// The stick scale is lerped by sensitivity from 0.025 to 0.15. At sensitivity 1,
				// full deflection turns by 0.15 * -0.5 = -0.075 per frame, with no deltaTime
				// factor.
				float stickScale = m_minStickScale + sensitivity * (m_maxStickScale - m_minStickScale);

				float scaledStickX = FMath.Clamp(m_gamepadData.AnalogRightX, -1.0f, 1.0f) * stickScale;
				float deltaAngle = scaledStickX * -m_angularSensitivity;
				m_camera.Angle += deltaAngle;
				m_cachedCameraAngle = m_camera.Angle;
				m_angularVelocity = deltaAngle / deltaTime;

			}

			if (FMath.Abs(m_gamepadData.AnalogLeftX) > m_stickTreshold || FMath.Abs(m_gamepadData.AnalogLeftY) > m_stickTreshold)
			{
				float x = FMath.Clamp(m_gamepadData.AnalogLeftX, -1.0f, 1.0f);
				float y = FMath.Clamp(m_gamepadData.AnalogLeftY, -1.0f, 1.0f);

				direction = new Vector2(x, y);

				if (direction.Length() >= m_touchMoveThreshold)
				{
					// Like a left touch drag, stick movement rules out a left tap.
					m_leftTimer = m_tapDuration;

					direction = new Vector2(direction.X * FMath.Cos(m_camera.Angle) + direction.Y * FMath.Sin(m_camera.Angle),
											direction.X * -FMath.Sin(m_camera.Angle) + direction.Y * FMath.Cos(m_camera.Angle));

					m_velocity += direction * deltaTime * m_acceleration;
				}
			}

			// Each of L and R acts only on the frame it goes from up to down, so holding a button
			// does not repeat the dash or fire.
			if ((m_gamepadData.Buttons & GamePadButtons.L) != 0 && (m_gamepadButtons & GamePadButtons.L) == 0)
			{
				_dash(deltaTime);
			}
			if ((m_gamepadData.Buttons & GamePadButtons.R) != 0 && (m_gamepadButtons & GamePadButtons.R) == 0)
			{
				_fire();
			}
		}

		private void _fire()
		{
			// Firing is blocked while a weapon switch counts down. The initial -1 allows firing.
			if (m_newWeaponTimer < 0.0f)
			{
				m_angularVelocity = 0.0f;
				_resetVelocityBuffer();

				// Forward is (-sin, -cos) of the camera angle, the same direction that _dash uses.
				Vector2 direction = new Vector2(-FMath.Sin(m_camera.Angle), -FMath.Cos(m_camera.Angle));

				WeaponInfo currentWeapon = WeaponManager.Instance.getWeaponByIndex(GlobalDataManager.Instance.CurrentWeaponLevel);

				PlayerBulletManager.Instance.register(new PlayerBulletController(m_camera.Position2D,
																				 direction,
																				 currentWeapon.HitPoints,
																				 GlobalDataManager.Instance.CurrentWeaponLevel,
																				 this));
				SoundManager.Instance.playEffect(currentWeapon.SoundName, false, 1.0f);

				HUDManager.Instance.fireWeapon();
			}
		}

		private void _dash(float deltaTime)
		{
			Vector2 direction = new Vector2(-FMath.Sin(m_camera.Angle), -FMath.Cos(m_camera.Angle));
			// The dash sets a fixed speed of 4 along the facing direction. Dashing applies no
			// friction, so over 0.5 s the player covers up to 2 units unless blocked.
			m_velocity = direction * m_dashVelocity;
			m_angularVelocity = 0.0f;
			_resetVelocityBuffer();

			String[] names = new String[] { "PLAYER_Slide01", "PLAYER_Slide02" };
			int index = RandomManager.Instance.getValue(0, names.Length);
			SoundManager.Instance.playEffect(names[index], false, 1.0f);
			
			m_camera.Position = new Vector3(m_camera.Position2D.X, m_dashCameraHeight, m_camera.Position2D.Y);
			m_dashTimer = 0.0f;
			m_dashedEnemies.Clear();

			HUDManager.Instance.RenderCrosshair = false;

			m_state = State.Dashing;
		}

		private void _handleControllable(float deltaTime)
		{
			// Read input and move the player
			{
				_handleInput(deltaTime);

				Vector2 old = m_camera.Position2D;

				// No map
				if (MapController.Instance == null)
				{
					m_camera.Position2D += m_velocity * deltaTime;
					m_velocity *= FMath.Pow(1.0f - m_friction, deltaTime * 60.0f);
				}
				else
				{
					Vector2 displacement = m_velocity * deltaTime;

					Vector2 p = m_camera.Position2D;

					// processMovement adjusts p for collisions using the player radius, so the
					// final position can differ from position + displacement.
					MapController.Instance.processMovement(ref p, displacement, m_radius);

					m_camera.Position2D = p;
					m_velocity *= FMath.Pow(1.0f - m_friction, deltaTime * 60.0f);
				}

				// Only the distance actually moved after collisions counts toward footsteps.
				float distance = (m_camera.Position2D - old).Length();

				m_travelledDistanceSinceFootstep += distance;

				if (m_travelledDistanceSinceFootstep > m_distanceTowardsFootstep)
				{
					// The leftover distance carries into the next step. The next step distance is
					// 0.75 scaled by the variance times a random value.
					m_travelledDistanceSinceFootstep -= m_distanceTowardsFootstep;
					m_distanceTowardsFootstep = m_averageDistanceTowardFootstep * (1.0f + m_distanceTowardFootstepVariance * RandomManager.Instance.getValue());

					String[] names = new String[] {"PLAYER_Footstep01", 
												   "PLAYER_Footstep02", 
												   "PLAYER_Footstep03", 
												   "PLAYER_Footstep04", 
												   "PLAYER_Footstep05", 
												   "PLAYER_Footstep06", 
												   "PLAYER_Footstep07"};

					int index = RandomManager.Instance.getValue(0, names.Length);
					SoundManager.SoundSource source = SoundManager.Instance.playEffect(names[index], false, 1.0f);
					source.Volume = m_stepsVolume;
				}

				float exitDistance = (m_camera.Position2D - MapController.Instance.ExitPoint).Length();
				// Coming within 0.5 of the exit point ends control.
				if (exitDistance < 0.5f)
				{
					m_state = State.ReachedExit;
				}
			}
		}

		private void _handleDashing(float deltaTime)
		{
			Vector2 position = m_camera.Position2D;
			Vector2 displacement = m_velocity * deltaTime;

			// Calculate dashed enemies
			{
				EnemyController hitEnemy;
				float hitEnemyDistance = MapController.Instance.hitTestEnemies(position, displacement, out hitEnemy);
				float hitWallDistance = MapController.Instance.hitTestWalls(position, displacement, m_radius);

				float distance = FMath.Min(hitEnemyDistance, hitWallDistance);

				// A result of at most 1.0 is a hit within this frame's displacement. An enemy is
				// recorded only if no wall is hit first, and only once per dash.
				if (distance <= 1.0f)
				{
					if (hitEnemyDistance <= hitWallDistance)
					{
						if (!m_dashedEnemies.Contains(hitEnemy))
						{
							m_dashedEnemies.Add(hitEnemy);
						}
					}
				}
			}

			// Move the player
			{
				MapController.Instance.processMovement(ref position, displacement, m_radius);
				// The displacement is recomputed after collision, so enemies are pushed 4 times
				// the distance the player really moved.
				displacement = position - m_camera.Position2D;

				// Enemies backlash
				foreach (EnemyController enemy in m_dashedEnemies)
				{
					Vector2 enemyPosition = enemy.Position;

					MapController.Instance.processMovement(ref enemyPosition, displacement * m_enemyDashBacklashRatio, m_radius);

					enemy.Position = enemyPosition;
				}

				m_camera.Position2D = position;
			}

			m_dashTimer += deltaTime;

			// When the dash ends, the camera height is restored, all motion stops, and each
			// recorded enemy takes weapon 0's hit points before the list is cleared.
			if (m_dashTimer >= m_dashDuration)
			{
				m_camera.Position = new Vector3(m_camera.Position2D.X, m_normalCameraHeight, m_camera.Position2D.Y);
				m_velocity = Vector2.Zero;

				// Enemies damage
				{
					WeaponInfo weapon = WeaponManager.Instance.getWeaponByIndex(0);

					foreach (EnemyController enemy in m_dashedEnemies)
					{
						enemy.receiveDamage(weapon.HitPoints, this);
					}

					m_dashedEnemies.Clear();
				}

				HUDManager.Instance.RenderCrosshair = true;

				m_state = State.Controllable;
			}
		}

		#endregion
	}
}
