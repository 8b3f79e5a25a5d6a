using System;

namespace ZALNERO.Common.InterfaceRemoteControl {
	/// <summary>
	/// Exception is thrown when the object is no longer valid because the connection has been reset.
	/// </summary>
	public class ObjectInvalidException : Exception {
		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectInvalidException"/> class.
		/// </summary>
		public ObjectInvalidException() : base("The object is no longer valid, because the connection have been reset.") {
		}

	}
}
