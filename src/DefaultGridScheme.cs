using System;
using System.IO;
using System.Text;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    /// The scheme of a new layout: two rows by two columns, the same as the 4-cell scheme the
    /// database holds, with its id, so a layout saved on it refers to that row.
    /// </summary>
    [Serializable]
    public class DefaultGridScheme : GridScheme
    {
        /// <summary>
        /// Id and name of the 4-cell row of table grid_scheme.
        /// </summary>
        public const long FourCellSchemeId = 2;
        public const string FourCellSchemeName = "4 ячейки";

        /// <summary>
        /// The scheme XML of the 4-cell row of table grid_scheme.
        /// </summary>
        public const string FourCellSchemeXml =
            "<GridScheme>" +
            "<Row Height=\"1\" /><Row Height=\"1\" />" +
            "<Column Width=\"1\" /><Column Width=\"1\" />" +
            "<Cell Row=\"0\" Column=\"0\" /><Cell Row=\"0\" Column=\"1\" />" +
            "<Cell Row=\"1\" Column=\"0\" /><Cell Row=\"1\" Column=\"1\" />" +
            "</GridScheme>";

        public DefaultGridScheme()
            : base(FourCellSchemeId, FourCellSchemeName, new MemoryStream(Encoding.UTF8.GetBytes(FourCellSchemeXml)))
        {
        }
    }
}
