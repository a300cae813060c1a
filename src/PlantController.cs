/*
 * Places a plant prop at a spawn position, drawn at 0.7 scale.
 */
namespace ActionCommander
{

    public class PlantController : PropController
    {
        public PlantController(Sce.PlayStation.Core.Vector2 spawnPosition)
            : base(spawnPosition, "Plant" )
        {
            m_scale = 0.7f;
        }
    }
}
