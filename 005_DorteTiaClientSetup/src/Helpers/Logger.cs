using DorteTia.Toolkit.Logger;
using System;

namespace DorteTia.ClientSetup.Helpers
{
    /// <summary>
    /// Journal du setup : DorteTia.ClientSetup-[date].log, écrit par <see cref="LogHelper"/>.
    /// </summary>
    internal static class Logger
    {
        private const string LogKey = "ClientSetup";
        private const string LogName = "DorteTia.ClientSetup";

        /// <summary>
        /// Niveau de log, de même valeur que celui de <see cref="LogHelper"/>.
        /// </summary>
        public enum Level
        {
            Message,
            Warning,
            Critical
        }

        static Logger()
        {
            Resume();
        }

        /// <summary>
        /// Enregistre à nouveau le journal du setup, ce qui recrée le dossier des journaux s'il a disparu.
        /// </summary>
        public static void Resume() => LogHelper.RegisterLog(LogKey, LogName);

        public static void Log(string message, Level level) => LogHelper.Log(message, (LogHelper.Level)level, LogKey);

        /// <summary>
        /// Écrit le message donné, puis l'exception et ses exceptions internes.
        /// </summary>
        public static void LogError(Exception exception, string message = null, bool writeStackTrace = true)
        {
            if (message != null)
            {
                Log(message, Level.Critical);
            }
            LogHelper.LogError(exception, LogKey, writeStackTrace);
        }
    }
}
