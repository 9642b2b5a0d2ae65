using System;
using System.Runtime.CompilerServices;
using Sharelink.Data.Abstractions.Enums;

namespace Sharelink.Plugin.Abstractions.Utility
{
    /// <summary>
    /// The app's debug log. The caller's member, file and line are filled in by the compiler.
    /// </summary>
    public interface ILogger : IDisposable
    {
        void Error(Exception e, [CallerMemberName] string memberName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0);

        void Error(string message, [CallerMemberName] string memberName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0);

        void Trace(LogLevel lvl, string message, [CallerMemberName] string memberName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0);

        void SetWritingLogFileEnabled(bool isWritingLogFileEnabled);

        /// <summary>
        /// Packs the log files and hands them to the user's mail app.
        /// </summary>
        void SendLogZipArchive();
    }
}
