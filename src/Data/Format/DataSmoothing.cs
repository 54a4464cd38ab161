/*
 * Chooses between two smoothing methods: window average or exponential.
 */
namespace CyvaRex.Data.Format
{
    public enum DataSmoothing
    {
        WindowAverage,
        Exponential
    }
}
