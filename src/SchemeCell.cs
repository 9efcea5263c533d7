using System;
using System.Globalization;
using System.Xml.Linq;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    /// A cell of a grid scheme, read from a Cell element: &lt;Cell Row="0" Column="0" /&gt;, zero-based
    /// row and column, with RowSpan and ColumnSpan when the cell spans more than one (1 when absent).
    /// </summary>
    [Serializable]
    public class SchemeCell
    {
        /// <summary>
        /// Throws InvalidOperationException when Row or Column is missing, a value is not a whole
        /// number, a row or column is below 0, or a span below 1.
        /// </summary>
        public SchemeCell(XElement element)
        {
            Row = Read(element, "Row", 0, null);
            Column = Read(element, "Column", 0, null);
            RowSpan = Read(element, "RowSpan", 1, 1);
            ColumnSpan = Read(element, "ColumnSpan", 1, 1);
        }

        public int Row { get; private set; }

        public int Column { get; private set; }

        public int RowSpan { get; private set; }

        public int ColumnSpan { get; private set; }

        private static int Read(XElement element, string name, int minimum, int? absent)
        {
            var attribute = element.Attribute(name);
            if (attribute == null && absent.HasValue)
            {
                return absent.Value;
            }
            int value;
            if (attribute == null || !int.TryParse(attribute.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) || value < minimum)
            {
                throw new InvalidOperationException("Неверная ячейка схемы: " + element);
            }
            return value;
        }
    }
}
