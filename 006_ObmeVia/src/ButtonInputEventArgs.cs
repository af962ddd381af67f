/*
 * Event data for a button input; Value is nullable, so it may carry no state.
 */
using System;

namespace ObmeVia
{
  public class ButtonInputEventArgs : EventArgs
  {
    public ButtonId Button { get; set; }

    public bool? Value { get; set; }
  }
}
