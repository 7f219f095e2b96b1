/*
 * Declares two enums whose members take implicit values counting up from zero.
 */
namespace ZalmeRa
{
    public enum CurveLoopType
    {
        Constant,
        Cycle,
        CycleOffset,
        Oscillate,
        Linear
    }

    public enum CurveTangent
    {
        Flat,
        Linear,
        Smooth,
    }
}
