/*
 * Names which sensor group and stage a condition reads, such as raw or tared-scaled.
 */
namespace CyvaRex.Data
{
    public enum SensorConditionType
    {
        AnalogRaw,
        AnalogScaled,
        AnalogTaredScaled,
        Digital,
        VirtualRaw,
        VirtualScaled,
        VirtualTaredScaled
    }
}
