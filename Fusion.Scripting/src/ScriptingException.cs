using System;
using System.Runtime.Serialization;

namespace Fusion.Scripting
{
	/// <summary>Details of any errors raised via script.</summary>
	[Serializable]
	public class ScriptingException : Exception, IDisposable
	{
		/// <summary>Constructor.</summary>
		/// <param name="info">Object with serialized data.</param>
		/// <param name="context">Context for serialization.</param>
		public ScriptingException(SerializationInfo info, StreamingContext context)
			: base (info, context)
		{
		}

		/// <summary>Constructor.</summary>
		public ScriptingException(string message, Exception inner) : base(message, inner)
		{
		}

		/// <summary>Constructor.</summary>
		public ScriptingException(string message) : base(message)
		{
		}

		/// <summary>Releases resources held by the exception.</summary>
		protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
		{
		}

		/// <summary>Releases resources held by the exception.</summary>
		public void Dispose()
		{
			// Dispose(bool) holds nothing to release here; the call exists so subclasses that
			// override it get run through the same entry point.
			Dispose(disposing: true);
			// Stops the finalizer running for an exception already disposed by hand.
			GC.SuppressFinalize(this);
		}
	}
}
