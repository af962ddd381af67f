/*
 * Named button with an integer id and a map from integer keys to action strings.
 */
using System.Collections.Generic;

namespace ObmeVia
{
  public class ConfigurableButton: IConfigurableButton
  {
    public Dictionary<int, string> Actions { get; set; }
    public string Name { get; set; }
    public int Id { get; set; }
  }
}
