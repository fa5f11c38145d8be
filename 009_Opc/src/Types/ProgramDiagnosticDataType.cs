using System;

namespace Opc.Types
{
	/// <summary>
	/// Diagnostics for one program: who created it, its last state change, and the last method call
	/// with its arguments and result. The arguments and result are all from the same call.
	/// </summary>
	public class ProgramDiagnosticDataType : IOpcObject
	{		
		/// <summary>
		/// Fixed encoding id; the ten properties below form its binary body in declared order.
		/// </summary>
		public NodeIds BinaryEncodingId { get { return NodeIds.ProgramDiagnosticDataType_Encoding_DefaultBinary; } }
		
		#region Binary Encoded Properties
		/// <summary>
		/// The session ID used during creation.
		/// </summary>
		public virtual NodeId CreateSessionId { get; set; }
		
		/// <summary>
		/// The name of the session used during creation.
		/// </summary>
		public virtual String CreateClientName { get; set; }
		
		/// <summary>
		/// The time the program was created.
		/// </summary>
		public virtual DateTime InvocationCreationTime { get; set; }
		
		/// <summary>
		/// The time the program last transitioned to its current state.
		/// </summary>
		public virtual DateTime LastTransitionTime { get; set; }
		
		/// <summary>
		/// The name of the last method called on the program.
		/// </summary>
		public virtual String LastMethodCall { get; set; }
		
		/// <summary>
		/// The session ID used on the last method call.
		/// </summary>
		public virtual NodeId LastMethodSessionId { get; set; }
		
		/// <summary>
		/// The input arguments used on the last method call.
		/// </summary>
		public virtual Argument[] LastMethodInputArguments { get; set; }
		
		/// <summary>
		/// The output arguments from the last method call.
		/// </summary>
		public virtual Argument[] LastMethodOutputArguments { get; set; }
		
		/// <summary>
		/// The time the last method call was called.
		/// </summary>
		public virtual DateTime LastMethodCallTime { get; set; }
		
		/// <summary>
		/// The status code and diagnostic information for the result from the last method call.
		/// </summary>
		public virtual StatusResult LastMethodReturnStatus { get; set; }
		
		#endregion
	}
}
