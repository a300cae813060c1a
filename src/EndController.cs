/*
 * Places an end prop at a spawn position, drawn at 0.7 scale.
 */
namespace ActionCommander
{

    public class EndController : PropController
    {
        public EndController(Sce.PlayStation.Core.Vector2 spawnPosition)
            : base(spawnPosition, "End")
        {
            m_scale = 0.7f;
        }
    }
}
