/*
 * Compares two surveillance grids. Two grids match when their scheme ids are the same, their cell
 * counts are the same, and no cells sharing a grid position differ in any compared setting.
 */
using System.Linq;

namespace JALTEVIK.BusinessLogic
{
    public static class GridCompareExtension
    {
        public static bool IsEqual(this ISurveillanceGrid grid1, ISurveillanceGrid grid2)
        {

            // Only cells that share a position are compared, so a cell in grid1 whose position has
            // no counterpart in grid2 never sets this flag. Each cell of grid1 scans all of grid2.
            var anyCellDiffers = grid1.SurveillanceCellCollection.Any(x => grid2.SurveillanceCellCollection.Any(y => y.GridPosition == x.GridPosition && !CellsAreEqual(x, y)));

            // Example: both grids use scheme 3 and hold two cells, but the cells at position 1
            // differ in sound switch; then anyCellDiffers is true and the result is false.
            return grid1.GridScheme.Id == grid2.GridScheme.Id && grid1.SurveillanceCellCollection.Count == grid2.SurveillanceCellCollection.Count && !anyCellDiffers;
        }

        private static bool CellsAreEqual(ISurveillanceCell cell1, ISurveillanceCell cell2)
        {
            // Both cells need a non-null Channel, since its Id is read directly.
            return cell1.IsSoundSwitchOn == cell2.IsSoundSwitchOn && cell1.KeepAspectRatio == cell2.KeepAspectRatio && cell1.Channel.Id == cell2.Channel.Id &&
                   cell1.SelectedStreamType == cell2.SelectedStreamType;
        }
    }
}
