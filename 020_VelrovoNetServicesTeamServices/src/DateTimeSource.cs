using System;

namespace Velrovo.Net.Services.TeamServices
{
    /// <inheritdoc/>
    public class DateTimeSource : IDateTimeSource
    {
        /// <inheritdoc/>
        public DateTime Now => DateTime.Now;
    }
}
