// Stand-in for the PlayStation Mobile SDK: nothing here is called; the type only makes the namespace exist.
namespace Sce.PlayStation.Core.Imaging
{
    public class Image
    {
    }
}
