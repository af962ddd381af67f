/*
 * Declares the contract for starting, stopping and reconnecting through an exposed IApiCore. It
 * adds events for channel state, login completion and emergency shutdown, temporary credentials,
 * configuration updates and problem reporting.
 */
using System;
using Velrovo.UniConnect.Crown;

namespace Velrovo.IXNERO.BusinessLayer.Crown
{
    public interface ICrownAPIManager
    {
        bool IsAPIUpAndRunning { get; }
        string TempPassword { get; set; }
        string TempUserName { get; set; }
        
        event EventHandler ApiChannelStateChanged;
        event EventHandler EmergencyShutdown;
        event EventHandler LoginFinished;
        IApiCore ApiCore { get; }
        void ConfigurationChanged(string apiConfiguration);
        void Reconnect();
        void SendProblemReport(string callId, string comment);
        void SimulateSpam(int repetitions);
        /// <summary>
        /// Credentials and hot-desking id default to empty strings and logging defaults to off, so
        /// a caller may pass only the server.
        /// </summary>
        void StartCrownAPI(string server, string userName="", string passWord="", string hotDeskingId="",bool enableLogging = false);
        void StopAllChannels();
        void StopCrownAPI();
    }
}
