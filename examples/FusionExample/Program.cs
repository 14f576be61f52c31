/*
 * Shows a host using its own assembly as the script file: it lists the essMain entry points in
 * French, runs RoomScript.Run on a new room, then closes the room and prints how many native
 * blocks remain.
 */
using System;
using Fusion.Scripting;

namespace FusionExample
{
    /// <summary>A script, as a script assembly holds it.</summary>
    public static class RoomScript
    {
        [Main, EntryName("Count the room"), EntryName("fr-FR", "Compter la pièce")]
        public static void Run(Room room)
        {
            Console.WriteLine("The script runs with its room.");
        }
    }

    /// <summary>Does the host's part: lists the script's entry points, runs one on a room, closes the room.</summary>
    internal static unsafe class Program
    {
        private static int Main()
        {
            string scriptFile = typeof(Program).Assembly.Location;
            var scripts = new ScriptManager(IntPtr.Zero);
            var methods = scripts.GetMethods(scriptFile, essEntryPoint.essMain, "fr-FR");
            // methods[0] and methods[1] are read as parallel lists of equal length.
            for (int i = 0; i < methods[0].Count; i++)
                Console.WriteLine(methods[0][i] + ": " + methods[1][i]);

            var rooms = new RoomManager();
            var room = new Room(rooms, Host.New<CfnRoom>());
            // The short array gives one host type code per argument, here for room, which
            // RunMethod matches against Run's parameter.
            short err = scripts.RunMethod(scriptFile, "RoomScript", essEntryPoint.essMain, new short[] { 1001 }, room);
            Console.WriteLine("Run: " + err + " " + scripts.GetErrorMessage(err));

            rooms.CloseRoom(room);
            Console.WriteLine("CloseRoom: " + rooms.LastError + ", native objects left: " + Host.LiveBlocks);
            // The error code becomes the exit code, so 0 means the script ran.
            return err;
        }
    }
}
