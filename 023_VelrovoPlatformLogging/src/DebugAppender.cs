/*
 * Appender that holds a layout, defaulting to DefaultLayout, inherits the level filter from
 * AppenderBase and reports that it cannot snapshot.
 */
namespace Velrovo.Platform.Logging
{
    public class DebugAppender : AppenderBase
    {
        private readonly ILayout layout;

        public DebugAppender() : this(new DefaultLayout()) { }
        public DebugAppender(ILayout layout)
        {
            this.layout = layout;
        }
        
        public override bool CanSnapshot => false;

        protected override void AppendFilteredEvent(LoggingEvent loggingEvent)
        {
        }
    }
}
