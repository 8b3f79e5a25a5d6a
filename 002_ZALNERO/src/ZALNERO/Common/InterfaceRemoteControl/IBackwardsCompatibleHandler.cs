/*
 * Lets an object answer calls by method name for ids the current definitions don't know, supplying
 * the signature, the parameter types and the call itself.
 */
using System;
using System.Reflection;

namespace ZALNERO.Common.InterfaceRemoteControl
{
  public interface IBackwardsCompatibleHandler
  {
    bool HasMethod(string name);
    MethodInfo GetMethodSignature(string name);
    Type[] GetParameterTypes(string name);
    object CallMethod(string name, object mainObject, object[] parameters);

}
 }
