/*
 * Places a start prop at a spawn position, drawn at 0.7 scale.
 */
namespace ActionCommander
{

    public class StartController : PropController
    {
        public StartController(Sce.PlayStation.Core.Vector2 spawnPosition)
            : base(spawnPosition, "Start")
        {
            m_scale = 0.7f;
        }
    }
}
