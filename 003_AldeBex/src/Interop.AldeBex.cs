/*
 * Bridges the COM connection-point event model to .NET-style add/remove handler methods for five
 * session events: state change, client joined, client changed, client left and error. The first
 * handler added for any event looks up the connection point on the container passed to the
 * constructor. Each handler then gets its own sink helper, registered with Advise and kept in a
 * shared list. Removing a handler unregisters its helper, and when the list empties the connection
 * point is released so that the next add looks it up again. Every add and remove locks on the
 * instance, so they are serialised with each other.
 */
namespace AldeBex
{
    using System;
    using System.Runtime.InteropServices;

    [CLSCompliant(false), ComVisible(false)]
    internal sealed partial class _IFvwSessionEvents_EventProvider : _IFvwSessionEvents_Event, IDisposable
    {
        /// <summary>
        /// Comes from the constructor and is read only by Init, which may run more than once over
        /// the object's life.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds one sink helper per added handler, across all five events. It is null before the
        /// first add and again after the last removal.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// A null value is the signal that each add method uses to call Init first.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Looks up the connection point for the event interface and starts an empty helper list.
        /// Callers run it under the instance lock whenever the connection point is null.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
            Guid g;
            // These 16 bytes form the interface identifier that is passed by reference to
            // FindConnectionPoint.
            g = new System.Guid(new byte[] { 0xc2, 0x3, 0x5d, 0xbe, 0xa8, 0x39, 0x12, 0x44, 0xba, 0x7a, 0xe6, 0xc5, 0x54, 0x2e, 0x36, 0x3 });
            m_ConnectionPointContainer.FindConnectionPoint(ref g, out pCP);
            m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)(object)pCP;
            // Replaces any earlier list, so a reconnection always starts with no helpers.
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Each call registers a separate sink, even for a handler that is already added. Adding
        /// the same delegate twice makes two Advise calls, and both sinks stay registered until
        /// remove is called twice.
        /// </summary>
        public void add_StateChange(_IFvwSessionEvents_StateChangeEventHandler h)
        {
            _IFvwSessionEvents_SinkHelper helper;
            int cookie;

            lock (this)
            {
                // The connection is made lazily, so creating the provider does not touch the COM
                // object.
                if (m_ConnectionPoint == null) Init();

                helper = new _IFvwSessionEvents_SinkHelper();
                cookie = 0;

                // The helper object is the sink passed to the connection point. The returned
                // cookie is stored on the helper because Unadvise needs that value later.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                // Only this one delegate field is set, so the remove methods for the other four
                // events never match this helper.
                helper.m_StateChangeDelegate = h;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Unregisters the first helper whose state-change delegate equals h. Delegate equality
        /// compares target and method, so a new delegate built over the same method still matches.
        /// If h is unknown or nothing was ever added, the method does nothing.
        /// </summary>
        public void remove_StateChange(_IFvwSessionEvents_StateChangeEventHandler h)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    _IFvwSessionEvents_SinkHelper helper;
                    int cnt;
                    // The count is read before removal. The loop breaks right after RemoveAt, so
                    // the shrinking list never invalidates the index.
                    cnt = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < cnt; index++)
                    {
                        helper = (_IFvwSessionEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if ((helper.m_StateChangeDelegate != null) && (helper.m_StateChangeDelegate.Equals(h)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // A count of one before removal means the list is now empty. In that
                            // case the connection point is released and both fields are cleared,
                            // which forces Init on the next add. For example, add A and add B
                            // (count 2), then remove A: cnt is 2, so the connection stays.
                            // Removing B then sees cnt 1 and releases it.
                            if (cnt == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works like add_StateChange, but stores the handler in the client-joined delegate field
        /// of a new, separately advised helper.
        /// </summary>
        public void add_ClientJoined(_IFvwSessionEvents_ClientJoinedEventHandler h)
        {
            _IFvwSessionEvents_SinkHelper helper;
            int cookie;

            lock (this)
            {
                if (m_ConnectionPoint == null) Init();

                helper = new _IFvwSessionEvents_SinkHelper();
                cookie = 0;

                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_ClientJoinedDelegate = h;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Matches only helpers with the client-joined field set. Removing the last helper of any
        /// event type releases the shared connection point.
        /// </summary>
        public void remove_ClientJoined(_IFvwSessionEvents_ClientJoinedEventHandler h)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    _IFvwSessionEvents_SinkHelper helper;
                    int cnt;
                    cnt = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < cnt; index++)
                    {
                        helper = (_IFvwSessionEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if ((helper.m_ClientJoinedDelegate != null) && (helper.m_ClientJoinedDelegate.Equals(h)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (cnt == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works like the other add methods, but fills only the client-changed delegate field of
        /// its helper.
        /// </summary>
        public void add_ClientChanged(_IFvwSessionEvents_ClientChangedEventHandler h)
        {
            _IFvwSessionEvents_SinkHelper helper;
            int cookie;

            lock (this)
            {
                if (m_ConnectionPoint == null) Init();

                helper = new _IFvwSessionEvents_SinkHelper();
                cookie = 0;

                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_ClientChangedDelegate = h;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Searches the shared list for the first equal client-changed delegate. The empty-list
        /// release applies across all event types, not per event.
        /// </summary>
        public void remove_ClientChanged(_IFvwSessionEvents_ClientChangedEventHandler h)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    _IFvwSessionEvents_SinkHelper helper;
                    int cnt;
                    cnt = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < cnt; index++)
                    {
                        helper = (_IFvwSessionEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if ((helper.m_ClientChangedDelegate != null) && (helper.m_ClientChangedDelegate.Equals(h)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (cnt == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works like the other add methods, but fills only the client-left delegate field of its
        /// own helper and cookie.
        /// </summary>
        public void add_ClientLeft(_IFvwSessionEvents_ClientLeftEventHandler h)
        {
            _IFvwSessionEvents_SinkHelper helper;
            int cookie;

            lock (this)
            {
                if (m_ConnectionPoint == null) Init();

                helper = new _IFvwSessionEvents_SinkHelper();
                cookie = 0;

                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_ClientLeftDelegate = h;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Removes at most one matching client-left helper per call, so a handler added twice needs
        /// two removals.
        /// </summary>
        public void remove_ClientLeft(_IFvwSessionEvents_ClientLeftEventHandler h)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    _IFvwSessionEvents_SinkHelper helper;
                    int cnt;
                    cnt = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < cnt; index++)
                    {
                        helper = (_IFvwSessionEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if ((helper.m_ClientLeftDelegate != null) && (helper.m_ClientLeftDelegate.Equals(h)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (cnt == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registers an error handler with its own helper and cookie, in the same way as the other
        /// add methods.
        /// </summary>
        public void add_Error(_IFvwSessionEvents_ErrorEventHandler h)
        {
            _IFvwSessionEvents_SinkHelper helper;
            int cookie;

            lock (this)
            {
                if (m_ConnectionPoint == null) Init();

                helper = new _IFvwSessionEvents_SinkHelper();
                cookie = 0;

                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_ErrorDelegate = h;
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// Error-handler removal follows the same rules: first match only, Unadvise by the stored
        /// cookie, and release on the last helper.
        /// </summary>
        public void remove_Error(_IFvwSessionEvents_ErrorEventHandler h)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    _IFvwSessionEvents_SinkHelper helper;
                    int cnt;
                    cnt = m_aEventSinkHelpers.Count;
                    for (int index = 0; index < cnt; index++)
                    {
                        helper = (_IFvwSessionEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if ((helper.m_ErrorDelegate != null) && (helper.m_ErrorDelegate.Equals(h)))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (cnt == 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Only stores the container. A COM object that does not implement
        /// IConnectionPointContainer makes the cast throw InvalidCastException here. A null
        /// container is accepted, but Init would fail on the first add.
        /// </summary>
        public _IFvwSessionEvents_EventProvider(object container)
        {
            m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)container;
        }

        /// <summary>
        /// Calls ReleaseEventSinks, then tells the runtime not to run a finalizer for this
        /// instance.
        /// </summary>
        public void Dispose()
        {
            ReleaseEventSinks();
            GC.SuppressFinalize(this);
        }
    }
}
