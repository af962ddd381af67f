/*
 * Generic event handler for finished typed requests, which receives the sender and typed event
 * arguments.
 */
using Velrovo.UniConnect.Crown.ApiObjects;
using Velrovo.UniConnect.Crown.Channels;

namespace Velrovo.UniConnect.Crown.Requests;

public delegate void FinishedEventHandler<T>(object sender, FinishedEventArgs<T> e) where T : ApiObject;
