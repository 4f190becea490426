/*
 * Fills a mask with a string's characters: each substitute character takes the next input
 * character and other mask characters are copied. A blank or null input gives an empty string.
 */
using System.Text;

namespace DorteTia.ClientSetup.Tools.Extensions
{
    public static class StringExtensions
    {
        public static string Format(this string value, string mask, char substituteChar = '#')
        {
            var sb = new StringBuilder();

            var index = 0;
            if (!string.IsNullOrWhiteSpace(value))
            {
                foreach (var m in mask)
                {
                    if (m == substituteChar)
                    {
                        sb.Append(value[index]);
                        index++;
                    }
                    else
                        sb.Append(m);

                    // Stops right after the last input character, so trailing mask characters are
                    // dropped: "AB" with "##-##" gives "AB".
                    if (value.Length <= index)
                        break;
                }
            }

            return sb.ToString();
        }
    }
}
