#pragma warning disable 1591
namespace Opc.Types
{
    #region StatusStateVariableType Class
#if (!OPCUA_EXCLUDE_StatusStateVariableType)
    /// <summary>
    /// <para>
    /// This type represents the Id variable inside the StatusState. It has only the datatype
    /// (StatusCode) and inherits from the StateVariableType.
    /// </para>
    /// </summary>
    [VariableTypeAttribute("i=8929", "")]
    public class StatusStateVariableType : Opc.Types.StateVariableType
    {
        /// <remarks />
        public virtual new StatusCodes Id
        {
            get
            {
                return (StatusCodes)base.Id;
            }
            set
            {
                base.Id = new Variant(value);
            }
        }
    }
#endif
    #endregion

    #region SeverityStateVariableType Class
#if (!OPCUA_EXCLUDE_SeverityStateVariableType)
    /// <summary>
    /// <para>
    /// This type represents the Id variable inside the SeverityState. It has only the datatype
    /// (UInt16) and inherits from the StateVariableType.
    /// </para>
    /// </summary>
    [VariableTypeAttribute("i=8934", "")]
    public class SeverityStateVariableType : Opc.Types.StateVariableType
    {
        /// <remarks />
        public virtual new ushort Id
        {
            get
            {
                return (ushort)base.Id;
            }
            set
            {
                base.Id = new Variant(value);
            }
        }
    }
#endif
    #endregion

    #region AckPreviousStateVariableType Class
#if (!OPCUA_EXCLUDE_AckPreviousStateVariableType)
    /// <summary>
    /// <para>
    /// This type represents the AckPrevState variable inside the AckPrevState. It has only
    /// the datatype (Boolean) and inherits from the StateVariableType.
    /// </para>
    /// </summary>
    [VariableTypeAttribute("i=9099", "")]
    public class AckPreviousStateVariableType : Opc.Types.StateVariableType
    {
        /// <remarks />
        public virtual new bool Id
        {
            get
            {
                return (bool)base.Id;
            }
            set
            {
                base.Id = new Variant(value);
            }
        }
    }
#endif
    #endregion

    #region FiniteTransitionVariableType Class
#if (!OPCUA_EXCLUDE_FiniteTransitionVariableType)
    /// <summary>
    /// A variable used to represent a state machine transition.
    /// </summary>
    [VariableTypeAttribute("i=2767", "")]
    public class FiniteTransitionVariableType : Opc.Types.TransitionVariableType
    {
        /// <remarks />
        public virtual new NodeId Id
        {
            get
            {
                return (NodeId)base.Id;
            }
            set
            {
                base.Id = new Variant(value);
            }
        }
    }
#endif
    #endregion
}
#pragma warning restore 1591
