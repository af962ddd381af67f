/*
 * Internal holder pairing a Guid string with an enable flag.
 */
using System;

namespace ObmeVia
{
  class DependencySetting : IDependencySetting
  {
    public string Guid { get; set; }
    public bool EnableFlag { get; set; }
  }
}
