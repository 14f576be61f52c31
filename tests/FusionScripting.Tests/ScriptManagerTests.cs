/*
 * Uses the test assembly itself as the script file. Static classes marked with entry-point
 * attributes are counted, listed under culture-specific names and run through ScriptManager. Each
 * way a run can fail is matched to its numeric code and message. RoomScript keeps the room it was
 * given, so a test can check that the same object arrived.
 */
using System;
using System.IO;
using Fusion.Scripting;
using Xunit;

namespace FusionScripting.Tests
{
    public static class RoomScript
    {
        internal static Room Seen;

        /// <summary>
        /// The neutral name is returned when no EntryName matches the requested culture.
        /// </summary>
        [Main, EntryName("Neutral"), EntryName("fr-FR", "Francais")]
        public static void Run(Room room) { Seen = room; }
    }

    public static class NamelessScript
    {
        /// <summary>
        /// Has no EntryName, so its listed name falls back to the type name. Its throw checks how a
        /// failing script is reported.
        /// </summary>
        [Main]
        public static void Run(Room room) { throw new InvalidOperationException("script failed"); }
    }

    public static class ModifierScript
    {
        [Modifier]
        public static void Modify(string text) { }

        [Infobar]
        public static void Show(int value) { }
    }

    public class ScriptManagerTests
    {
        private static readonly string Script = typeof(RoomScript).Assembly.Location;

        [Fact]
        public void EntryPointsAreListedWithTheCultureName()
        {
            var scripts = new ScriptManager(IntPtr.Zero);
            // RoomScript and NamelessScript carry Main, and only ModifierScript carries Modifier.
            Assert.Equal(2ul, scripts.CountMethods(Script, essEntryPoint.essMain));
            Assert.Equal(1ul, scripts.CountMethods(Script, essEntryPoint.essModifier));

            // The result holds two parallel lists, type names at index 0 and display names at
            // index 1. An index found in the first list therefore reads the second.
            var fr = scripts.GetMethods(Script, essEntryPoint.essMain, "fr-FR");
            Assert.Equal("Francais", fr[1][fr[0].IndexOf("RoomScript")]);
            Assert.Equal("NamelessScript", fr[1][fr[0].IndexOf("NamelessScript")]);
            // RoomScript has no en-GB entry, so the neutral name comes back.
            var gb = scripts.GetMethods(Script, essEntryPoint.essMain, "en-GB");
            Assert.Equal("Neutral", gb[1][gb[0].IndexOf("RoomScript")]);

            var notAnAssembly = Path.GetTempFileName();
            // A file that is not an assembly counts zero and lists nothing, without throwing.
            Assert.Equal(0ul, scripts.CountMethods(notAnAssembly, essEntryPoint.essMain));
            Assert.Empty(scripts.GetMethods(notAnAssembly, essEntryPoint.essMain, "fr-FR")[0]);
        }

        [Fact]
        public unsafe void AnEntryPointRunsWithItsTopLevelObject()
        {
            var scripts = new ScriptManager(IntPtr.Zero);
            using (var rooms = new RoomManager())
            {
                var room = new Room(rooms, Host.New<CfnRoom>());
                Assert.Equal(0, scripts.RunMethod(Script, "RoomScript", essEntryPoint.essMain, new short[] { 1001 }, room));
                Assert.Same(room, RoomScript.Seen);
            }
        }

        [Fact]
        public void EachFailureHasItsCodeAndMessage()
        {
            var scripts = new ScriptManager(IntPtr.Zero);
            var room = new short[] { 1001 };
            Assert.Equal(60, scripts.RunMethod(Path.GetTempFileName(), "RoomScript", essEntryPoint.essMain, room, new object[] { null }));
            Assert.Equal(61, scripts.RunMethod(Script, "NoSuchScript", essEntryPoint.essMain, room, new object[] { null }));
            Assert.Equal(62, scripts.RunMethod(Script, "ModifierScript", essEntryPoint.essModifier, room, new object[] { null }));
            Assert.Equal(63, scripts.RunMethod(Script, "ModifierScript", essEntryPoint.essMain, room, new object[] { null }));
            Assert.Equal(7, scripts.RunMethod(Script, "ModifierScript", essEntryPoint.essInfobar, new short[] { 2 }, 5));
            // An exception thrown by the script becomes code 20, and its message is kept for
            // GetErrorMessage.
            Assert.Equal(20, scripts.RunMethod(Script, "NamelessScript", essEntryPoint.essMain, room, new object[] { null }));
            Assert.Equal("script failed", scripts.GetErrorMessage(20));
            Assert.Equal("Unable to load assembly", scripts.GetErrorMessage(60));
            Assert.StartsWith("Script entry point should take one parameter", scripts.GetErrorMessage(7));
            // An unknown code gives an empty string.
            Assert.Equal("", scripts.GetErrorMessage(99));
        }
    }
}
