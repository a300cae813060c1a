/*
 * Places a pilon prop at a spawn position, drawn at half scale.
 */
namespace ActionCommander
{

    public class PilonController : PropController
    {
        public PilonController(Sce.PlayStation.Core.Vector2 spawnPosition)
            : base(spawnPosition, "Pilon" )
        {
            m_scale = 0.5f;
        }
    }
}
