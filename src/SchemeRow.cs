using System;
using System.Globalization;
using System.Xml.Linq;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    /// A row of a grid scheme, read from a Row element: &lt;Row Height="1" /&gt;, the height
    /// relative to the other rows.
    /// </summary>
    [Serializable]
    public class SchemeRow
    {
        /// <summary>
        /// Throws InvalidOperationException when Height is missing, not a number or not above 0.
        /// </summary>
        public SchemeRow(XElement element)
        {
            double height;
            if (!double.TryParse((string)element.Attribute("Height"), NumberStyles.Float, CultureInfo.InvariantCulture, out height) || height <= 0)
            {
                throw new InvalidOperationException("Неверная строка схемы: " + element);
            }
            Height = height;
        }

        public double Height { get; private set; }
    }
}
