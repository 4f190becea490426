using System.Windows;

namespace DorteTia.ClientSetup.Tools.Converters
{
    /// <summary>
    /// Convertisseur booléen en <see cref="Visibility"/>
    /// </summary>
    public sealed class BooleanToVisibilityConverter : BooleanConverter<Visibility>
    {
        /// <summary>
        /// Constructeur
        /// </summary>
        public BooleanToVisibilityConverter() : base(Visibility.Visible, Visibility.Collapsed, Visibility.Collapsed) { }
    }
}
