/*
 * Uses Host.LiveBlocks and Host.OverReleases to check that catalogues, rooms and wrappers give
 * back every native reference they take. This covers normal close, force close, double dispose,
 * and release through a parent or manager. Tests run one at a time because every test reads the
 * same static counters.
 */
using System;
using System.IO;
using Fusion.Scripting;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FusionScripting.Tests
{
    public unsafe class LifetimeTests
    {
        /// <summary>
        /// Reaches the base constructor that wraps an existing native room. The wrapper adds a
        /// reference of its own to that room.
        /// </summary>
        private sealed class HostRoom : Room
        {
            internal HostRoom(CfnRoom* scriptObj) : base(scriptObj) { }
        }

        [Fact]
        public void CataloguesOpenCompactAndClose()
        {
            var file = Path.GetTempFileName();
            var live = Host.LiveBlocks;
            using (var catalogues = new CatalogueManager())
            {
                // A missing file yields null and a nonzero LastError instead of an exception.
                Assert.Null(catalogues.OpenCatalogue(file + ".missing"));
                Assert.NotEqual(0, catalogues.LastError);

                var catalogue = catalogues.OpenCatalogue(file);
                Assert.Equal(0, catalogues.LastError);
                Assert.Equal(0, catalogue.Compact());
                catalogues.CloseCatalogue(catalogue);
                Assert.Equal(0, catalogues.LastError);
                Assert.Equal(live, Host.LiveBlocks);

                // A force close releases the native catalogue at once. A later Compact then fails,
                // and the ordinary close finds nothing left, so LastError is 1.
                var forced = catalogues.OpenCatalogue(file, FileAccess.ReadWrite);
                catalogues.ForceCloseCatalogue(forced);
                Assert.Equal(live, Host.LiveBlocks);
                Assert.NotEqual(0, forced.Compact());
                catalogues.CloseCatalogue(forced);
                Assert.Equal(1, catalogues.LastError);
            }
            Assert.Equal(0, Host.OverReleases);
        }

        [Fact]
        public void ClosingARoomOrItsManagerClosesTheNativeRoom()
        {
            var live = Host.LiveBlocks;
            var rooms = new RoomManager();
            var room = new Room(rooms, Host.New<CfnRoom>());
            var left = new Room(rooms, Host.New<CfnRoom>());
            rooms.CloseRoom(room);
            Assert.Equal(0, rooms.LastError);
            Assert.Equal(live + 1, Host.LiveBlocks);
            // Disposing the manager closes the room that was never closed on its own and detaches
            // its wrapper.
            rooms.Dispose();
            Assert.Equal(live, Host.LiveBlocks);
            Assert.True(left.GetScriptObj() == null);
        }

        [Fact]
        public void EveryWrapperPathLeavesTheCountWhereItBegan()
        {
            var live = Host.LiveBlocks;
            var overReleases = Host.OverReleases;

            var created = new PointsFactor();
            var copy = new PointsFactor(created);
            copy.Dispose();
            created.Dispose();
            created.Dispose();

            var hostRoom = Host.New<CfnRoom>();
            var retained = new HostRoom(hostRoom);
            // Two references: the one Host.New handed out and the one the wrapper took.
            Assert.Equal(2, ((CssObject*)hostRoom)->RefCount);
            retained.Dispose();
            Assert.Equal(1, ((CssObject*)hostRoom)->RefCount);

            var owner = new CatalogueManager();
            var parent = new Room(owner, hostRoom);
            var childRoom = Host.New<CfnRoom>();
            var child = new Room(parent, childRoom);
            // Disposing the parent detaches the child, so the child's own Dispose releases nothing
            // more. Both counts stay at the single reference Host.New gave.
            parent.Dispose();
            Assert.True(child.GetScriptObj() == null);
            child.Dispose();
            Assert.Equal(1, ((CssObject*)hostRoom)->RefCount);
            Assert.Equal(1, ((CssObject*)childRoom)->RefCount);
            owner.Dispose();
            // The test drops the references it got from Host.New itself, bringing the counters
            // back to their starting values.
            CssObject.RemoveReference((CssObject*)hostRoom);
            CssObject.RemoveReference((CssObject*)childRoom);

            Assert.Equal(live, Host.LiveBlocks);
            Assert.Equal(overReleases, Host.OverReleases);
        }
    }
}
