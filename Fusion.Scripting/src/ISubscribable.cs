using System;

namespace Fusion.Scripting
{
    /// <summary>
    /// An owner of native objects: each wrapper built under it subscribes, and unsubscribes when it
    /// is cleaned up, so the owner can dispose what is still subscribed when it goes.
    /// </summary>
    public unsafe interface ISubscribable
    {
        void Subscribe(IDisposable @object, CssObject* scriptObj);
        void Unsubscribe(IDisposable @object, CssObject* scriptObj);
    }
}
