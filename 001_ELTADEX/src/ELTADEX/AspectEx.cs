/*
 * Names five scaling modes, including AspectFit, AspectFill, Fill and Uniform.
 */
namespace ELTADEX
{
    public enum AspectEx
    {
        AspectFit,
        AspectFill,
        Fill,
        Uniform,
        None,
    }
}
