/*
 * Copies a resource embedded in the running assembly to a file on disk, named after the short
 * resource name inside the target folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace DorteTia.ServerSetup.Helpers
{
	internal static class ResourceHelper
	{
		/// <summary>
        /// Sauvegarde la ressource donnée au chemin donné.
        /// </summary>
        /// <param name="resourceName">Resource name</param>
        /// <param name="path">Path</param>
        /// <returns>Task</returns>
		public static async Task SaveResourceToDisk(string resourceName, string path)
		{
			// The file path is built from the short name before resourceName is replaced by the
			// full manifest name. Single throws when no manifest name, or more than one, ends with
			// it.
			path = Path.Combine(path, resourceName);
			resourceName = Assembly.GetExecutingAssembly().GetManifestResourceNames().Single(str => str.EndsWith(resourceName));
			using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
				using (FileStream file = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
					await stream.CopyToAsync(file);
		}
    }
}
