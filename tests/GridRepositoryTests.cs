/*
 * Exercises the two layout repositories against a fresh database: SurveillanceGridRepository for
 * user layouts and SurveillanceSystemGridRepository for window layouts. The constructor adds one
 * device with three channels to a SystemPerimeter and keeps the perimeter's own channel objects.
 * Reference checks after a load can then show that cells are resolved through the perimeter. Grid
 * builds layouts on the four-cell scheme from those channels. Dispose closes the perimeter's
 * connections before the database is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JALTEVIK.BusinessLogic.Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Repository;
using JALTEVIK.BusinessLogic.Security.Interfaces;
using Xunit;

namespace JALTEVIK.BusinessLogic.Tests
{
    /// <summary>
    /// The user layouts and the windows' layouts on a fresh SQLite file, with the channels of a
    /// stand-in device added to the perimeter.
    /// </summary>
    [Collection("Database")]
    public class GridRepositoryTests : IDisposable
    {
        /// <summary>
        /// Field initializers run in declaration order, so the database exists before _schemes and
        /// the constructor's repositories are created.
        /// </summary>
        private readonly TestDatabase _db = new TestDatabase();
        private readonly ISystemPerimeter _perimeter;
        private readonly List<IChannel> _channels;
        private readonly GridSchemeRepository _schemes = new GridSchemeRepository();

        public GridRepositoryTests()
        {
            _perimeter = new JALTEVIK.BusinessLogic.SystemPerimeter.SystemPerimeter(new DeviceRepository(), new ChannelRepository());
            SystemPerimeterTests.Add(_perimeter, GridTests.Device(1, 3));
            // Each channel is fetched by id through the perimeter, so the list holds the same
            // instances that the repositories resolve cells to; the Assert.Same checks below
            // depend on this.
            _channels = _perimeter.DeviceCollection.Single().Channels.Select(c => _perimeter.GetChannelById(c.Id)).ToList();
        }

        public void Dispose()
        {
            // Connections are closed before the database goes, undoing the setup in reverse order.
            _perimeter.CloseAllConnections();
            _db.Dispose();
        }

        /// <summary>
        /// Builds a layout on the four-cell scheme from the first cellCount channels, each on the
        /// sub stream; with only three channels, cellCount above 3 would index past the list.
        /// </summary>
        private SurveillanceGrid Grid(string name, int cellCount)
        {
            var grid = new SurveillanceGrid(_schemes.GetById(DefaultGridScheme.FourCellSchemeId), name);
            for (int i = 0; i < cellCount; i++)
            {
                grid.AddCell(_channels[i]).SelectedStreamType = StreamTypes.Sub;
            }
            return grid;
        }

        [Fact]
        public void UserLayoutSavedLoadedRenamedDeleted()
        {
            var repository = new SurveillanceGridRepository(_schemes, _perimeter);
            var grid = Grid("Layout", 2);
            // One cell's sound switch is turned on so the equality check after loading covers that
            // flag too.
            grid.SurveillanceCellCollection[0].IsSoundSwitchOn = true;

            repository.Create(grid);
            var loaded = repository.GetById(grid.Id);
            Assert.True(grid.IsEqual(loaded));
            // Same rather than Equal: the loaded cell at position 1 must carry the perimeter's own
            // channel object.
            Assert.Same(_channels[1], loaded.SurveillanceCellCollection.Single(c => c.GridPosition == 1).Channel);

            loaded.Name = "Renamed";
            ((SurveillanceGrid)loaded).AddCell(_channels[2]);
            repository.Update(loaded);
            var updated = repository.Entities.Single();
            Assert.Equal("Renamed", updated.Name);
            Assert.True(loaded.IsEqual(updated));

            // A layout named like a stored one is refused with ArgumentException, even with no
            // cells.
            Assert.Throws<ArgumentException>(() => repository.Create(Grid("Renamed", 0)));
            repository.Delete(updated);
            // After Delete, GetById yields null instead of throwing.
            Assert.Null(repository.GetById(grid.Id));
        }

        [Fact]
        public void CellOfGoneChannelDroppedOnLoad()
        {
            var repository = new SurveillanceGridRepository(_schemes, _perimeter);
            var grid = Grid("Layout", 1);
            // Position 1 gets a channel of a device that was never added to the perimeter, so it
            // cannot be resolved on load.
            grid.AddCell(GridTests.Device(100, 1).Channels.Single());

            repository.Create(grid);

            // Only position 0 comes back from the user repository.
            Assert.Equal(new long[] { 0 }, repository.GetById(grid.Id).SurveillanceCellCollection.Select(c => c.GridPosition).ToArray());

            // Window layouts are listed without such a cell.
            var windows = new SurveillanceSystemGridRepository(_perimeter, _schemes);
            windows.Create(grid);
            Assert.Equal(new long[] { 0 }, windows.Entities.Single().SurveillanceCellCollection.Select(c => c.GridPosition).ToArray());
            // A window layout loaded by id loses the cell, also in the database.
            Assert.Equal(new long[] { 0 }, windows.GetById(grid.Id).SurveillanceCellCollection.Select(c => c.GridPosition).ToArray());
            using (var context = new JALTEVIK.Data.JalteVikEntities())
            {
                // Counting the correspondence rows for this grid id; one row means the row of
                // position 1 is gone from the table as well.
                Assert.Equal(1, context.grid_channel_corespondance.Count(c => c.grid_id == grid.Id));
            }
        }

        [Fact]
        public void WindowGridSavedUpdatedLoaded()
        {
            var repository = new SurveillanceSystemGridRepository(_perimeter, _schemes);
            var grid = Grid("Window", 2);

            repository.Create(grid);
            // The six-cell scheme is picked by its cell count, which makes position 5 below valid.
            grid.GridScheme = _schemes.Entities.Single(s => s.CellListLength == 6);
            grid.Name = "Window on six";
            grid.AddCell(_channels[2], 5);
            grid.SurveillanceCellCollection[0].SelectedStreamType = StreamTypes.Main;
            repository.Update(grid);

            var loaded = repository.Entities.Single();
            Assert.True(grid.IsEqual(loaded));
            Assert.Equal("Window on six", loaded.Name);
            // Window layouts are stored apart from user layouts: the user repository lists none.
            Assert.Empty(new SurveillanceGridRepository(_schemes, _perimeter).Entities);

            // A loaded layout is marked changed when a cell's stream type changes.
            ((SurveillanceGrid)loaded).ResetIsChanged();
            loaded.SurveillanceCellCollection[0].SelectedStreamType = StreamTypes.Sub;
            Assert.True(loaded.IsChanged);

            // A layout whose scheme has no row is refused, not reported as stored.
            var four = _schemes.GetById(DefaultGridScheme.FourCellSchemeId);
            // Built from the stored scheme's lists through the constructor that takes no id.
            var unsaved = new GridScheme("Unsaved", four.RowList.ToList(), four.ColumnList.ToList(), four.CellList.ToList());
            // The failure surfaces as Entity Framework Core's DbUpdateException from the save.
            Assert.Throws<Microsoft.EntityFrameworkCore.DbUpdateException>(() => repository.Create(new SurveillanceGrid(unsaved)));
        }
    }
}
