using System;
using System.Globalization;
using System.Xml.Linq;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    /// A column of a grid scheme, read from a Column element: &lt;Column Width="1" /&gt;, the width
    /// relative to the other columns.
    /// </summary>
    [Serializable]
    public class SchemeColumn
    {
        /// <summary>
        /// Throws InvalidOperationException when Width is missing, not a number or not above 0.
        /// </summary>
        public SchemeColumn(XElement element)
        {
            double width;
            if (!double.TryParse((string)element.Attribute("Width"), NumberStyles.Float, CultureInfo.InvariantCulture, out width) || width <= 0)
            {
                throw new InvalidOperationException("Неверный столбец схемы: " + element);
            }
            Width = width;
        }

        public double Width { get; private set; }
    }
}
