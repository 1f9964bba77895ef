/*
 * Exception type that only passes its message to the base Exception.
 */
using System;

namespace ELVOVEX.Libs
{

  public class ElvovexException : Exception
  {
    public ElvovexException(string msg) : base(msg) { }
  }
}
