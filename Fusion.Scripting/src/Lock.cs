/*
 * Holds a single process-wide object that code can lock on.
 */
namespace Fusion.Scripting
{
	internal class Lock
	{
		public static object gScriptLock = new object();
	}
}
