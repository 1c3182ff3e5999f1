/*
 * Defines two integer-backed values: OUTPUT as 0 and INPUT as 1.
 */
namespace RealSpace3DEditor
{
    public enum OPTIONS : int
    {
        OUTPUT = 0,
        INPUT = 1,
    }
}
