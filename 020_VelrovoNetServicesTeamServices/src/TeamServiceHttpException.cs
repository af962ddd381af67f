/*
 * Exception that carries only a caller-supplied message, passed to the base Exception.
 */
using System;

namespace Velrovo.Net.Services.TeamServices
{
    public class TeamServiceHttpException : Exception
    {
        public TeamServiceHttpException(string errorMessage) : base(errorMessage)
        {
        }
    }
}
