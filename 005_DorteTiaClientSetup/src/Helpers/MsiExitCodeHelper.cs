/*
 * Turns a Windows Installer exit code into a French message for the user, using a fixed table of
 * known codes and a generic sentence for any other code.
 */
using System.Collections.Generic;

namespace DorteTia.ClientSetup.Helpers
{
    /// <summary>
    /// Messages des codes de sortie de Windows Installer.
    /// </summary>
    internal static class MsiExitCodeHelper
    {
        private static readonly Dictionary<int, string> _messages = new Dictionary<int, string>
        {
            { 1601, "Le service Windows Installer est inaccessible." },
            { 1602, "L'installation a été annulée par l'utilisateur." },
            { 1603, "Une erreur irrécupérable s'est produite pendant l'installation." },
            { 1618, "Une autre installation est déjà en cours." },
            { 1619, "Le paquet d'installation n'a pas pu être ouvert." },
            { 1620, "Le paquet d'installation n'est pas valide." },
            { 1625, "L'installation est interdite par une stratégie système." },
            { 1633, "Ce paquet d'installation n'est pas pris en charge par ce processeur." },
            { 1638, "Une autre version de ce produit est déjà installée." },
            { 1639, "La ligne de commande n'est pas valide." },
            { 3010, "Un redémarrage est nécessaire pour terminer l'installation." }
        };

        /// <summary>
        /// A known code gets its message with the code appended, so 1618 gives "Une autre
        /// installation est déjà en cours. (code 1618)". A code missing from the table, such as 1
        /// or 0, gives the generic sentence carrying that number.
        /// </summary>
        public static string GetErrorMessageFromCode(int code)
            => _messages.TryGetValue(code, out var message)
                ? $"{message} (code {code})"
                : $"Le programme d'installation s'est terminé avec le code {code}.";
    }
}
