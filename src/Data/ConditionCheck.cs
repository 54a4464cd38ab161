/*
 * Names the three comparisons a condition can make: greater, less or equivalent.
 */
namespace CyvaRex.Data
{
    public enum ConditionCheck
    {
        Greater,
        Less,
        Equivalent
    }
}
