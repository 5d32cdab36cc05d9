/*
 * Exception raised within ClipperLib that carries only a text description.
 */
namespace ClipperLib
{
  using System;

  internal class ClipperException : Exception
  {
    public ClipperException(string description) : base(description)
    {
    }
  }
}
