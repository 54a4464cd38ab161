using System;
using System.IO;

namespace CyvaRex.Data
{
    /// <summary>
    /// Represents the originator of the log entry.
    /// </summary>
    [Serializable]
    public enum LogSource
    {
        /// <summary>
        /// Data Server Application
        /// </summary>
        Server,
        /// <summary>
        /// Graphical User Interface Application
        /// </summary>
        Desktop
    }

    /// <summary>
    /// Represents an endpoint for a log entry.
    /// </summary>
    [Serializable]
    public enum LogEndpoint
    {
        /// <summary>
        /// Writes log entries to the console of the application.
        /// </summary>
        Console = 0x01,
        /// <summary>
        /// Writes log entries to memory. Log entires are written as objects to memory.
        /// </summary>
        Memory = 0x02,
        /// <summary>
        /// Writes log entries to a log file.
        /// </summary>
        Disk = 0x04
    }

    /// <summary>
    /// Represents a type of log entry.
    /// </summary>
    [Serializable]
    public enum LogEntryType
    {
        /// <summary>
        /// Each entry type mirrors an enum in this namespace, which tells how to read the entry's
        /// value.
        /// </summary>
        Notification,
        Error,
        MachineStatus,
        DriveCommand,
        Operation,
        Drivers,
        SensorCondition,
        CommandStatus
    }

    /// <summary>
    /// Writes log entries to the console and to the file that the DefaultLogFile setting names.
    /// </summary>
    public class MachineLog
    {
        public static readonly MachineLog Log = new MachineLog();

        /// <summary>
        /// Writes one line: the time, LogEntryType.Error, the error and the message.
        /// </summary>
        public void AddError(Errors error, string Message = null)
        {
            string line = string.Join("\t", DateTime.Now.ToString("o"), LogEntryType.Error, error, Message);
            Console.WriteLine(line);
            File.AppendAllText(Properties.Settings.Default.DefaultLogFile, line + Environment.NewLine);
        }
    }
}
