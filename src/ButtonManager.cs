/*
 * Draws the menu buttons and turns touch and gamepad input into their Select, LeftPress and
 * RightPress events. Screens build Button objects and hand them to the single ButtonManager
 * through registerButton. Each frame, update first runs each button's own touch check, then moves
 * a gamepad highlight through the button list, which is kept sorted top to bottom. render draws
 * each button from one texture strip. A static touch ID shared by all buttons lets only one button
 * hold a touch at a time, and Renderer and LocaleManager instances must exist before the manager
 * is built.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using System;
using System.Collections.Generic;

namespace ActionCommander
{
    public class ButtonManager
    {
        /// <summary>
        /// Each value's number also picks the button's pair of rows in the texture: renderButton
        /// uses row 2×value for the normal look and the next row for the highlighted look, so this
        /// order must match the texture.
        /// </summary>
        public enum ButtonType
        {
            Start = 0,
            Settings = 1,
            Continue = 2,
            NewGame = 3,
            Quit = 4,
            Music = 5,
            Sfx = 6,
            Help = 7,
            Credits = 8,
            Sensitivity = 9,
            Empty = 10,
            Back = 11,
            Yes = 12,
            No = 13
        }

        /// <summary>
        /// One rectangle in UI units, with X and Y measured from the bottom-left and turned into
        /// pixels by m_pixelScale, that raises events. It does nothing until it is registered,
        /// because only the manager's update calls its update.
        /// </summary>
        public class Button
        {
            public delegate void OnSelected();
            /// <summary>
            /// Raised by a touch released over the button while it is highlighted, or through
            /// DoSelect for the gamepad Enter key.
            /// </summary>
            public event OnSelected Select;

            public delegate void OnLeftPressed();
            /// <summary>
            /// Raised only through DoLeftPress, which the manager calls for gamepad Left when this
            /// button is the gamepad selection.
            /// </summary>
            public event OnLeftPressed LeftPress;

            public delegate void OnRightPressed();
            public event OnRightPressed RightPress;

            /// <summary>
            /// ID of the touch this button has captured, or -1 when free; it is set together with
            /// the shared m_activeTouchID.
            /// </summary>
            int touchId = -1;

            public int X;
            public int Y;
            public int W;
            public int H;

            public ButtonType Type;

            public bool Highlighted;

            public Button(int x, int y, int w, int h, ButtonType button)
            {
                x = ScreenManager.Instance.UIStartX;
                X = x;
                Y = y;
                W = w;
                H = h;
                Type = button;
            }

            public void update(float deltaTime)
            {
                // multiply button's rectangle with the pixel convert rate
                float x = this.X * m_pixelScale;
                float y = this.Y * m_pixelScale;
                float w = this.W * m_pixelScale;
                float h = this.H * m_pixelScale;

                // A touch that vanished without an Up was dropped by the safety reset; let go of it
                // too, so the button can be pressed again.
                if (touchId >= 0 && m_activeTouchID == -1)
                {
                    touchId = -1;
                    Highlighted = false;
                }

                // A captured touch is followed by its ID alone. Moving in or out of the rectangle
                // toggles the highlight, and lifting fires Select only if the finger was still
                // inside, so sliding off before release cancels the press.
                if (touchId >= 0)
                {
                    foreach (TouchData touchData in TouchManager.Instance.TouchDataList)
                    {
                        if (touchData.ID == touchId)
                        {
                            // Touch coordinates run from -0.5 to 0.5 around the centre. Adding 0.5
                            // and scaling gives pixels, and the Y flip makes pixel Y grow upward
                            // from the bottom edge to match button Y. Example: a touch at (0,
                            // 0.25) on a 960×544 display lands at (480, 136).
                            var pixelX = (touchData.X + 0.5f) * Renderer.Instance.DisplayWidth;
                            var pixelY = (1f - (touchData.Y + 0.5f)) * Renderer.Instance.DisplayHeight;

                            if (touchData.Status == TouchStatus.Move)
                            {
                                // Bounds are half-open: the left and bottom edges count as inside,
                                // the right and top edges do not.
                                if (pixelX >= x && pixelX < (x + w) && pixelY >= y && pixelY < (y + h))
                                {
                                    // The position is stored in UI units so a Select handler, such
                                    // as the sensitivity row, can tell where on the button the
                                    // finger was.
                                    ButtonManager.Instance.TouchX = (int)(pixelX / m_pixelScale);
                                    ButtonManager.Instance.TouchY = (int)(pixelY / m_pixelScale);

                                    if (!Highlighted)
                                    {
                                        SoundManager.Instance.playEffect("MENU_Highlight", false, 1.0f);
                                        Highlighted = true;
                                    }
                                }
                                else
                                {
                                    if (Highlighted)
                                    {
                                        Highlighted = false;
                                    }
                                }
                            }

                            if (touchData.Status == TouchStatus.Up)
                            {
                                // trigger the button itself

                                if (Highlighted)
                                {
                                    if (Select != null)
                                    {
                                        Select();
                                    }

                                    Highlighted = false;
                                }

                                // reset touch ID
                                touchId = -1;
                                // Clearing the shared ID frees every button to capture the next
                                // Down touch.
                                m_activeTouchID = -1;
                            }
                        }
                    }
                }
                else
                {
                    // Only one button may capture at a time. While another button holds
                    // m_activeTouchID, this button ignores new touches.
                    if (m_activeTouchID == -1)
                    {
                        // touch down and touch ID is not set yet, check if this button has been touched

                        foreach (TouchData touchData in TouchManager.Instance.TouchDataList)
                        {
                            // change to edge-top
                            var pixelX = (touchData.X + 0.5f) * Renderer.Instance.DisplayWidth;
                            var pixelY = (1f - (touchData.Y + 0.5f)) * Renderer.Instance.DisplayHeight;

                            if (touchData.Status == TouchStatus.Down)
                            {
                                if (pixelX >= x && pixelX < (x + w) && pixelY >= y && pixelY < (y + h))
                                {
                                    // Capture happens only on a Down event, so a finger that
                                    // slides onto the button later is not picked up.
                                    touchId = touchData.ID;
                                    m_activeTouchID = touchData.ID;

                                    // directly press the button

                                    SoundManager.Instance.playEffect("MENU_Highlight", false, 1.0f);
                                    Highlighted = true;

                                    ButtonManager.Instance.TouchX = (int)(pixelX / m_pixelScale);
                                    ButtonManager.Instance.TouchY = (int)(pixelY / m_pixelScale);

                                    // Stops at the first touch that hits, so one button captures
                                    // at most one touch.
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Fires Select without any touch check; the manager calls this for gamepad Enter. It
            /// does nothing if no handler is attached.
            /// </summary>
            public void DoSelect()
            {
                if (Select != null)
                {
                    Select();
                }
            }

            /// <summary>
            /// The highlight sound plays only when a handler is attached, so buttons with no left
            /// or right behaviour stay silent on those keys.
            /// </summary>
            public void DoLeftPress()
            {
                if (LeftPress != null)
                {
                    LeftPress();
                    SoundManager.Instance.playEffect("MENU_Highlight", false, 1.0f);
                }
            }

            public void DoRightPress()
            {
                if (RightPress != null)
                {
                    RightPress();
                    SoundManager.Instance.playEffect("MENU_Highlight", false, 1.0f);
                }
            }
        }

        private static readonly string m_buttonsTextureName = "AC_All_Buttons";
        /// <summary>
        /// renderButton splits the texture height into 2 × 14 rows from this number, one normal and
        /// one highlighted row per button type.
        /// </summary>
        private static readonly int m_buttonCount = 14;
        private static readonly int m_screenHeight = 68;
        /// <summary>
        /// UI space is 68 units tall, and this scale turns UI units into display pixels. Example:
        /// on a 544-pixel-high display each unit is 8 pixels, so a button at Y=3 starts 24 pixels
        /// above the bottom. It reads Renderer.Instance when the type is initialized.
        /// </summary>
        private static readonly float m_pixelScale = Renderer.Instance.DisplayHeight / (float)m_screenHeight;

        // the button pressed in this frame has to be released first to
        // press a new one

        private static int m_activeTouchID = -1;

        /// <summary>
        /// Set by the constructor, so the last ButtonManager built is the one Instance returns.
        /// </summary>
        private static ButtonManager ms_instance;
        public static ButtonManager Instance
        {
            get { return ms_instance; }
        }

        private List<Button> m_buttons = new List<Button>();

        private Texture2D m_buttonsTexture;
        private VertexBuffer m_vertexBuffer;

        /// <summary>
        /// Gamepad buttons from the last enabled update, used for edge detection so that a held key
        /// acts only once.
        /// </summary>
        private GamePadButtons m_prevFrameGamepadButtons;

        private bool m_enabled = true;
        /// <summary>
        /// When false, update and render do nothing, and the stored gamepad state is not refreshed.
        /// </summary>
        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        /// <summary>
        /// Last touch position over a captured button, in UI units, written by Button.update.
        /// </summary>
        public int TouchX { get; set; }
        public int TouchY { get; set; }

        /// <summary>
        /// Returns the fixed number of button types, not the number of registered buttons; screens
        /// use it to work out the height of one texture row.
        /// </summary>
        public int ButtonCount
        {
            get { return m_buttonCount; }
        }

        /// <summary>
        /// Turns on at the first press of any navigation key and off whenever a touch is present.
        /// The highlight follows m_gamepadSelection, an index into the sorted m_buttons, only while
        /// this is on.
        /// </summary>
        private bool m_gamepadActive = false;
        private int m_gamepadSelection = 0;

        public int GamepadSelection
        {
            get { return m_gamepadSelection; }
            // While the gamepad is active the highlight moves with the index; otherwise only the
            // index changes. An out-of-range value leaves no button highlighted.
            set
            {
                if (m_gamepadActive)
                {
                    setButtonHighlight(m_gamepadSelection, false);
                    m_gamepadSelection = value;
                    setButtonHighlight(m_gamepadSelection, true);
                }
                else
                {
                    m_gamepadSelection = value;
                }
            }
        }

        /// <summary>
        /// Sets itself as Instance, builds the one quad shared by every button draw, and loads the
        /// button texture.
        /// </summary>
        public ButtonManager()
        {
            ms_instance = this;

            // Initialize vertex buffer
            var vertices = new Vector3[] {
				new Vector3( 1.0f, 1.0f, 0.0f), // Top Right
				new Vector3(-1.0f, 1.0f, 0.0f), // Top Left
				new Vector3( 1.0f,-1.0f, 0.0f), // Bottom Right
				new Vector3(-1.0f,-1.0f, 0.0f), // Bottom Left
			};

            // V runs opposite to Y, so the texture's top row lands on the quad's top edge.
            var uv = new Vector2[] {
				new Vector2(1.0f, 0.0f), // Top Right
				new Vector2(0.0f, 0.0f), // Top Left
				new Vector2(1.0f, 1.0f), // Bottom Right
				new Vector2(0.0f, 1.0f), // Bottom Left
			};

            // Two triangles, (TR, TL, BR) and (TL, BL, BR), cover the quad.
            var indices = new ushort[] { 
				0, 1, 2,
				1, 3, 2,
			};

            m_vertexBuffer = new VertexBuffer(vertices.Length, indices.Length, VertexFormat.Float3, VertexFormat.Float2);
            m_vertexBuffer.SetVertices(0, vertices);
            m_vertexBuffer.SetVertices(1, uv);
            m_vertexBuffer.SetIndices(indices);

            // The texture name goes through the locale table, so each language can point to its
            // own image. With no entry, the key itself is used as the file name.
            m_buttonsTexture = new Texture2D("/Application/Resources/Textures/" + LocaleManager.Instance.getStringById(m_buttonsTextureName) + ".png", false);
            // Nearest filtering keeps the scaled-up texels hard-edged.
            m_buttonsTexture.SetFilter(TextureFilterMode.Nearest);
        }

        /// <summary>
        /// True only on the frame a key goes from up to down, compared against
        /// m_prevFrameGamepadButtons.
        /// </summary>
        private bool isButtonPressed(GamePadButtons currentGamepadButtons, GamePadButtons button)
        {
            return
                ((currentGamepadButtons & button) != 0) &&
                ((m_prevFrameGamepadButtons & button) == 0);
        }

        /// <summary>
        /// Ignores indexes outside the list, so callers with an empty list or an index of -1 need
        /// no check of their own.
        /// </summary>
        private void setButtonHighlight(int index, bool value)
        {
            var button = getButtonForIndex(index);

            if (button != null)
            {
                button.Highlighted = value;
            }
        }

        /// <summary>
        /// Sorts by descending Y. Because Y grows upward, index 0 is the topmost button and gamepad
        /// Down moves down the screen. Buttons with equal Y have no fixed order, since List.Sort is
        /// unstable.
        /// </summary>
        private int compareButton(Button a, Button b)
        {
            return b.Y - a.Y;
        }

        private Button getButtonForIndex(int index)
        {
            if (index >= 0 && index < m_buttons.Count)
            {
                return m_buttons[index];
            }
            else return null;
        }

        public void update(float deltaTime)
        {
            if (m_enabled)
            {
                foreach (var button in m_buttons)
                {
                    button.update(deltaTime);
                }

                // Safety reset: once no touches remain, the shared capture is dropped, and each
                // button lets go of it on its next update.
                if (m_activeTouchID >= 0)
                {
                    if (TouchManager.Instance.TouchDataList.Count == 0)
                    {
                        m_activeTouchID = -1;
                    }
                }

                var gamepadButtons = GamePad.GetData(0).Buttons;

                // Gamepad keys are read only while the screen is not being touched, so touch takes
                // priority.
                if (TouchManager.Instance.TouchDataList.Count == 0)
                {
                    if (m_gamepadActive)
                    {
                        if (isButtonPressed(gamepadButtons, GamePadButtons.Down))
                        {
                            setButtonHighlight(m_gamepadSelection, false);
                            // Down steps forward and wraps around; for example, with 3 buttons,
                            // index 2 goes to 0.
                            m_gamepadSelection++;

                            if (m_gamepadSelection >= m_buttons.Count) m_gamepadSelection = 0;
                            setButtonHighlight(m_gamepadSelection, true);

                            if (m_buttons.Count > 1)
                            {
                                SoundManager.Instance.playEffect("MENU_Highlight", false, 1.0f);
                            }
                        }
                        else if (isButtonPressed(gamepadButtons, GamePadButtons.Up))
                        {
                            setButtonHighlight(m_gamepadSelection, false);
                            m_gamepadSelection--;

                            // Up wraps from 0 to the last index. With an empty list the index
                            // becomes -1, which setButtonHighlight ignores.
                            if (m_gamepadSelection < 0) m_gamepadSelection = m_buttons.Count - 1;
                            setButtonHighlight(m_gamepadSelection, true);

                            if (m_buttons.Count > 1)
                            {
                                SoundManager.Instance.playEffect("MENU_Highlight", false, 1.0f);
                            }
                        }
                        else if (isButtonPressed(gamepadButtons, GamePadButtons.Enter))
                        {
                            var button = getButtonForIndex(m_gamepadSelection);

                            if (button != null)
                            {
                                // The highlight is cleared before Select, so a handler that
                                // changes screens leaves no lit button; a handler may light one
                                // again through GamepadSelection.
                                button.Highlighted = false;
                                button.DoSelect();

                                SoundManager.Instance.playEffect("MENU_Highlight", false, 1.0f);
                            }
                        }
                        else if (isButtonPressed(gamepadButtons, GamePadButtons.Left))
                        {
                            var button = getButtonForIndex(m_gamepadSelection);

                            if (button != null)
                            {
                                button.DoLeftPress();
                            }
                        }
                        else if (isButtonPressed(gamepadButtons, GamePadButtons.Right))
                        {
                            var button = getButtonForIndex(m_gamepadSelection);

                            if (button != null)
                            {
                                button.DoRightPress();
                            }
                        }
                    }
                    else
                    {
                        // Check if active by combined check of all
                        // usable gamepad buttons

                        if (isButtonPressed(gamepadButtons, GamePadButtons.Up) ||
                            isButtonPressed(gamepadButtons, GamePadButtons.Down) ||
                            isButtonPressed(gamepadButtons, GamePadButtons.Left) ||
                            isButtonPressed(gamepadButtons, GamePadButtons.Right) ||
                            isButtonPressed(gamepadButtons, GamePadButtons.Enter))
                        {
                            // The first key press only switches gamepad mode on and lights a
                            // button; it does not also move the highlight or select anything.
                            m_gamepadActive = true;

                            // Resets an index left over from a screen with a different number of
                            // buttons.
                            if (m_gamepadSelection < 0 || m_gamepadSelection >= m_buttons.Count)
                            {
                                m_gamepadSelection = 0;
                            }

                            if (m_buttons.Count > 0) 
                            {
                                setButtonHighlight(m_gamepadSelection, true);

                                SoundManager.Instance.playEffect("MENU_Highlight", false, 1.0f);
                            }
                        }
                    }
                }
                else
                {
                    // Any touch hands control back to touch input and removes the gamepad
                    // highlight.
                    if (m_gamepadActive)
                    {
                        m_gamepadActive = false;
                        setButtonHighlight(m_gamepadSelection, false);
                    }
                }

                // remember the last frame states to avoid continuous
                // key pressing

                m_prevFrameGamepadButtons = gamepadButtons;
            }
        }

        public void render()
        {
            if (m_enabled)
            {
                foreach (var button in m_buttons)
                {
                    renderButton(button);
                }
            }
        }

        /// <summary>
        /// Re-sorting on each add keeps the gamepad order top to bottom no matter the registration
        /// order. Adding the same button twice lists it twice.
        /// </summary>
        public void registerButton(Button button)
        {
            m_buttons.Add(button);

            // sort to assure correct order for gamepad interaction

            m_buttons.Sort(compareButton);
        }

        public void unregisterButton(Button button)
        {
            m_buttons.Remove(button);

            // sort to assure correct order for gamepad interaction

            m_buttons.Sort(compareButton);
        }

        /// <summary>
        /// Highlights are cleared first so buttons reused by a later screen start unlit.
        /// m_gamepadSelection is not reset here.
        /// </summary>
        public void unregisterAllButtons()
        {
            foreach (var button in m_buttons)
            {
                button.Highlighted = false;
            }

            m_buttons.Clear();
        }

        /// <summary>
        /// Each type owns two rows of the texture, with the highlighted look just after the normal
        /// one. Example: a 560-pixel-high texture gives rows of 560 / 28 = 20 pixels, so a
        /// highlighted Continue (2) starts at 20 × 5 = 100.
        /// </summary>
        private void renderButton(Button button)
        {
            var x = button.X;
            var y = button.Y;
            var type = button.Type;
            var highlighted = button.Highlighted;

            var vOffset = (m_buttonsTexture.Height / (m_buttonCount * 2)) * ((int)type * 2 + (highlighted ? 1 : 0));
            var vSpan = (m_buttonsTexture.Height / (m_buttonCount * 2));

            renderSprite(m_buttonsTexture, x, y, 0, vOffset, m_buttonsTexture.Width, vSpan);
        }

        /// <summary>
        /// Spans of zero or less mean the whole texture. The drawn height is the source height
        /// times m_pixelScale, and the width keeps the source aspect ratio. Example: a 256×20 row
        /// at scale 8 draws 1024×160 pixels.
        /// </summary>
        private void renderSprite(Texture2D texture, int x, int y, int uOffset = 0, int vOffset = 0, int uSpan = -1, int vSpan = -1)
        {
            if (uSpan <= 0)
            {
                uSpan = texture.Width;
            }
            if (vSpan <= 0)
            {
                vSpan = texture.Height;
            }

            var targetHeight = vSpan * m_pixelScale;
            var aspectRatio = (float)uSpan / vSpan;

            renderQuad(new Vector4(uSpan, vSpan, uOffset, vOffset), new Vector4(aspectRatio * targetHeight, targetHeight, x * m_pixelScale, y * m_pixelScale), texture);
        }

        /// <summary>
        /// source holds (uSpan, vSpan, uOffset, vOffset) in texels, and target holds (width,
        /// height, x, y) in pixels from the bottom-left. Dividing source by the texture size gives
        /// the UV scale and offset for shader uniform 1.
        /// </summary>
        public void renderQuad(Vector4 source, Vector4 target, Texture2D texture)
        {
            Renderer.Instance.FogOn = false;

            var uvScaleOffset = source / new Vector4(texture.Width, texture.Height, texture.Width, texture.Height);
            Renderer.Instance.Shader.SetUniformValue(1, ref uvScaleOffset);

            var displaySizeOffset = new Vector3(Renderer.Instance.DisplayWidth, Renderer.Instance.DisplayHeight, 0.0f);
            var displaySizeSpan = new Vector3(Renderer.Instance.DisplayWidth, Renderer.Instance.DisplayHeight, 1.0f);

            // The unit quad spans -1..1, so scaling by width/displayWidth and centring it at (2x +
            // w)/displayWidth - 1 puts its left edge at pixel x; y works the same way. Example:
            // x=0 and w=160 on a 960-wide display give a centre at -0.833 and a left edge at -1.
            var positionPixelOffset = new Vector3(target.Z * 2 + target.X, target.W * 2 + target.Y, 0.0f);

            var scalePixelSpan = new Vector3(target.X, target.Y, 1.0f);

            var transformMatrix =
                    Matrix4.Translation((positionPixelOffset - displaySizeOffset) / displaySizeSpan) *
                    Matrix4.Scale(scalePixelSpan / displaySizeSpan);

            Renderer.Instance.Shader.SetUniformValue(0, ref transformMatrix);

            Renderer.Instance.Graphics.SetVertexBuffer(0, m_vertexBuffer);
            Renderer.Instance.Graphics.SetTexture(0, texture);
            Renderer.Instance.Graphics.DrawArrays(DrawMode.Triangles, 0, m_vertexBuffer.IndexCount);
        } 
    }
}
