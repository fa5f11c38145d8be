using System;
using System.Collections.Generic;
using Opc.Types;
using DRAVAVAN.ServerSettings;

namespace Opc
{
    /// <summary>
    /// Delegate function to get values for unconfigurated Opcnodeid
    /// </summary>
    /// <param name="user_args">stored value</param>
    /// <returns>the opc object for the given node</returns>
    public delegate Opc.Types.DataValue GetHandler(Dictionary<string, object> user_args);
}
