/*
 * Places a rod prop at a spawn position with the base scale.
 */
namespace ActionCommander
{

    public class RodController : PropController
    {
        public RodController(Sce.PlayStation.Core.Vector2 spawnPosition)
            : base(spawnPosition, "Rod" )
        {

        }
    }
}
