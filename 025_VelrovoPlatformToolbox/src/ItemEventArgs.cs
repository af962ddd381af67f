using System;


namespace Velrovo.Platform.Toolbox
{
	/// <summary>
	/// Class for event args <see cref="EventArgs"/> that contain an item.
	/// </summary>
	/// <typeparam name="T">The type of the contained item.</typeparam>
	public class ItemEventArgs<T> : EventArgs
	{
		public ItemEventArgs(T item)
		{
			Item = item;
		}

		/// <summary>
		/// Gets or sets the generic item <see cref="EventArgs"/> of this instance.
		/// </summary>
		/// <value>Item of type T.</value>
		public T Item
		{
			get;
			// Item is protected set, so only derived classes can change it.
			protected set;
		}

		// implicit conversion operator setting the contained item of the event args object
		public static implicit operator ItemEventArgs<T>(T item)
		{
			return new ItemEventArgs<T>(item);
		}
	}
}
