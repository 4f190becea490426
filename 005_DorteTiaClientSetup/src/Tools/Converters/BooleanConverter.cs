using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace DorteTia.ClientSetup.Tools.Converters
{
    /// <summary>
    /// Représente un convertisseur de <see cref="bool"/> en valeur
    /// </summary>
    public class BooleanConverter<T> : IValueConverter
    {
        /// <summary>
        /// Valeur pour une valeur booléenne true
        /// </summary>
        public T True { get; set; }

        /// <summary>
        /// Valeur pour une valeur booléenne false
        /// </summary>
        public T False { get; set; }

        /// <summary>
        /// Valeur pour une valeur booléenne null
        /// </summary>
        public T Null { get; set; }

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="trueValue">Valeur en cas de true</param>
        /// <param name="falseValue">Valeur en cas de <see langword="false"/></param>
        /// <param name="nullValue">Valeur en cas de <see langword="null"/></param>
        public BooleanConverter(T trueValue, T falseValue, T nullValue)
        {
            True = trueValue;
            False = falseValue;
            Null = nullValue;
        }

        /// <summary>
        /// Convertit un <see cref="bool"/> en valeur
        /// </summary>
        /// <param name="value">Une donnée booléenne</param>
        /// <returns>Une valeur en fonction de la valeur passée en paramètre</returns>
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null maps to the Null value, separate from False.
            if (value is null)
                return Null;

            // Any non-bool value is treated as false.
            return value is bool b && b ? True : False;
        }

        /// <summary>
        /// Convertit une valeur en <see cref="bool"/>
        /// </summary>
        /// <param name="value">Une valeur</param>
        /// <returns>Une donnée booléenne</returns>
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)  
            => value is T t && EqualityComparer<T>.Default.Equals(t, True); 
    }
}
