/*
 * Declares a callback type that takes no arguments and returns nothing.
 */
namespace ZALNERO.Common.InterfaceRemoteControl
{
  public delegate void ObjectsInvalidDelegate();
}
