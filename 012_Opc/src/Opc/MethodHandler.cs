/*
 * Callback that takes a method call's input variants and returns output variants.
 */
using Opc.Types;

namespace Opc
{
  public delegate Variant[] MethodHandler(Variant[] args);
}
