/*
 * Appends timestamped lines to log.txt in the current working directory, but only after UseLogger
 * has been called; until then both Log overloads return without writing. Each line holds the ISO
 * 8601 local time, the caller's file path, the member name and the message, separated by colons.
 * The compiler fills in the caller details. Write errors are swallowed, so logging never throws to
 * the caller.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
namespace PriraRa.Installer.Services
{
    /// <summary>
    /// Basic file logger.
    /// </summary>
    class Logger
    {
        private const string LogFilePath = "log.txt";
        private static bool IsEnabled { get; set; }

        public static void UseLogger() => IsEnabled = true;

        public static void Log(string message,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string file = "")
        {
            if ( !IsEnabled )
                return;

            WriteFile(message, memberName, file);
        }

        private static void WriteFile(string message, string memberName, string file)
        {
            try
            {
                File.AppendAllText(LogFilePath,
                    $"{DateTime.Now:O}:{file}:{memberName}:{message}\r\n");
            }
            catch { }
        }

        public static void Log(Exception ex,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string file = "")
        {
            if ( !IsEnabled )
                return;

            // Appends the inner exception and its own inner exception, at most two levels, each on
            // a new line; a null level adds nothing.
            var message = ex.ToString() + ( ex.InnerException != null ? "\r\n" + ex.InnerException : "" );
            message += ( ex.InnerException?.InnerException != null ? "\r\n" + ex.InnerException.InnerException : "" );

            WriteFile(message, memberName, file);
        }
    }
}
