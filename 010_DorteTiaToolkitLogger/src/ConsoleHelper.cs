using System;
using System.Collections.Concurrent;
using System.Threading;

namespace DorteTia.Toolkit.Logger
{
    /// <summary>
    /// Helper permettant la gestion de la console
    /// </summary>
    public static class ConsoleHelper
    {
        /// <summary>
        /// File d'entrées de console à afficher
        /// </summary>
        private static ConcurrentQueue<ConsoleInput> _entries = new ConcurrentQueue<ConsoleInput>();

        /// <summary>
        /// Timer permettant la planification de l'affichage en console
        /// </summary>
        private static Timer _timer = new Timer(new TimerCallback(OnUpdateConsole), null, Timeout.Infinite, Timeout.Infinite);

        /// <summary>
        /// Enumeration de sévérité des entrées de console
        /// </summary>
        public enum ConsoleInputSeverity
        {
            /// <summary>
            /// Information
            /// </summary>
            Info,

            /// <summary>
            /// Avertissement
            /// </summary>
            Warning,

            /// <summary>
            /// Erreur
            /// </summary>
            Error
        }

        /// <summary>
        /// Représente une entrée de console
        /// </summary>
        private class ConsoleInput
        {
            /// <summary>
            /// Message rattahé à l'entrée
            /// </summary>
            public string Message { get; set; }

            /// <summary>
            /// Sévérité de l'entrée de console
            /// </summary>
            public ConsoleInputSeverity Severity { get; set; } 
        }

        /// <summary>
        /// Méthode d'écriture dans la console
        /// </summary>
        /// <param name="message">Message à afficher</param>
        /// <param name="severity">Sévérité de l'information</param>
        public static void Write(string message, ConsoleInputSeverity severity = ConsoleInputSeverity.Info)
        {
            // Each call adds to a FIFO queue, so messages print in call order, one per entry.
            _entries.Enqueue(new ConsoleInput { Message = message, Severity = severity });
            // Rearms the one-shot timer on every call, so output waits until one second passes
            // with no new Write; a steady stream keeps deferring it.
            _timer.Change(1000, -1);
        }

        /// <summary>
        /// Méthode d'écriture en console
        /// La méthode est déclenchée par le timer static
        /// </summary>
        /// <param name="state"></param>
        private static void OnUpdateConsole(object state)
        {
            // Disarms the timer before draining so it does not fire again while the queue empties;
            // a later Write arms it again.
            _timer.Change(-1, -1);
            while (_entries.TryDequeue(out var input))
            {
                var msgToWrite = "";
                // Write always enqueues a non-null entry, so this only ends the drain early if a
                // null ever gets into the queue.
                if (input == null) break;

                // A severity outside the three cases adds no prefix and leaves the previous colour
                // in place.
                switch (input.Severity)
                {
                    case ConsoleInputSeverity.Info:
                        msgToWrite += "INFOS : ";
                        Console.ForegroundColor = ConsoleColor.Cyan;
                        break;
                    case ConsoleInputSeverity.Warning:
                        msgToWrite += "WARNING : ";
                        Console.ForegroundColor = ConsoleColor.Yellow;
                        break;
                    case ConsoleInputSeverity.Error:
                        msgToWrite += "ERROR : ";
                        Console.ForegroundColor = ConsoleColor.Red;
                        break;
                }

                msgToWrite += input.Message;

                Console.WriteLine(msgToWrite);
                // Resets to white after each line, so later console output does not keep the
                // severity colour.
                Console.ForegroundColor = ConsoleColor.White;
            }
        }
    }
}
