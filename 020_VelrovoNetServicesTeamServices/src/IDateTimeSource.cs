/*
 * Supplies the current time through an interface, so each implementation decides what Now returns.
 */
using System;

namespace Velrovo.Net.Services.TeamServices;

public interface IDateTimeSource
{
    DateTime Now { get; }
}
