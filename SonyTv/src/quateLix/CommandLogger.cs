/*
 * Logs a command failure to the Crestron error log as "app: command: message".
 */
using Crestron.SimplSharp;

namespace quateLix
{
    public static class CommandLogger
    {
        public static void LogError(string appName, string command, string message)
        {
            ErrorLog.Error($"{appName}: {command}: {message}");
        }
    }
}
