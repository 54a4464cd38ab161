/*
 * Lists six test kinds, from constant and rising-load marks to Erichsen.
 */
namespace CyvaRex
{
    public enum TestType
    {
        ConstantMark,
        RisingLoadMark,
        Reciprocation,
        PunctureMark,
        Indentation,
        Erichsen
    }
}
