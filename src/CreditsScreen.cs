/*
 * Plays the credits as a loop over a fixed background and foreground. The scrolling credits layer
 * fades in, waits, then moves up until its whole height has passed, and then starts over. update
 * drives a two-state machine with a shared timer and offset, and render reads that state to set
 * the fade and the source window. A fresh press of Start or Enter, or any touch with Down status,
 * leaves the screen by setting ScreenManager.Result to Continue, but only while scrolling.
 */
namespace ActionCommander
{

    public class CreditsScreen : Screen
    {
        private enum State
        {
            Waiting,
            Scrolling,
        }

        private static readonly string m_creditsTextureName = "AC_Credits";
        private static readonly string m_creditsBGTextureName = "AC_Credits_BG";
        private static readonly string m_creditsFGTextureName = "AC_Credits_FG";

        /// <summary>
        /// Scroll speed, in offset units added per unit of deltaTime.
        /// </summary>
        private static readonly float m_speed = 14.0f;
        /// <summary>
        /// Time spent in Waiting before scrolling; the fade in render is also derived from it.
        /// </summary>
        private static readonly float m_waitingDuration = 2.0f;

        private Sce.PlayStation.Core.Graphics.Texture2D m_creditsTexture = null;
        private Sce.PlayStation.Core.Graphics.Texture2D m_creditsBGTexture = null;
        private Sce.PlayStation.Core.Graphics.Texture2D m_creditsFGTexture = null;

        /// <summary>
        /// Button state from the previous update, so the screen reacts only on the frame a button
        /// goes down.
        /// </summary>
        private bool m_startWasDown = false;
        private bool m_crossWasDown = false;

        private float m_offset = 0.0f;
        private State m_state = State.Waiting;
        private float m_timer = 0.0f;

        public CreditsScreen()
        {
            m_creditsTexture = new Sce.PlayStation.Core.Graphics.Texture2D("/Application/Resources/Textures/" + LocaleManager.Instance.getStringById(m_creditsTextureName) + ".png", false);
            m_creditsTexture.SetFilter(Sce.PlayStation.Core.Graphics.TextureFilterMode.Nearest);
            // Repeat wrap makes source coordinates past the texture's bottom wrap to its top,
            // since render reads a screen-high window starting at the offset.
            m_creditsTexture.SetWrap(Sce.PlayStation.Core.Graphics.TextureWrapMode.Repeat);

            m_creditsBGTexture = new Sce.PlayStation.Core.Graphics.Texture2D("/Application/Resources/Textures/" + LocaleManager.Instance.getStringById(m_creditsBGTextureName) + ".png", false);
            m_creditsBGTexture.SetFilter(Sce.PlayStation.Core.Graphics.TextureFilterMode.Nearest);

            m_creditsFGTexture = new Sce.PlayStation.Core.Graphics.Texture2D("/Application/Resources/Textures/" + LocaleManager.Instance.getStringById(m_creditsFGTextureName) + ".png", false);
            m_creditsFGTexture.SetFilter(Sce.PlayStation.Core.Graphics.TextureFilterMode.Nearest);
        }

        public override void onEnter()
        {
            m_offset = 0;
            m_timer = 0.0f;
            m_state = State.Waiting;

            // Treating both buttons as already held means a press carried over from the previous
            // screen does not count as new input.
            m_startWasDown = true;
            m_crossWasDown = true;
        }

        public override void onLeave() { }

        public override void update(float deltaTime)
        {
            // Search for input
            bool startDown = (Sce.PlayStation.Core.Input.GamePad.GetData(0).Buttons & Sce.PlayStation.Core.Input.GamePadButtons.Start) != 0;
            bool crossDown = (Sce.PlayStation.Core.Input.GamePad.GetData(0).Buttons & Sce.PlayStation.Core.Input.GamePadButtons.Enter) != 0;
            bool input = (startDown && !m_startWasDown) || (crossDown && !m_crossWasDown);
            m_startWasDown = startDown;
            m_crossWasDown = crossDown;

            foreach (Sce.PlayStation.Core.Input.TouchData touch in TouchManager.Instance.TouchDataList)
            {
                if (touch.Status == Sce.PlayStation.Core.Input.TouchStatus.Down)
                {
                    input = true;
                    break;
                }
            }
            
            // Input during Waiting is ignored, so the credits cannot be skipped while they fade
            // in.
            if (input && m_state == State.Scrolling)
            {
                SoundManager.Instance.playEffect("MENU_Backward", false);
                ScreenManager.Instance.Result = ScreenManager.ResultType.Continue;
            }

            // Calculate new positions
            switch (m_state)
            {
                case State.Waiting:
                    // The timer stops growing once it reaches the duration, and the switch to
                    // Scrolling happens on the next update after that.
                    if (m_timer >= m_waitingDuration)
                    {
                        m_state = State.Scrolling;
                    }
                    else
                    {
                        m_timer += deltaTime;
                    }
                    break;

                case State.Scrolling:
                    m_offset += deltaTime * m_speed;
                    // Once the offset passes the texture height, everything resets to Waiting, so
                    // the fade-in and the pause repeat on every loop.
                    if (m_offset > m_creditsTexture.Height)
                    {
                        m_offset = 0;
                        m_timer = 0.0f;
                        m_state = State.Waiting;
                    }
                    break;
            }
        }

        public override void render()
        {
            Sce.PlayStation.Core.Vector4 oldBlend = Renderer.Instance.Color;

            // Fade in
            switch (m_state)
            {
                case State.Waiting:
                    // Alpha reaches full at half the waiting time: with a 2.0 duration, a timer of
                    // 0.5 gives 0.5, and 1.0 or more gives 1. This blend applies to all three
                    // layers drawn below.
                    float fade = Sce.PlayStation.Core.FMath.Clamp(m_timer * 2.0f / m_waitingDuration, 0.0f, 1.0f);
                    Sce.PlayStation.Core.Vector4 blend = oldBlend;
                    blend.A = fade;
                    Renderer.Instance.Color = blend;
                    break;
            }

            int dX = (ScreenManager.Instance.ScreenWidth - m_creditsBGTexture.Width) >> 1;
            ScreenManager.Instance.renderSprite(m_creditsBGTexture, dX, 0, 0, 0, -1, -1);

            dX = (ScreenManager.Instance.ScreenWidth - m_creditsTexture.Width) >> 1;
            // The source rectangle starts at the current offset and is one screen high, so the
            // credits appear to move up as the offset grows.
            ScreenManager.Instance.renderSprite(m_creditsTexture, dX, 0, 0, (int)m_offset, m_creditsTexture.Width, ScreenManager.Instance.ScreenHeight);

            dX = (ScreenManager.Instance.ScreenWidth - m_creditsFGTexture.Width) >> 1;
            ScreenManager.Instance.renderSprite(m_creditsFGTexture, dX, 0, 0, 0, -1, -1);

            //Reset blending value
            Renderer.Instance.Color = oldBlend;
        }
    }
}
