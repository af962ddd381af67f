/*
 * Declares a generic event handler that takes a sender and event arguments carrying an item of
 * type T.
 */
namespace Velrovo.Platform.Toolbox;

public delegate void ItemEventHandler<T>(object sender, ItemEventArgs<T> e);
