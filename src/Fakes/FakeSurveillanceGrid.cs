/*
 * Gives a surveillance grid that needs no stored data. It uses the default scheme, takes its name
 * from that scheme's name, and fills four fake cells at positions 0 to 3.
 */
namespace JALTEVIK.BusinessLogic.Fakes
{
    public class FakeSurveillanceGrid : SurveillanceGrid
    {
        public FakeSurveillanceGrid()
        {
            GridScheme = new DefaultGridScheme();
            Name = "Fake surveillance grid " + GridScheme.SchemeName;
            // Positions run from zero, so these four cells take positions 0, 1, 2 and 3, one per
            // slot.
            _surveillanceCellCollection.Add(new FakeSurveillanceCell { GridPosition = 0 });
            _surveillanceCellCollection.Add(new FakeSurveillanceCell { GridPosition = 1 });
            _surveillanceCellCollection.Add(new FakeSurveillanceCell { GridPosition = 2 });
            _surveillanceCellCollection.Add(new FakeSurveillanceCell { GridPosition = 3 });
        }
    }
}
