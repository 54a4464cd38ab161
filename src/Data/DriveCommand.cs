/*
 * Names seven drive actions: drive, halt, set and return home, clamp, calibrate, set limit.
 */
namespace CyvaRex.Data
{
    public enum DriveCommand
{
    Drive,
    Halt,
    SetHome,
    ReturnHome,
    Clamp,
    Calibrate,
    SetLimit
}
}
