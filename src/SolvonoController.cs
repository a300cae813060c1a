/*
 * Places a Solvono prop at a spawn position, drawn at 0.7 scale.
 */
namespace ActionCommander
{

    public class SolvonoController : PropController
    {
        public SolvonoController(Sce.PlayStation.Core.Vector2 spawnPosition)
            : base(spawnPosition, "Solvono" )
        {
            m_scale = 0.7f;
        }
    }
}
