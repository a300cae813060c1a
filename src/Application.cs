/*
 * Runs the game as a singleton: Main creates the instance and calls _loop forever, and each pass
 * pumps system events, ticks the clock, runs the per-frame update, runs zero or more fixed steps,
 * then renders. _update drives a menu-and-game state machine in which each state reads
 * ScreenManager.Result, set by the active screen, and moves on by entering the next screen and
 * setting m_state together. m_playerController is rebuilt by _resetGame and read by states,
 * rendering and the restore handler. m_gameInProgress decides whether menus idle the camera and
 * where they return. Loading a level always runs map load, sky texture, fog, then _resetGame.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace ActionCommander
{
  #region Application

  public class Application
  {
    /// <summary>
    /// Starting is set by _startPlaying and lasts until beginGame switches to Running; during
    /// Starting neither the game simulation nor the player manager is updated.
    /// </summary>
    private enum State
    {
      Startup,
      Splash,
      Continue,
      Starting,
      Running,
      Settings,
      Pause,
      Cleared,
      GameOver,
      Help,
      Cutscene,
      Sensitivity,
      Credits,
      NewGameConfirm,
      QuitConfirm
    }

    /// <summary>
    /// Gives a fixed step of 1/60 s, about 0.0167 s, in _loop.
    /// </summary>
    private static readonly float m_fixedFramerate = 60.0f;
    /// <summary>
    /// Handed to the clock as MaxDeltaTime in _initialize.
    /// </summary>
    private static readonly float m_maxDeltaTime = 0.1f;

    /// <summary>
    /// Indexed by CurrentWorld in _startLevelMusic, so the world must stay in 0–3; worlds 1 and 3
    /// share one track.
    /// </summary>
    private static readonly string[] m_musicNames = new string[]
    {
      "MUSIC_World01",
      "MUSIC_World02+04",
      "MUSIC_World03",
      "MUSIC_World02+04"
    };

    /// <summary>
    /// Used instead of m_musicNames when the level is the last in its world; same 0–3 world index.
    /// </summary>
    private static readonly string[] m_bossMusicNames = new string[]
    {
      "MUSIC_Boss_v01",
      "MUSIC_Boss_v02",
      "MUSIC_Boss_v01",
      "MUSIC_Boss_v02"
    };
    
    static private Application ms_instance = null;
    /// <summary>
    /// Stays null until Main assigns it after the constructor returns, so nothing reached from
    /// _initialize can use it.
    /// </summary>
    public static Application Instance
    {
      get { return ms_instance; }
    }

    private Clock m_clock;
    private LocaleManager m_localeManager;
    private TouchManager m_touchManager;
    private Renderer m_renderer;
    /// <summary>
    /// Carries leftover time below one fixed step from frame to frame.
    /// </summary>
    private float m_totalDeltaTime;

    // Managers
    private MapController m_mapController;
    /// <summary>
    /// Each manager is created once in _initialize; most calls below reach them through the types'
    /// static Instance properties rather than these fields.
    /// </summary>
    private SpriteRenderer m_spriteRenderer;
    private PlayerBulletManager m_playerBulletManager;
    private EnemyBulletManager m_enemyBulletManager;
    private EnemyManager m_enemyManager;
    private GenericObjectManager m_genericObjectManager;
    private PropManager m_propManager;
    private PickupManager m_pickupManager;
    private PlayerManager m_playerManager;
    private SoundManager m_soundManager;
    private RandomManager m_randomManager;
    private ButtonManager m_buttonManager;
    private FullScreenQuad m_fullScreenQuad;
    private WeaponManager m_weaponManager;
    private HUDManager m_hudManager;
    private ScreenManager m_screenManager;
    private GlobalDataManager m_globalDataManager;
    private SkyRenderer m_skyRenderer;
    private PauseFence m_pauseFence;
    // -----

    private State m_state = State.Splash;
    private int m_touchDownCount = 0;
    /// <summary>
    /// Drives the title camera swing; only _goToSplash resets it.
    /// </summary>
    private float m_splashTimer = 0.0f;
    /// <summary>
    /// True from _prepareGame until _goToSplash; makes Settings, Sensitivity and Help return to
    /// Pause instead of the title menus and stops the camera swing.
    /// </summary>
    private bool m_gameInProgress = false;
    /// <summary>
    /// Set in advanceLevel and consumed in the Credits state to pick the Highscore screen over
    /// GameOver.
    /// </summary>
    private bool m_highscoreOnCompletion = false;
    /// <summary>
    /// Replaced by every _resetGame, so references to an older controller stop being the active
    /// player.
    /// </summary>
    private PlayerController m_playerController;

    /// <summary>
    /// Sensitivity counts only when opened from the pause menu; Help, Cutscene and Cleared do not
    /// count even mid-game.
    /// </summary>
    public bool IsInGame
    {
      get
      {
        return m_state == State.Running ||
          m_state == State.Pause ||
          m_state == State.Starting ||
          m_state == State.QuitConfirm ||
          (m_state == State.Sensitivity && m_gameInProgress);
      }
    }

    // This handles behaviour on unsuspend/resume
    private void _restoredEventHandler(object sender, RestoredEventArgs e)
    {
      if (m_playerController != null)
      {
        m_playerController.onApplicationRestore();
      }
    }

    /// <summary>
    /// Subscribes to restore events before building the managers.
    /// </summary>
    private Application()
    {
      SystemEvents.OnRestored += new SystemEvents.RestoredEventHandler(_restoredEventHandler);
      _initialize();
    }

    /// <summary>
    /// Low-level managers are built first because _resetGame, called below, uses the renderer,
    /// player manager, global data and full-screen quad; the application ends in Startup with the
    /// Startup screen.
    /// </summary>
    public void _initialize()
    {
      // Low level managers
      m_clock = new Clock();
      m_clock.MaxDeltaTime = m_maxDeltaTime;
      m_renderer = new Renderer();
      m_localeManager = new LocaleManager();
      m_touchManager = new TouchManager();

      // Specialized managers
      m_mapController = new MapController();
      m_spriteRenderer = new SpriteRenderer();
      m_playerBulletManager = new PlayerBulletManager();
      m_enemyBulletManager = new EnemyBulletManager();
      m_enemyManager = new EnemyManager();
      m_genericObjectManager = new GenericObjectManager();
      m_propManager = new PropManager();
      m_pickupManager = new PickupManager();
      m_playerManager = new PlayerManager();
      m_soundManager = new SoundManager();
      m_randomManager = new RandomManager();
      m_fullScreenQuad = new FullScreenQuad();
      m_weaponManager = new WeaponManager();
      m_hudManager = new HUDManager();
      m_buttonManager = new ButtonManager();
      m_screenManager = new ScreenManager();
      m_globalDataManager = new GlobalDataManager();
      m_skyRenderer = new SkyRenderer();
      m_pauseFence = new PauseFence();

      // Game stuff
      Renderer.Instance.FogColor = Vector3.Zero;
      Renderer.Instance.FogRange = 6.0f;

      // Creates the first player controller so _render has a camera and HUD values on the very
      // first frame.
      _resetGame();
      
      // Start application in faded black
      FullScreenQuad.Instance.Color = Vector4.Zero;

      // Initial screen
      ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Startup);
      m_state = State.Startup;
    }

    /// <summary>
    /// Touch input is updated before _update so screens see this frame's touches, and cleared after
    /// it so they are not handled again next frame.
    /// </summary>
    private void _loop()
    {
      // Dispatches pending system events, which is when _restoredEventHandler can run.
      SystemEvents.CheckEvents();
      
      // Update frametime
      m_clock.tick();

      // Handle input
      TouchManager.Instance.update();

      // Variable updates, per frame
      _update(m_clock.DeltaTime);

      // Cleanup input handling
      TouchManager.Instance.clear();
      
      // Fixed updates, at a constant framerate
      // Can update 0 to multiple times per frame
      // NOTE: The current maxDeltaTime algorithm means we can miss updates!
      m_totalDeltaTime += m_clock.DeltaTime;
      // With 0.04 s accumulated, 0.04 / 0.0167 gives 2 steps, leaving about 0.0067 s for the next
      // frame; below one step, no fixed update runs.
      float subFrameDelta = 1.0f / m_fixedFramerate;
      int subFrameCount = (int) (m_totalDeltaTime / subFrameDelta);
      for (int i = 0; i < subFrameCount; ++i)
      {
        _fixedUpdate(subFrameDelta);
        m_totalDeltaTime -= subFrameDelta;
      }

      // Do the rendering
      _render();
    }

#pragma warning disable 0612
    /// <summary>
    /// Deactivates the player, shows the Cleared screen and folds in the bonus before advancing;
    /// GameCompleted becomes true when advancing reports no further level. The score is posted and
    /// saved at once, so progress is stored before the player presses Continue.
    /// </summary>
    public void advanceLevel()
    {
      m_playerController.deactivate();
      SoundManager.Instance.stopAllEffects();
      GlobalDataManager.Instance.calculateBonus();
      ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Cleared);
      m_state = State.Cleared;

      GlobalDataManager.Instance.GameCompleted = !GlobalDataManager.Instance.advanceLevel();
      // A new highscore after the last level shows once the ending and credits have run.
      m_highscoreOnCompletion = GlobalDataManager.Instance.postScore(GlobalDataManager.Instance.CurrentScore) && GlobalDataManager.Instance.GameCompleted;
      GlobalDataManager.Instance.Save();
    }
#pragma warning restore 0612

    /// <summary>
    /// Also used to resume from Pause and after the tutorial, so every resume plays a random taunt
    /// and passes through Starting again.
    /// </summary>
    private void _startPlaying()
    {
      string[] taunts = new string[]
      {
        "VOICE_Aw_Yeah01",
        "VOICE_Aw_Yeah02",
        "VOICE_Booyah",
        "VOICE_Bring_It_On",
        "VOICE_Bring_It_On_You_Bastards",
        "VOICE_Hooyah",
        "VOICE_Lets_Shoot_Something",
        "VOICE_Taste_Bullets",
        "VOICE_Where_Is_That_Alien_Scum",
      };

      // Play starting effects
      int tauntIndex = RandomManager.Instance.getValue(0, taunts.Length);
      SoundManager.Instance.playEffect(taunts[tauntIndex]);

#pragma warning disable 0612
      m_playerController.activate();
#pragma warning restore 0612
      m_state = State.Starting;
      ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Game);
    }

    /// <summary>
    /// The only shown path from Starting to Running.
    /// </summary>
    public void beginGame()
    {
      m_state = State.Running;
    }

#pragma warning disable 0612
    /// <summary>
    /// Resets the camera to the spawn angle, undoing the title swing, and marks a game as running.
    /// The first level of a world goes to the Cutscene state, where music starts later; other
    /// levels play and start music at once.
    /// </summary>
    private void _prepareGame()
    {
      m_playerController.Camera.Angle = MapController.Instance.PlayerSpawnAngle;
      m_gameInProgress = true;
      HUDManager.Instance.RenderLogo = false;
      HUDManager.Instance.WeaponLevel = GlobalDataManager.Instance.CurrentWeaponLevel;
      SoundManager.Instance.playEffect("MENU_Start_Game");

      if (GlobalDataManager.Instance.FirstLevelInWorld)
      {
        ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Cutscene);
        m_state = State.Cutscene;
      }
      else
      {
        _startPlaying();
        _startLevelMusic();
      }
    }
#pragma warning restore 0612

    /// <summary>
    /// Order per frame: touch count, ambient managers, state machine, player, screens and sky,
    /// sound, pause fence.
    /// </summary>
    private void _update(float deltaTime)
    {
      // Keeps a net count of held touches: +1 on Down, −1 on Up or Canceled.
      foreach (var touch in TouchManager.Instance.TouchDataList)
      {
#pragma warning disable 0618
        switch (touch.Status)
        {
#pragma warning restore 0618
          case TouchStatus.Down:
            m_touchDownCount += 1;
            break;
          case TouchStatus.Up:
          case TouchStatus.Canceled:
            m_touchDownCount -= 1;
            break;
          default:
            break;
        }
      }

      // Update managers
      GenericObjectManager.Instance.update(deltaTime);
      PropManager.Instance.update(deltaTime);
      PickupManager.Instance.update(deltaTime);
      HUDManager.Instance.update(deltaTime);

      // Process state
      switch (m_state)
      {
        // Waits for the start screen's Start result; _goToSplash then loads the current level as
        // the title backdrop.
        case State.Startup:
#pragma warning disable 0612
          if (ScreenManager.Instance.Result == ScreenManager.ResultType.Start)
          {
            _goToSplash();
          }
#pragma warning restore 0612
          break;

        // A nonzero CurrentLevel means saved progress, so Continue is offered; at level 0 play
        // starts on the map _goToSplash already loaded.
        case State.Splash:
          _rotateCamera(deltaTime);
          switch (m_screenManager.Result)
          {
            case ScreenManager.ResultType.Start:
#pragma warning disable 0612
              if (GlobalDataManager.Instance.CurrentLevel != 0)
              {
                ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Continue);
                m_state = State.Continue;
              }
              else
              {
                _prepareGame();
              }
#pragma warning restore 0612
              break;
            case ScreenManager.ResultType.Settings:
              ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Settings);
              m_state = State.Settings;
              break;
            case ScreenManager.ResultType.Credits:
              ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Credits);
              m_state = State.Credits;
              break;
            default:
              break;
          }
          break;

#pragma warning disable 0612
        // Continue plays the level already loaded by _goToSplash; Quit returns to the title screen
        // without reloading anything.
        case State.Continue:
          _rotateCamera(deltaTime);
          switch (m_screenManager.Result)
          {
            case ScreenManager.ResultType.Continue:
              _prepareGame();
              break;
            case ScreenManager.ResultType.NewGame:
              ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.NewGameConfirm);
              m_state = State.NewGameConfirm;
              break;
            case ScreenManager.ResultType.Quit:
              ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Splash);
              m_state = State.Splash;
              break;
            default:
              break;
          }
          break;

        // Yes resets progress and saves it at once, then runs the full level-load sequence; No
        // returns to Continue with gamepad selection 1.
        case State.NewGameConfirm:
          _rotateCamera(deltaTime);
          switch (m_screenManager.Result)
          {
            case ScreenManager.ResultType.Yes:
              // Redefining world and level based on new game
              GlobalDataManager.Instance.startNewGame();
              GlobalDataManager.Instance.Save();
              SoundManager.Instance.stopAllEffects();

              // Setup map
              int level = GlobalDataManager.Instance.CurrentLevel;
              MapController.Instance.load(GlobalDataManager.LevelNames[level]);
              // World 0 gives "SkyboxW1", world 1 "SkyboxW2", and so on.
              SkyRenderer.Instance.TextureName = "SkyboxW" + (GlobalDataManager.Instance.CurrentWorld + 1);
              Renderer.Instance.setFogFromDefinition(level);
              
              // Start new game
              _resetGame();
              _prepareGame();
              break;
            case ScreenManager.ResultType.No:
              ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Continue);
              m_state = State.Continue;
              ButtonManager.Instance.GamepadSelection = 1;
              break;
            default:
              break;
          }
          break;

        // Yes raises the pause fence and returns to the title; No goes back to Pause with gamepad
        // selection 3.
        case State.QuitConfirm:
          switch (m_screenManager.Result)
          {
            case ScreenManager.ResultType.Yes:
              PauseFence.Instance.goUp();
              _goToSplash();
              break;
            case ScreenManager.ResultType.No:
              ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Pause);
              m_state = State.Pause;
              ButtonManager.Instance.GamepadSelection = 3;
              break;
            default:
              break;
          }
          break;
#pragma warning restore 0612

        // Reached from the title menu or after the final cutscene; GameCompleted tells them apart.
        // Clearing it means a later visit from the menu goes back to Splash. Both ending branches
        // use the GameOver state so the next Continue returns to the title.
        case State.Credits:
          if (!m_gameInProgress)
          {
            _rotateCamera(deltaTime);
          }
          switch (ScreenManager.Instance.Result)
          {
            case ScreenManager.ResultType.Continue:
#pragma warning disable 0612
              if (GlobalDataManager.Instance.GameCompleted)
              {
                GlobalDataManager.Instance.GameCompleted = false;
                if (m_highscoreOnCompletion)
                {
                  m_highscoreOnCompletion = false;
                  ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Highscore);
                  m_state = State.GameOver;
                }
                else
                {
                  ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.GameOver);
                  m_state = State.GameOver;
                }
              }
              else
              {
                ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Splash);
                m_state = State.Splash;
                ButtonManager.Instance.GamepadSelection = 2;
              }
#pragma warning restore 0612
              break;
            default:
              break;
          }
          break;

        // Entered only from the title menu, so Continue always goes back to Splash.
        case State.Settings:
          if (!m_gameInProgress)
          {
            _rotateCamera(deltaTime);
          }
          switch (ScreenManager.Instance.Result)
          {
            case ScreenManager.ResultType.Continue:
              ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Splash);
              m_state = State.Splash;
              ButtonManager.Instance.GamepadSelection = 1;
              break;
            case ScreenManager.ResultType.Sensitivity:
              ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Sensitivity);
              m_state = State.Sensitivity;
              break;
            case ScreenManager.ResultType.Help:
              ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Help);
              m_state = State.Help;
              break;
            default:
              break;
          }
          break;

        // Reached from Settings or Pause; m_gameInProgress chooses which to return to, both with
        // gamepad selection 2.
        case State.Sensitivity:
          if (!m_gameInProgress)
          {
            _rotateCamera(deltaTime);
          }
          switch (ScreenManager.Instance.Result)
          {
            case ScreenManager.ResultType.Continue:
              if (m_gameInProgress)
              {
                ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Pause);
                m_state = State.Pause;
              }
              else
              {
                ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Settings);
                m_state = State.Settings;
              }
              ButtonManager.Instance.GamepadSelection = 2;
              break;
            default:
              break;
          }
          break;

        // Death is checked before reaching the exit, and both before a pause request, so only one
        // transition happens per frame.
        case State.Running:
          _updateGame(deltaTime);

          // Calculate number of enemies that are still alive
          int numAlive = 0;
          for (int i = 0; i < EnemyManager.Instance.Count; ++i)
          {
            EnemyController enemy = (EnemyController) EnemyManager.Instance.getGameObjectByIndex(i);
            if (enemy.CurrentState != EnemyController.State.Falling)
            {
              ++numAlive;
            }
          }

          if (m_playerController.CurrentState == PlayerController.State.Dead)
          {
            SoundManager.Instance.stopAllEffects();
            m_playerController.deactivate();
#pragma warning disable 0612
            // The unfinished level's LevelScore is added to CurrentScore before posting.
            int score = GlobalDataManager.Instance.CurrentScore + GlobalDataManager.Instance.LevelScore;
            if (GlobalDataManager.Instance.postScore(score))
            {
              ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Highscore);
              FullScreenQuad.Instance.Color = Vector4.Zero;
              m_state = State.GameOver;
              PauseFence.Instance.goUp();
            }
            else
            {
              ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.GameOver);
              FullScreenQuad.Instance.Color = Vector4.Zero;
              m_state = State.GameOver;
              PauseFence.Instance.goUp();
            }
#pragma warning restore 0612
          }
          else if (m_playerController.CurrentState == PlayerController.State.ReachedExit)
          {
            advanceLevel();
            PauseFence.Instance.goUp();
          }
          else if (ScreenManager.Instance.Result == ScreenManager.ResultType.Paused)
          {
            SoundManager.Instance.muteAllLoopingEffects();
            ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Pause);
            m_playerController.deactivate();
            m_state = State.Pause;
          }
          break;

        // Continue resumes through _startPlaying, so play passes through Starting again; the
        // second if chain handles Quit and Help separately.
        case State.Pause:
          if (ScreenManager.Instance.Result == ScreenManager.ResultType.Continue)
          {
            SoundManager.Instance.restoreAllLoopingEffects();
            _startPlaying();
          }
          else if (ScreenManager.Instance.Result == ScreenManager.ResultType.Sensitivity)
          {
            ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Sensitivity);
            m_state = State.Sensitivity;
          }

          if (ScreenManager.Instance.Result == ScreenManager.ResultType.Quit)
          {
            ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.QuitConfirm);
            m_state = State.QuitConfirm;
          }
          else if (ScreenManager.Instance.Result == ScreenManager.ResultType.Help)
          {
            ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Help);
            m_state = State.Help;
          }

          break;

        // advanceLevel has already moved CurrentLevel on, so this loads the next level; after the
        // final level the ending cutscene plays instead.
        case State.Cleared:
#pragma warning disable 0612
          if (ScreenManager.Instance.Result == ScreenManager.ResultType.Continue)
          {
            SoundManager.Instance.stopAllEffects();
            if (!GlobalDataManager.Instance.GameCompleted)
            {
              int level = GlobalDataManager.Instance.CurrentLevel;
              MapController.Instance.load(GlobalDataManager.LevelNames[level]);
              SkyRenderer.Instance.TextureName = "SkyboxW" + (GlobalDataManager.Instance.CurrentWorld + 1);
              Renderer.Instance.setFogFromDefinition(level);
              _resetGame();
              _prepareGame();
            }
            else
            {
              ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Cutscene);
              m_state = State.Cutscene;
            }
          }
#pragma warning restore 0612
          break;

        // _goToSplash reloads the current level map and replaces the player.
        case State.GameOver:
#pragma warning disable 0612
          if (ScreenManager.Instance.Result == ScreenManager.ResultType.Continue)
          {
            _goToSplash();
          }
#pragma warning restore 0612
          break;

        // When MustShowTutorial is set, Help was opened from the first cutscene, so Continue
        // clears the flag and starts play; otherwise a mid-game Help returns to Pause and a menu
        // Help to Settings with gamepad selection 3.
        case State.Help:
          if (!m_gameInProgress)
          {
            _rotateCamera(deltaTime);
          }
          if (ScreenManager.Instance.Result == ScreenManager.ResultType.Continue)
          {
#pragma warning disable 0612
            if (m_gameInProgress)
            {
              if (GlobalDataManager.Instance.MustShowTutorial)
              {
                GlobalDataManager.Instance.MustShowTutorial = false;
                _startPlaying();
              }
              else
              {
                ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Pause);
                m_state = State.Pause;
              }
            }
            else
            {
              ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Settings);
              m_state = State.Settings;
              ButtonManager.Instance.GamepadSelection = 3;
            }
#pragma warning restore 0612
          }
          break;

        // After the final level the cutscene leads to Credits; otherwise the tutorial Help screen
        // or play follows, with level music started either way.
        case State.Cutscene:
          if (ScreenManager.Instance.Result == ScreenManager.ResultType.Continue)
          {
#pragma warning disable 0612
            if (GlobalDataManager.Instance.GameCompleted)
            {
              ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Credits);
              m_state = State.Credits;
            }
            else
            {
              if (GlobalDataManager.Instance.MustShowTutorial)
              {
                ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Help);
                m_state = State.Help;
                _startLevelMusic();
              }
              else
              {
                _startPlaying();
                _startLevelMusic();
              }
            }
#pragma warning restore 0612
          }
          break;

        default:
          break;
      }

      // Update player (do this here because player can change state in the
      // middle of this loop and mess things up.)
      if (m_state != State.Starting)
        PlayerManager.Instance.update(deltaTime);

      // Update overlays
      ScreenManager.Instance.update(deltaTime);
      // The sky and screens update in every state.
      SkyRenderer.Instance.update(deltaTime);

      // Update sounds
      SoundManager.Instance.update();

      // Update panel fences
      PauseFence.Instance.update(deltaTime);
    }
    
    /// <summary>
    /// Angle = spawn + sin(0.05·π·t)·π/2, a ±90° swing with a 40 s period; at t = 10 s it reaches
    /// spawn + π/2.
    /// </summary>
    private void _rotateCamera(float deltaTime)
    {
      m_playerController.Camera.Angle = MapController.Instance.PlayerSpawnAngle + FMath.Sin(m_splashTimer * 0.05f * FMath.PI) * FMath.PI * 0.5f;
      m_splashTimer += deltaTime;
    }

    private void _fixedUpdate(float deltaTime)
    {
    }

    /// <summary>
    /// World objects draw before the sprite flush, then the HUD, fence, screens, and the
    /// full-screen quad last so fades cover everything.
    /// </summary>
    public void _render()
    {
      Renderer.Instance.beginRendering();

      // Send player angle for future sprite rendering
      SpriteRenderer.Instance.CameraAngle = m_playerController.Camera.Angle;

      // Update skybox pivot to player position
      SkyRenderer.Instance.Pivot = m_playerController.Camera.Position;

#pragma warning disable 0612
      // Update HUD values
      HUDManager.Instance.HitPoints = m_playerController.HitPoints;
      HUDManager.Instance.Ammo = m_playerController.Ammo;

      // Render objects
      SkyRenderer.Instance.render();
      MapController.Instance.render();
      EnemyManager.Instance.render();
      GenericObjectManager.Instance.render();
      PropManager.Instance.render();
      PickupManager.Instance.render();
      PlayerBulletManager.Instance.render();
      EnemyBulletManager.Instance.render();

      // Take the accumulated sprites and render them all
      SpriteRenderer.Instance.flushRenderList();

      // Render HUD and overlays
      HUDManager.Instance.render();
#pragma warning restore 0612
      // While going up, the fence keeps drawing after leaving the game, such as on death or quit,
      // so its animation finishes.
      if (IsInGame || PauseFence.Instance.CurrentState == PauseFence.State.GoingUp)
      {
        PauseFence.Instance.render();
      }
      ScreenManager.Instance.render();
      FullScreenQuad.Instance.render();

      // Final blit to backbuffer
      Renderer.Instance.endRendering();
    }

    /// <summary>
    /// Reloads the current level as the title backdrop, restarts menu music, restarts the camera
    /// swing and clears m_gameInProgress.
    /// </summary>
    private void _goToSplash()
    {
      SoundManager.Instance.stopAllEffects();
      ScreenManager.Instance.enterScreen(ScreenManager.ScreenType.Splash);

      // Switch back to title
      int level = GlobalDataManager.Instance.CurrentLevel;
      MapController.Instance.load(GlobalDataManager.LevelNames[level]);
      SkyRenderer.Instance.TextureName = "SkyboxW" + (GlobalDataManager.Instance.CurrentWorld + 1);
      Renderer.Instance.setFogFromDefinition(level);
      _resetGame();
      HUDManager.Instance.RenderLogo = true;
      SoundManager.Instance.playMusic("MUSIC_Main_Menu", true);
      FullScreenQuad.Instance.Color = Vector4.Zero;
      m_splashTimer = 0.0f;
      m_gameInProgress = false;
      m_state = State.Splash;
    }

#pragma warning disable 0612
    /// <summary>
    /// Clears the player manager before registering the new controller so only one player exists,
    /// and binds the renderer camera to it; enemy bullets are cleared too.
    /// </summary>
    private void _resetGame()
    {
      GlobalDataManager.Instance.resetLevelStats();
      PlayerManager.Instance.clear();
      m_playerController = new PlayerController();
      PlayerManager.Instance.register(m_playerController);
      Renderer.Instance.Camera = m_playerController.Camera;
      FullScreenQuad.Instance.Color = Vector4.Zero;
      EnemyBulletManager.Instance.clear();
    }
#pragma warning restore 0612

    private void _updateGame(float deltaTime)
    {
      // Playtime grows only while in the Running state.
      GlobalDataManager.Instance.CurrentPlaytime += deltaTime;
      ResetDebugClock();
      PlayerBulletManager.Instance.update(deltaTime);
      EnemyManager.Instance.update(deltaTime);
      EnemyBulletManager.Instance.update(deltaTime);

#pragma warning disable 0612
      // This makes the weapon not bounce during the shot powerup effect
      if (m_playerController.CurrentState == PlayerController.State.Dashing)
      {
        HUDManager.Instance.WeaponLevel = 0;
      }
      else
      {
        HUDManager.Instance.WeaponLevel = GlobalDataManager.Instance.CurrentWeaponLevel;
      }
#pragma warning restore 0612
    }

    // This is hard-coded because the sound has to stream
    private void _startLevelMusic()
    {
      // Selects the track by world; the boss list wins on the last level of a world.
      int world = GlobalDataManager.Instance.CurrentWorld;
#pragma warning disable 0612
      if (GlobalDataManager.Instance.LastLevelInWorld)
      {
        SoundManager.Instance.playMusic(m_bossMusicNames[world], true);
      }
      else
      {
        SoundManager.Instance.playMusic(m_musicNames[world], true);
      }
#pragma warning restore 0612
    }

#pragma warning disable 0219
    // Debug printing
    public void ResetDebugClock()
    {
    }

    public void LogDebugTiming(string name)
    {
    }
#pragma warning restore 0219

    /// <summary>
    /// Loops forever with no exit path of its own.
    /// </summary>
    public static void Main(string[] args)
    {
      ms_instance = new Application();
      while (true)
      {
        ms_instance._loop();
      }
    }
  }

#endregion
}
