/*
 * Declares a keyed WPF image cache; one Cache overload takes raw bytes and returns an ImageSource.
 */
using System.Windows.Media;

namespace Velrovo.IXNERO.UI
{
    public interface IAvatarCache<T>
    {
        ImageSource Cache(T key, byte[] imageData);
        void Cache(T key, ImageSource img);
        ImageSource Get(T key);
        void AddImage(T key, ImageSource img);
        void Remove(T key);
    }
}
