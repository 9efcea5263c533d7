/*
 * Checks SurveillanceGrid in memory: cell placement on the default four-cell scheme, cloning and
 * change events, scheme parsing from XML, and the schemes a new database holds. Device builds a
 * StandInDevice with consecutive channel ids, and the other test classes use it to create their
 * devices too. Only SeededSchemesLoad touches the database, and it creates its own TestDatabase.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using JALTEVIK.BusinessLogic.Entities.DeviceOriented;
using JALTEVIK.Entities.DeviceOriented;
using StandIn.Device;
using Xunit;

namespace JALTEVIK.BusinessLogic.Tests
{
    /// <summary>
    /// Layouts in memory on the default 4-cell scheme with the stand-in device's channels, and the
    /// schemes the new database holds.
    /// </summary>
    [Collection("Database")]
    public class GridTests
    {
        /// <summary>
        /// A stand-in channel whose access is disabled.
        /// </summary>
        private class DisabledChannel : StandInChannel
        {
            /// <summary>
            /// Uses channel id and number 99 on the main stream, and sets the status after the base
            /// constructor has run.
            /// </summary>
            public DisabledChannel(IDevice device)
                : base(device, 99, Guid.NewGuid(), "Disabled", 99, StreamTypes.Main)
            {
                Status = ChannelStatuses.AccessDisabled;
            }
        }

        /// <summary>
        /// Channel ids run upward from firstChannelId and numbers from 1; for example, Device(1, 3)
        /// gives ids 1, 2 and 3, named Ch1 to Ch3.
        /// </summary>
        internal static StandInDevice Device(long firstChannelId, int channelCount)
        {
            return new StandInDevice(firstChannelId, Guid.NewGuid(), "Cam", "127.0.0.1", 8000, "admin", "admin", JALTEVIK.API.Vendor.Hik,
                Enumerable.Range(0, channelCount).Select(i => (firstChannelId + i, Guid.NewGuid(), "Ch" + (i + 1), i + 1, StreamTypes.Main)));
        }

        [Fact]
        public void FourCellGridFillsAndRefusesFifthAndDisabledChannel()
        {
            var device = Device(1, 5);
            var channels = device.Channels.ToList();
            // The parameterless layout takes exactly four cells, at positions 0 to 3, as the loop
            // and the refusals below show.
            var grid = new SurveillanceGrid();

            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(i, grid.AddCell(channels[i]).GridPosition);
            }

            // With all positions full, adding without a position throws OverflowException;
            // position 4, given directly or inside a cell, throws ArgumentOutOfRangeException.
            Assert.Throws<OverflowException>(() => grid.AddCell(channels[4]));
            Assert.Throws<ArgumentOutOfRangeException>(() => grid.AddCell(channels[4], 4));
            Assert.Throws<ArgumentOutOfRangeException>(() => grid.AddCell(new SurveillanceCell(4, channels[4])));
            // A disabled channel is refused with ArgumentException even at an existing position,
            // and position 0 keeps its channel.
            Assert.Throws<ArgumentException>(() => grid.AddCell(new DisabledChannel(device), 0));
            Assert.Same(channels[0], grid.SurveillanceCellCollection.Single(c => c.GridPosition == 0).Channel);
        }

        [Fact]
        public void CloneIsEqualUntilChanged()
        {
            var channels = Device(1, 2).Channels.ToList();
            var grid = new SurveillanceGrid();
            grid.AddCell(channels[0]);
            grid.AddCell(channels[1]).SelectedStreamType = StreamTypes.Sub;
            var heard = 0;
            // Counts events of the original only, to show that changes to the copy do not reach
            // it.
            grid.CollectionChanged += (sender, e) => heard++;

            var copy = (ISurveillanceGrid)grid.Clone();

            Assert.True(grid.IsEqual(copy));
            ((SurveillanceGrid)copy).RemoveCell(copy.SurveillanceCellCollection[0]);
            Assert.Equal(0, heard);
            // Switching the cell at position 1 from Sub to Main is what makes the two layouts
            // differ.
            copy.SurveillanceCellCollection.Single(c => c.GridPosition == 1).SelectedStreamType = StreamTypes.Main;
            Assert.False(grid.IsEqual(copy));
        }

        [Fact]
        public void SchemeDropsBadCell()
        {
            // The second cell has a non-numeric row, so the parser drops it and does not fail.
            var xml = "<GridScheme><Row Height=\"1\" /><Column Width=\"1\" /><Cell Row=\"0\" Column=\"0\" /><Cell Row=\"x\" Column=\"0\" /></GridScheme>";

            var scheme = new GridScheme(9, "bad", new MemoryStream(Encoding.UTF8.GetBytes(xml)));

            Assert.Equal(1, scheme.CellListLength);
        }

        [Fact]
        public void SeededSchemesLoad()
        {
            using (new TestDatabase())
            {
                var schemes = new GridSchemeRepository().Entities.ToList();

                // The seeded schemes come back with 1, 4, 6 and 13 cells in that order, and the
                // second one is the default.
                Assert.Equal(new[] { 1, 4, 6, 13 }, schemes.Select(s => s.CellListLength).ToArray());
                Assert.Equal(new DefaultGridScheme().Id, schemes[1].Id);
            }
        }
    }
}
