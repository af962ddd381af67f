/*
 * Gives each message sender a background brush. Colors are assigned round-robin from a palette,
 * and the choice is remembered per sender id so a sender keeps one color within an instance. The
 * palette comes from the application's theme resources, loaded into a static list, or from a fixed
 * fallback list when no theme color is found.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Services;
using Velrovo.Platform.Logging;

namespace Velrovo.IXNERO.ChatBase.UI.Services
{
    public class ChatMessageColorPicker : IChatMessageColorPicker

    {
        private static readonly List<Color> _fallbackColors = new()
        {
            Colors.MistyRose,
            Colors.AliceBlue,
            Colors.AntiqueWhite,
            Colors.Aqua,
            Colors.Aquamarine,
            Colors.Azure,
            Colors.Bisque,
            Colors.BlanchedAlmond,
            Colors.Beige
        };

        private static readonly List<Color> _themeColors = new();

        /// <summary>
        /// This runs per instance, so while the static theme list is still empty, each new instance
        /// tries to load it again. _colors always ends up as one of the two static lists, so the
        /// lock in PickColor is shared by all instances.
        /// </summary>
        private readonly List<Color> _colors = _themeColors.Count == 0 ? LoadDynamicColors() : _themeColors;

        private int _currentIndex;
        private ConcurrentDictionary<string, Color> _mappedColors = new();

        public SolidColorBrush PickColor(string senderExtId)
        {
            lock (_colors)
            {
                if (_mappedColors.TryGetValue(senderExtId, out var color))
                {
                    return new SolidColorBrush(color);
                }

                // Wraps the index when all colors are used, so with ten theme colors the eleventh
                // new sender gets the first color again.
                if (_currentIndex >= _colors.Count)
                {
                    _currentIndex = 0;
                }

    
                var colorToReturn = _colors[_currentIndex++];
  
                _mappedColors.TryAdd(senderExtId, colorToReturn);
                return new SolidColorBrush(colorToReturn);
            }
        }

        private static List<Color> LoadDynamicColors()
        {
            _themeColors.Clear();

            // Dispatcher.Invoke blocks until the resource lookup has run on the UI thread. Keys
            // whose resource is missing or is not a Color are skipped.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var colorResources = new[]
                {
                    "Branding30", "Branding31",
                    "Branding32", "Branding33",
                    "Branding34", "Branding35",
                    "Branding36", "Branding37",
                    "Branding38", "Branding39",
                };


                foreach (var resourceKey in colorResources)
                {
                    var resource = Application.Current.Resources[resourceKey];
                    if (resource is Color color)
                    {
                        _themeColors.Add(color);
                    }
                }
            });

            return _themeColors.Count == 0 ? _fallbackColors : _themeColors;
        }
    }
}
