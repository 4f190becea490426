// Stand-in for the desktop application that the launcher starts (not part of this code): prints the
// arguments it got, one a line, and appends them to DorteTiaDesktop.args beside itself.
using System;
using System.IO;

namespace DorteTiaDesktop
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            foreach (var arg in args)
                Console.WriteLine(arg);
            var argsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DorteTiaDesktop.args");
            File.AppendAllLines(argsFile, args);
        }
    }
}
