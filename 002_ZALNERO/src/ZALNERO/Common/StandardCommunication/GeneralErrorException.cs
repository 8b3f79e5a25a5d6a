/*
 * An error in the transmission itself rather than in the called method.
 */
using System;

namespace ZALNERO.Common.StandardCommunication
{
  public class GeneralErrorException : Exception
  {
    public GeneralErrorException(string message) : base(message)
    {
    }
  }
}
