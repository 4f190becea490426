using System;
using System.Collections.Generic;
using System.IO;

namespace DorteTia.Toolkit.Logger
{
    /// <summary>
    /// Cette classe permet de générer un fichier Log
    /// </summary>
    public class LogHelper : MarshalByRefObject
    {
        /// <summary>
        /// Répertoire donnant le nom de l'application cible
        /// </summary>
        private const string DirectoryCompanyName = "Welnetix";

        /// <summary>
        /// Répertoire donnant le nom du répertoire Log de l'application cible
        /// </summary>
        private const string DirectoryLogsName = "Logs";

        /// <summary>
        /// Liste des chemins des fichiers de logs
        /// </summary>
        private static Dictionary<string, string> _logFilePaths;

        /// <summary>
        /// Enumeration de niveau de log
        /// </summary>
        public enum Level
        {
            /// <summary>
            /// Message lambda
            /// </summary>
            Message,

            /// <summary>
            /// Avertissement
            /// </summary>
            Warning,

            /// <summary>
            /// Message d'erreur
            /// </summary>
            Critical
        }

        /// <summary>
        /// Verou vissant à ne pas accéder aux écritures de la ressources depuis plusieurs sections critiques
        /// </summary>
        private static readonly object _lock;

        /// <summary>
        /// Constructeur statique
        /// </summary>
        static LogHelper()
        {
            // Both fields are set here before any static method runs, so every public method can
            // lock on _lock and use the dictionary.
            _lock = new object();
            _logFilePaths = new Dictionary<string, string>();
        }

        /// <summary>
        /// Méthode d'insertion ou de modification de l'un des chemins de journalisation par Tag
        /// </summary>
        /// <param name="identifier">Identifiant du journal</param>
        /// <param name="name">Chemin du fichier de log</param>
        public static void RegisterLog(string identifier, string name)
        {
            lock (_lock)
            {
                try
                {
                    // This exception and any other failure in this block are caught below, so a
                    // failed registration is silent and leaves the dictionary unchanged.
                    if (identifier == null) throw new ArgumentNullException("identifier", "la clé de journal doit être initialisée");

                    var directory = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                        DirectoryCompanyName,
                        DirectoryLogsName);

                    // A null name becomes an empty file name, so the stored path is the Logs
                    // directory itself.
                    var path = name ?? "";
                    if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);
                    var logPath = Path.Combine(directory, path);

                    // The first registration of a key is kept even with an empty name; only a
                    // re-registration rejects an empty name.
                    if (!_logFilePaths.ContainsKey(identifier))
                        _logFilePaths.Add(identifier, logPath);
                    else
                    {
                        // An empty name on an existing key throws, so the earlier path stays; a
                        // null name still replaces it.
                        if (name == string.Empty) throw new Exception("Clé de journal intedite");
                        _logFilePaths[identifier] = logPath;
                    }
                }
                catch (Exception) {/*Echappement de l'erreur*/}
            }

        }
        /// <summary>
        /// Création d'un message dans le log
        /// </summary>
        /// <param name="msg">Message à logger</param>
        /// <param name="level">Niveau de log</param>
        public static void Log(string msg, Level level = Level.Message, string logKey = "")
        {
            // All writes share the static lock, so lines from different threads are appended whole
            // and in turn within this process.
            lock (_lock)
            {
                try
                {
                    WriteMessageIntoLogFile(msg, level, logKey);
                }
                catch (Exception)
                {/*Echappement de l'erreur*/}
            }
        }

        /// <summary>
        /// Ecriture d'exception dans les logs
        /// </summary>
        /// <param name="ex">Exception</param>
        /// <param name="logKey">LOg key</param>
        /// <param name="writeStackTrace">Ecriture de la stack</param>
        public static void LogError(Exception ex, string logKey = "", bool writeStackTrace = true)
        {
            lock (_lock)
            {
                try
                {
                    var messageToWrite = string.Empty;
                    // Walks the InnerException chain, so the outer message comes first and each
                    // inner message and stack trace follows on its own lines.
                    while (ex != null)
                    {
                        // Skips the separator before the first text, so the entry does not start
                        // with an empty line.
                        if (!string.IsNullOrWhiteSpace(messageToWrite)) messageToWrite += "\r\n";
                        messageToWrite += ex.Message;
                        if (writeStackTrace && !string.IsNullOrWhiteSpace(ex.StackTrace))
                        {
                            if (!string.IsNullOrWhiteSpace(messageToWrite)) messageToWrite += "\r\n";
                            messageToWrite += ex.StackTrace;
                        }
                        ex = ex.InnerException;
                    }
                    // Exceptions are always logged at Critical, whatever their type.
                    WriteMessageIntoLogFile(messageToWrite, Level.Critical, logKey);
                }
                catch (Exception)
                {/*Echappement de l'erreur*/}
            }
        }

        /// <summary>
        /// Méthode interne permettant l'écriture dans le journal
        /// </summary>
        /// <param name="msg">Message à écrire</param>
        /// <param name="level">Niveau du journal</param>
        private static void WriteMessageIntoLogFile(string msg, Level level, string logName)
        {
            try
            {
                string path = string.Empty;

                // A registered path gets a daily suffix, e.g. "ocr" on 3 March 2024 gives
                // "ocr-20240303.log"; one file per key per day.
                if (_logFilePaths.ContainsKey(logName)) path = _logFilePaths[logName] + "-" + DateTime.Now.ToString("yyyyMMdd") + ".log";
                else
                {
                    path = GetDefaultLogFilePath();
                    // Only the fallback path creates its directory here; registered paths rely on
                    // the directory created in RegisterLog.
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                }

                // Uses the current culture's date format, so the timestamp layout varies by
                // machine settings.
                var date = DateTime.Now.ToString();
                // Example: "[Warning]\t<date> : text" followed by a newline; the level prints by
                // its enum name.
                var outputLine = string.Format("[{0}]\t{1} : {2}{3}", level, date, msg, Environment.NewLine);
                File.AppendAllText(path, outputLine);
            }
            catch (Exception)
            {
                /*Echappement de l'erreur*/
            }
        }

        /// <summary>
        /// Méthode interne permettant de récuperer le chemin de journalisation par défaut
        /// </summary>
        /// <returns>Chemin de journalisation</returns>
        private static string GetDefaultLogFilePath()
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                DirectoryCompanyName,
                DirectoryLogsName,
                $"Unknown-{DateTime.Now.ToString("yyyyMMdd")}.log");
        }

    }
}
