/*
 * Manager for rooms. CloseRoom disposes a room, and Unsubscribe, when handed a registered Room,
 * asks the host to close the room's native object and records the host's result in LastError
 * before removing the entry.
 */
using System;

namespace Fusion.Scripting
{
    public class RoomManager : Manager
    {
        public RoomManager()
            : base(System.IntPtr.Zero)
        {
        }

        public void CloseRoom(Room room)
        {
            if (null != room)
                ((IDisposable)room).Dispose();
        }

        public unsafe override void Unsubscribe(IDisposable @object, CssObject* scriptObj)
        {
            if (null != fDependencies)
            {
                int key = (int)scriptObj;
                // As in CatalogueManager, the close path runs only for a room registered here.
                if (fDependencies.ContainsKey(key))
                {
                    // Dependants of other types are removed from the table without any host call.
                    Room room = @object as Room;
                    if (null != room)
                    {
                        // A room with no native pointer leaves LastError at 0.
                        short result = 0;

                        CfnRoom* scriptObject = room.GetScriptObj();
                        if (null != scriptObject)
                        {
                            result = Module1.rmCloseRoom(Module1.dxb(Module1.dxa(scriptObject)));
                        }
                        fLastError = result;
                    }

                    fDependencies.Remove(key);
                }
            }
        }
    }
}
