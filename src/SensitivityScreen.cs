/*
 * Settings screen for control sensitivity. A row of checkboxes shows the current level, and one
 * Empty-type button laid over them changes it, either by touch position or with gamepad Left and
 * Right. A Continue button ends the screen. The buttons are built once and registered with
 * ButtonManager in onEnter; the level itself lives in GlobalDataManager.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace ActionCommander
{
    public class SensitivityScreen : Screen
    {
        private static readonly int m_checkboxOffsetX = 3;
        private static readonly int m_checkboxY = 24;
        private static readonly int m_checkboxSpacing = 7;

        private ButtonManager.Button m_sensitivityButton;
        private ButtonManager.Button m_continueButton;

        public SensitivityScreen()
        {
            var w = ScreenManager.Instance.ButtonsTexture.Width;
            // h is the height of one texture row, matching how ButtonManager slices the strip, so
            // the hit box equals the drawn button.
            var h = ScreenManager.Instance.ButtonsTexture.Height / (ButtonManager.Instance.ButtonCount * 2);

            // The sensitivity button sits two rows, plus 2-unit gaps, below the spot under the
            // title. Continue sits 3 units above the bottom.
            var titleY = ScreenManager.Instance.ScreenHeight - ScreenManager.Instance.TitlesTexture.Height / ScreenManager.Instance.TitleCount - h - 3;

            m_sensitivityButton = new ButtonManager.Button(16, titleY - (h + 2) * 2, w, h, ButtonManager.ButtonType.Empty);
            m_sensitivityButton.Select += new ButtonManager.Button.OnSelected(onSensitivitySelected);
            m_sensitivityButton.LeftPress += new ButtonManager.Button.OnLeftPressed(onSensitivityLeftPressed);
            m_sensitivityButton.RightPress += new ButtonManager.Button.OnRightPressed(onSensitivityRightPressed);

            m_continueButton = new ButtonManager.Button(16, 3, w, h, ButtonManager.ButtonType.Continue);
            m_continueButton.Select += new ButtonManager.Button.OnSelected(onContinueSelected);
        }

        public override void onEnter()
        {
            ButtonManager.Instance.registerButton(m_sensitivityButton);
            ButtonManager.Instance.registerButton(m_continueButton);

            // After sorting, index 0 is the topmost button, which here is the sensitivity button.
            ButtonManager.Instance.GamepadSelection = 0;
        }

        public override void onLeave()
        {
        }

        public override void update(float deltaTime)
        {
        }

        public override void render()
        {
            ScreenManager.Instance.renderTitle(ScreenManager.TitleType.Sensitivity);

            // custom checkbox for each sensitivity level

            for (int i = 0; i < GlobalDataManager.m_sensitivityCount; i++)
            {
                // Boxes up to and including the current level are on, so the row reads as a bar:
                // level 2 lights boxes 0, 1 and 2.
                ScreenManager.Instance.renderCheckbox(i > GlobalDataManager.Instance.Sensitivity ? ScreenManager.CheckboxType.Off : ScreenManager.CheckboxType.On,
                                                      ScreenManager.Instance.UIStartX + m_checkboxOffsetX + m_checkboxSpacing * i, m_checkboxY);
            }
        }

        private void onSensitivitySelected()
        {
            // With no touch, the call came from gamepad Enter. ButtonManager cleared the highlight
            // before calling here, and resetting the selection to 0 lights this button again.
            if (TouchManager.Instance.TouchDataList.Count > 0)
            {
                // Maps the touch to a box: each box is 7 units wide, starting 3 units right of
                // UIStartX. Example: TouchX = UIStartX + 18 gives relX 15 and index 2. Integer
                // division truncates toward zero, so touches up to 6 units left of the first box
                // also pick index 0.
                int relX = ButtonManager.Instance.TouchX - (ScreenManager.Instance.UIStartX + m_checkboxOffsetX);
                int checkboxIndex = relX / m_checkboxSpacing;

                if (checkboxIndex >= 0 && checkboxIndex < GlobalDataManager.m_sensitivityCount)
                {
                    GlobalDataManager.Instance.Sensitivity = checkboxIndex;
                }
            }
            else
            {
                // reset the selection

                ButtonManager.Instance.GamepadSelection = 0;
            }
        }

        private void onSensitivityLeftPressed()
        {
            // Left and Right each step one level and stay within 0 to m_sensitivityCount - 1.
            int value = GlobalDataManager.Instance.Sensitivity - 1;

            if (value >= 0)
            {
                GlobalDataManager.Instance.Sensitivity = value;
            }
        }

        private void onSensitivityRightPressed()
        {
            int value = GlobalDataManager.Instance.Sensitivity + 1;

            if (value < GlobalDataManager.m_sensitivityCount)
            {
                GlobalDataManager.Instance.Sensitivity = value;
            }
        }

        private void onContinueSelected()
        {
            SoundManager.Instance.playEffect("MENU_Backward", false, 1.0f);

            ScreenManager.Instance.Result = ScreenManager.ResultType.Continue;
        }
    }
}
