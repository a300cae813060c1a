/*
 * Shows a yes/no confirmation under a given title, with a localized "are you sure" image centered
 * near the top. The constructor loads the image and builds both buttons, and onEnter registers
 * them with ButtonManager. Each button callback plays a sound and writes the choice to
 * ScreenManager.Result. Because update does nothing, the screen never leaves by itself and only
 * reports the choice.
 */
namespace ActionCommander
{

    public class ConfirmScreen : Screen
    {
        private static readonly string m_areYouSureTextureName = "AC_Text_Sure";

        private ButtonManager.Button m_yesButton;
        private ButtonManager.Button m_noButton;

        private Sce.PlayStation.Core.Graphics.Texture2D m_areYouSureTexture;

        private ScreenManager.TitleType m_title;
        

        public ConfirmScreen(ScreenManager.TitleType title)
        {
            m_title = title;

            int width = ScreenManager.Instance.ButtonsTexture.Width;
            // The button sheet is split into ButtonCount * 2 rows of equal height, so a
            // 320-pixel-high sheet with 4 buttons gives 40-pixel-high buttons.
            int height = ScreenManager.Instance.ButtonsTexture.Height / (ButtonManager.Instance.ButtonCount * 2);

            // Load Texture
            m_areYouSureTexture = new Sce.PlayStation.Core.Graphics.Texture2D("/Application/Resources/Textures/" + LocaleManager.Instance.getStringById(m_areYouSureTextureName) + ".png", false);
            m_areYouSureTexture.SetFilter(Sce.PlayStation.Core.Graphics.TextureFilterMode.Nearest);           

            // Create Buttons
            m_yesButton = new ButtonManager.Button(16, 23, width, height, ButtonManager.ButtonType.Yes);
            m_yesButton.Select += onYesSelected;

            m_noButton = new ButtonManager.Button(16, 3, width, height, ButtonManager.ButtonType.No);
            m_noButton.Select += onNoSelected;
        }

        public override void onEnter()
        {
            ButtonManager.Instance.registerButton(m_yesButton);
            ButtonManager.Instance.registerButton(m_noButton);
            ButtonManager.Instance.GamepadSelection = 1;
        }

        public override void onLeave()
        { }

        public override void update(float deltaTime)
        { }

        public override void render()
        {
            ScreenManager.Instance.renderTitle(m_title);

            // Shifting right by one halves the spare width, which centers the image; a 960-wide
            // screen and a 400-wide image give x = 280.
            int x = (ScreenManager.Instance.ScreenWidth - m_areYouSureTexture.Width) >> 1;
            int y = 45;

            ScreenManager.Instance.renderSprite(m_areYouSureTexture, x, y, 0, 0, -1, -1);
        }

        private void onYesSelected()
        {
            SoundManager.Instance.playEffect("MENU_Forward", false);
            ScreenManager.Instance.Result = ScreenManager.ResultType.Yes;
        }

        private void onNoSelected()
        {
            SoundManager.Instance.playEffect("MENU_Backward", false);
            ScreenManager.Instance.Result = ScreenManager.ResultType.No;
        }
    }
}
