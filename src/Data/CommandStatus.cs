/*
 * Lists a command's outcomes: waiting, complete, paused, or one of four halt kinds.
 */
namespace CyvaRex.Data
{
    public enum CommandStatus
    {
        Waiting,
        Complete,
        Paused,
        HaltError,
        HaltScriptError,
        HaltFatalError,
        HaltInvalidParameter
    }
}
