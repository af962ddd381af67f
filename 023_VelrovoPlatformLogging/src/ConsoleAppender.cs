/*
 * Writes each event that passes the level filter to the console, coloured by level, and restores
 * the previous console colours afterwards. The lock keeps concurrent writes through one instance
 * from interleaving their colour changes and text. Snapshots are not supported.
 */
using System;

namespace Velrovo.Platform.Logging
{
    public class ConsoleAppender : AppenderBase
    {
        private readonly ILayout layout;
        private readonly object thisLock = new object();

        public ConsoleAppender() : this(new DefaultLayout()) {}
        public ConsoleAppender(ILayout layout)
        {
            this.layout = layout;
        }
        
        public override bool CanSnapshot => false;

        protected override void AppendFilteredEvent(LoggingEvent loggingEvent)
        {
            lock (thisLock)
            {
                // The current colours are saved so the per-level colours set below do not leak
                // into later console output.
                ConsoleColor oldForegroundColor = Console.ForegroundColor;
                ConsoleColor oldBackgroundColor = Console.BackgroundColor;

                switch (loggingEvent.Level)
                {
                    case Level.Debug:
                    case Level.None:
                        Console.ForegroundColor = ConsoleColor.Gray;
                        break;
                    
                    case Level.Info:
                        Console.ForegroundColor = ConsoleColor.White;
                        break;
                    
                    case Level.Warn:
                        Console.ForegroundColor = ConsoleColor.Yellow;
                        break;
                    
                    case Level.Error:
                        Console.ForegroundColor = ConsoleColor.Red;
                        break;
                    
                    case Level.Fatal:
                        // Fatal is the only level that also changes the background; Debug and None
                        // share gray.
                        Console.BackgroundColor = ConsoleColor.Red;
                        Console.ForegroundColor = ConsoleColor.White;
                        break;
                }

                // The appender's own Level is passed to the layout as appenderLevel, alongside the
                // event.
                Console.WriteLine(layout.Format(Level, loggingEvent));

                Console.ForegroundColor = oldForegroundColor;
                Console.BackgroundColor = oldBackgroundColor;
            }
        }
    }
}
