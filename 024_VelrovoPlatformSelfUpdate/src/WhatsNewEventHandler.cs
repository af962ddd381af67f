/*
 * Declares the public delegate type for handlers of what's-new events.
 */
namespace Velrovo.Platform.SelfUpdate
{
  public delegate void WhatsNewEventHandler(object sender, WhatsNewEventArgs e);
}
