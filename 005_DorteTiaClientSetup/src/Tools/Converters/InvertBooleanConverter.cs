using System;
using System.Globalization;
using System.Windows.Data;

namespace DorteTia.ClientSetup.Tools.Converters
{
    /// <summary>
    /// Représente un convertisseur de <see cref="bool"/>
    /// </summary>
    public class InvertBooleanConverter : IValueConverter
    {
        #region Implement IValueConverter

        /// <summary>
        /// Convertit un <see cref="bool"/> en son inverse
        /// </summary>
        /// <param name="value">Une donnée booléenne</param>
        /// <returns>La valeur inversée dans un <see cref="bool"/></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is bool b ? !b : value;

        /// <summary>
        /// Convertit un <see cref="bool"/> en son inverse
        /// </summary>
        /// <param name="value">Une donnée booléenne</param>
        /// <returns>La valeur inversée dans un <see cref="bool"/></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is bool b ? !b : value;

        #endregion
    }
}
