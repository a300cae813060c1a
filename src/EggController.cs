/*
 * An egg prop that can be made to hatch. Hatch plays a positional hatch sound and starts the hatch
 * animation, and update advances it. Once the animation stops, a new EnemyControllerType7 is
 * spawned at the egg's position, registered with EnemyManager and started. While the animation
 * runs, render shows the hatch frames instead of the idle sprite.
 */
using Sce.PlayStation.Core;

namespace ActionCommander
{
    public class EggController : PropController
    {
        private SpriteAnimation m_hatchAnimation;
        private bool m_hatching;

        public EggController(Vector2 spawnPosition)
            : base(spawnPosition, "EggIdle")
        {
            m_hatchAnimation = new SpriteAnimation("EggHatch");
            m_hatching = false;

            m_scale = 0.7f;
        }

        /// <summary>
        /// Calls made while a hatch is running are ignored. After the enemy spawns, another call
        /// hatches the egg again.
        /// </summary>
        public void Hatch()
        {
            if (!m_hatching)
            {
                // The random value picks an index of this array, which assumes getValue's upper
                // bound is exclusive.
                var sfx = new string[] { "ENEMY_Egg_Hatch01", "ENEMY_Egg_Hatch01" };
                var source = SoundManager.Instance.playEffect(sfx[RandomManager.Instance.getValue(0, sfx.Length)], false, 1.0f);
                source.PositionalAttenuation = true;
                source.Position = base.Position;
                source.Volume = 0.25f;

                // rewind must come before start, because start does not reset the frame index.
                m_hatchAnimation.rewind();
                m_hatchAnimation.start();

                m_hatching = true;
            }
        }

        public override void update(float deltaTime)
        {
            base.update(deltaTime);

            if (m_hatching)
            {
                m_hatchAnimation.update(deltaTime);

                if (!m_hatchAnimation.Running)
                {
                    m_hatching = false;

                    EnemyController enemy = new EnemyControllerType7(this.Position, null);
                    EnemyManager.Instance.register(enemy);
                    enemy.start();
                }
            }
        }

        public override void render()
        {
            // A finished animation or an inactive egg falls back to the base idle render.
            if (m_hatchAnimation.Running && this.Active)
            {
                SpriteRenderer.Instance.render(this.Position, m_hatchAnimation.CurrentImageId, m_scale);
            }
            else
            {
                base.render();
            }
        }
    }
}
