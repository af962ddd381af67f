/*
 * Carries the outcome of fetching one team member's avatar: a success flag, the member id, the
 * image bytes if any, and an optional exception. All properties are publicly settable, so either
 * constructor can build it.
 */
using System;

namespace Velrovo.Net.Services.TeamServices
{
    public class AvatarRequestResult
    {
        public bool Success { get; set; }
        public long TeamMemberId { get; set; }
        public byte[]? Image { get; set; }

        public Exception? Exception { get; set; }

        /// <summary> Required for EF </summary>
        public AvatarRequestResult()
        {

        }

        /// <summary>
        /// The exception is optional and stays null unless a caller passes one.
        /// </summary>
        public AvatarRequestResult(bool success, long teamMemberId, byte[]? image, Exception? exception = null)
        {
            Success = success;
            TeamMemberId = teamMemberId;
            Image = image;
            Exception = exception;
        }
    }
}
