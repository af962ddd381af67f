using System;

namespace Velrovo.IXNERO.BusinessLayer.Bindings;

public interface IAccount : IDisposable
{
    event ConnectionStateChangedHandler ConnectionStateChanged;
    Identity Identity { get; }
    int Id { get; }
    string Alias { get; }
    string Username { get; }
    string Server { get; }
    bool IsConnected { get; }
    bool IsConnecting { get; }
    void Login();
    void Logout();
    void UpdatePassword(string newPassword);
}

public class ConnectionStateEventArgs : EventArgs
{
    public bool IsConnected { get; }

    public ConnectionStateEventArgs(bool isConnected)
    {
        IsConnected = isConnected;
    }
}
