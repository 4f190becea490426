using System;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace DorteTia.ClientSetup.Helpers
{
    /// <summary>
    /// Lit le matériel du poste (WMI) pour en faire l'empreinte envoyée avec la clé de licence.
    /// </summary>
    internal static class HardwareInfoReaderHelper
    {
        private static Task<string> _hardwareInfo;

        /// <summary>
        /// Lance la lecture du matériel.
        /// </summary>
        public static Task<string> FetchHardwareInfoAsync() => _hardwareInfo = Task.Run(ReadHardwareInfo);

        /// <summary>
        /// Attend la lecture lancée au démarrage, ou la lance.
        /// </summary>
        public static Task<string> ReadHardwareInfoAsync() => _hardwareInfo ?? FetchHardwareInfoAsync();

        /// <summary>
        /// Empreinte stable du matériel : son SHA-256 en hexadécimal.
        /// </summary>
        public static string GetHash(string hardwareInfo)
        {
            using (var sha = SHA256.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(hardwareInfo))).Replace("-", "");
            }
        }

        private static string ReadHardwareInfo()
            => string.Join("|",
                ReadWmi("Win32_Processor", "ProcessorId"),
                ReadWmi("Win32_BaseBoard", "SerialNumber"),
                ReadWmi("Win32_BIOS", "SerialNumber"));

        private static string ReadWmi(string wmiClass, string property)
        {
            using (var searcher = new ManagementObjectSearcher($"SELECT {property} FROM {wmiClass}"))
            {
                return string.Join(",", searcher.Get().Cast<ManagementBaseObject>().Select(o => o[property]?.ToString().Trim()));
            }
        }
    }
}
