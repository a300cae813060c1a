/*
 * Draws the in-game HUD as screen-space textured quads: the weapon sprite, the crosshair, and
 * digit cells, plus a blink timer for a touch-to-start prompt. The constructor builds one unit
 * quad, and every draw reuses it after setting the texture-region and model-matrix shader
 * uniforms. fireWeapon starts a weapon animation that update advances each frame; render then
 * shows the current frame. The constructor registers itself as Instance and reads from
 * WeaponManager and LocaleManager, so their instances must already exist.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace ActionCommander
{
    public class HUDManager
    {
        /// <summary>
        /// Idle shows frame 0 and keeps weapon info in step with WeaponLevel. Firing walks through
        /// the sprite-sheet frames and then drops back to Idle.
        /// </summary>
        private enum WeaponState
        {
            Idle = 0,
            Firing,
        }

        /// <summary>
        /// Set by the constructor, so the last HUDManager created is the one Instance returns.
        /// </summary>
        private static HUDManager ms_instance;

        private VertexBuffer m_vertexBuffer;
        private WeaponInfo m_weaponInfo;

        private Texture2D m_digitsTexture;

        /// <summary>
        /// Frames per second of the firing animation: 10 gives 0.1 s per frame.
        /// </summary>
        private readonly int m_weaponFireFramerate = 10;

        /// <summary>
        /// Digits.png is read as a vertical strip of this many equal-height cells.
        /// </summary>
        private readonly int m_digitCount = 12;
        private readonly int m_digitScale = 8;

        /// <summary>
        /// Index passed to WeaponManager.getWeaponByIndex. fireWeapon overwrites it from
        /// GlobalDataManager.
        /// </summary>
        private int m_weaponLevel = 1;
        private WeaponState m_weaponState = WeaponState.Idle;
        private int m_weaponFrame = 0;

        private int m_ammo;
        private int m_hitPoints;

        private float m_weaponTimer = 0;

        private Texture2D m_whiteTexture;

        private bool m_logoOn = false;
        private Texture2D m_touchToStartTexture;

        private bool m_renderTouchScreenToStartText;
        /// <summary>
        /// Seconds into a 2 s blink cycle; update wraps it back by 2.
        /// </summary>
        private float m_renderTouchScreenToStartTimer;

        private Texture2D m_crosshairTexture;
        private bool m_crosshairOn = true;


        public static HUDManager Instance
        {
            get { return ms_instance; }
        }

        public int WeaponLevel
        {
            get { return m_weaponLevel; }
            set { m_weaponLevel = value; }
        }

        public int Ammo
        {
            get { return m_ammo; }
            set { m_ammo = value; }
        }

        public int HitPoints
        {
            get { return m_hitPoints; }
            set { m_hitPoints = value; }
        }

        public bool RenderLogo
        {
            get
            {
                return m_logoOn;
            }
            set
            {
                m_logoOn = value;

                // Resetting the timer makes the prompt start in its visible phase.
                if (m_logoOn)
                {
                    m_renderTouchScreenToStartTimer = 0;
                }
            }
        }

        public bool RenderCrosshair
        {
            get
            {
                return m_crosshairOn;
            }
            set
            {
                m_crosshairOn = value;
            }
        }

        public HUDManager()
        {
            ms_instance = this;

            // Corners span -1..1 in x and y. Texcoord v runs opposite to y, so the top of the
            // image lands at the top of the quad.
            Vector3[] vertices = 
            {
                new Vector3(1, 1, 0),
                new Vector3(-1, 1, 0),
                new Vector3(1, -1, 0),
                new Vector3(-1, -1, 0),
            };

            Vector2[] texcoords = 
            {
                new Vector2(1, 0),
                new Vector2(0, 0),
                new Vector2(1, 1),
                new Vector2(0, 1),
            };

            // Two triangles that together cover the quad.
            ushort[] indices = 
            {
                0, 1, 2, 1, 3, 2,
            };

            m_vertexBuffer = new VertexBuffer(vertices.Length, indices.Length, VertexFormat.Float3, VertexFormat.Float2);
            m_vertexBuffer.SetVertices(0, vertices);
            m_vertexBuffer.SetVertices(1, texcoords);
            m_vertexBuffer.SetIndices(indices);

            m_weaponInfo = WeaponManager.Instance.getWeaponByIndex(m_weaponLevel);

            m_digitsTexture = new Texture2D("/Application/Resources/Textures/Digits.png", false);
            m_digitsTexture.SetFilter(TextureFilterMode.Nearest);

            m_whiteTexture = new Texture2D("/Application/Resources/Textures/White.png", false);
            m_whiteTexture.SetFilter(TextureFilterMode.Nearest);

            // The texture file name is localized: the string id is resolved through LocaleManager
            // before building the path.
            m_touchToStartTexture = new Texture2D("/Application/Resources/Textures/" + LocaleManager.Instance.getStringById("TextTouchScreenToStart") + ".png", false);
            m_touchToStartTexture.SetFilter(TextureFilterMode.Nearest);

            m_crosshairTexture = new Texture2D("/Application/Resources/Textures/Crosshair.png", false);
            m_crosshairTexture.SetFilter(TextureFilterMode.Nearest);
        }

        public void update(float deltaTime)
        {
            switch (m_weaponState)
            {
                case WeaponState.Idle:
                    {
                        // While idle, weapon info follows any WeaponLevel set through the
                        // property.
                        m_weaponInfo = WeaponManager.Instance.getWeaponByIndex(m_weaponLevel);

                        m_weaponFrame = 0;

                        break;
                    }

                case WeaponState.Firing:
                    {
                        float frameTime = 1.0f / m_weaponFireFramerate;

                        // The timer is tested before deltaTime is added, and at most one frame
                        // advances per update, with the remainder carried over. Example: a timer
                        // of 0.25 advances one frame and leaves 0.15 plus deltaTime.
                        if (m_weaponTimer >= frameTime)
                        {
                            m_weaponTimer -= frameTime;

                            m_weaponFrame++;

                            // With FrameCount 4, frames 1, 2 and 3 are shown. Reaching 4 resets to
                            // frame 0 and Idle.
                            if (m_weaponFrame >= m_weaponInfo.FrameCount)
                            {
                                m_weaponFrame = 0;
                                m_weaponState = WeaponState.Idle;
                            }
                        }

                        m_weaponTimer += deltaTime;

                        break;
                    }
            }

            // Doubling the timer splits the 2 s cycle into half-second slots 0..3, and the prompt
            // is hidden only in slot 3. Example: 1.6 s gives 3.2, then slot 3, so it is hidden. A
            // timer of exactly 2.0 gives 4, and 4 % 4 is 0, so it shows.
            m_renderTouchScreenToStartText = ((int)(m_renderTouchScreenToStartTimer * 2.0f) % 4 != 3);
            m_renderTouchScreenToStartTimer += deltaTime;

            if (m_renderTouchScreenToStartTimer > 2.0f)
            {
                m_renderTouchScreenToStartTimer -= 2.0f;
            }
        }

        public void render()
        {
            Renderer.Instance.FogOn = false;

            // Depth testing is turned off so HUD quads draw over the scene, and its earlier state
            // is restored at the end.
            bool depthTestEnabled = Renderer.Instance.Graphics.IsEnabled(EnableMode.DepthTest);
            Renderer.Instance.Graphics.Disable(EnableMode.DepthTest);
            
            Vector4 uTint = Vector4.One;
            // Sets the uniform at index 2 to all ones before any quad is drawn.
            Renderer.Instance.Shader.SetUniformValue(2, ref uTint);

            // While the logo flag is on, none of the stats, weapon or crosshair is drawn.
            if (m_logoOn)
            {

            }
            else
            {
                _renderStats();

                _renderWeapon();

                _renderCrosshair();
            }

            if (depthTestEnabled)
            {
                Renderer.Instance.Graphics.Enable(EnableMode.DepthTest);
            }
        }

        public void fireWeapon()
        {
            // The weapon level is re-read from global data on every shot.
            m_weaponLevel = GlobalDataManager.Instance.CurrentWeaponLevel;

            m_weaponInfo = WeaponManager.Instance.getWeaponByIndex(m_weaponLevel);
            m_weaponState = WeaponState.Firing;
            // Starts at 1 because frame 0 is the idle pose.
            m_weaponFrame = 1;
            m_weaponTimer = 0;
        }

        private void _renderStats()
        {

        }

        private void _renderDigit(int digit, float x)
        {
            // Clamps the digit into 0..m_digitCount-1; for example, -2 becomes 0 and 15 becomes
            // 11.
            digit = digit < 0 ? 0 : digit >= m_digitCount ? m_digitCount - 1 : digit;

            // Source cell: full width, height/12 tall (integer division), offset down by digit
            // cells. Example: an 8x96 texture gives 8 px cells, digit 3 starts at y 24, and it is
            // drawn 64x64 at 13/16 of the display height.
            _renderQuad(new Vector4(m_digitsTexture.Width, m_digitsTexture.Height / m_digitCount, 0, (digit) * m_digitsTexture.Height / m_digitCount), new Vector4(m_digitsTexture.Width * m_digitScale, m_digitsTexture.Width * m_digitScale, x, Renderer.Instance.DisplayHeight * 13 / 16), m_digitsTexture);
        }

        private void _renderWeapon()
        {
            Texture2D w = m_weaponInfo.HudTexture;

            // Takes one frame row of the sprite sheet, drawn at double size and centred
            // horizontally. Example: a 960-wide display and a 200-wide texture give width 400 at x
            // (960-400)>>1 = 280, with y 0.
            _renderQuad(new Vector4(w.Width, w.Height / m_weaponInfo.FrameCount, 0, m_weaponFrame * w.Height / m_weaponInfo.FrameCount), new Vector4(w.Width * 2, w.Height * 2 / m_weaponInfo.FrameCount, (Renderer.Instance.DisplayWidth - w.Width * 2) >> 1, 0), w);
        }

        private void _renderCrosshair()
        {
            if (m_crosshairOn)
            {
                // Drawn at four times texture size and centred on the display.
                Vector2 size = new Vector2(m_crosshairTexture.Width, m_crosshairTexture.Height) * 4;

                _renderQuad(new Vector4(m_crosshairTexture.Width, m_crosshairTexture.Height, 0, 0), new Vector4(size.X, size.Y, (Renderer.Instance.DisplayWidth - size.X) * 0.5f, (Renderer.Instance.DisplayHeight - size.Y) * 0.5f), m_crosshairTexture);
            }
        }

        /// <summary>
        /// Both vectors are (width, height, x, y) in pixels. Dividing source by the texture size
        /// gives the texcoord scale and offset. The model matrix maps the -1..1 quad so its centre
        /// sits at normalized coordinates ((2x+w)/W-1, (2y+h)/H-1) with half-extents w/W and h/H.
        /// Example: on 960x544, target (100,50,10,20) gives centre (-0.875, -0.835) and scale
        /// (0.104, 0.092). Using z 1 in both divisors keeps z scale at 1 and z offset at 0.
        /// </summary>
        private void _renderQuad(Vector4 source, Vector4 target, Texture2D texture)
        {
            Renderer.Instance.FogOn = false;

            Vector4 uTexScaleOffset;

            uTexScaleOffset = source / new Vector4(texture.Width, texture.Height, texture.Width, texture.Height);

            Renderer.Instance.Shader.SetUniformValue(1, ref uTexScaleOffset);
            Vector3 sizeScreen = new Vector3(Renderer.Instance.DisplayWidth, Renderer.Instance.DisplayHeight, 0);
            Vector3 sizeScreenHalf = new Vector3(Renderer.Instance.DisplayWidth, Renderer.Instance.DisplayHeight, 1);
            Vector3 sizeRectangle = new Vector3(target.Z * 2 + target.X, target.W * 2 + target.Y, 0);
            Vector3 sizeRectangleHalf = new Vector3(target.X, target.Y, 1);
            Matrix4 modelMatrix = Matrix4.Translation((sizeRectangle - sizeScreen) / (sizeScreenHalf)) * Matrix4.Scale(sizeRectangleHalf / sizeScreenHalf);
            Renderer.Instance.Shader.SetUniformValue(0, ref modelMatrix);

            Renderer.Instance.Graphics.SetVertexBuffer(0, m_vertexBuffer);
            Renderer.Instance.Graphics.SetTexture(0, texture);
            // Draws the six indices, i.e. both triangles, with the texture and uniforms just set.
            Renderer.Instance.Graphics.DrawArrays(DrawMode.Triangles, 0, m_vertexBuffer.IndexCount);
        }
    }
}
