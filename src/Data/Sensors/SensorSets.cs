namespace CyvaRex.Data.Sensors
{
}
