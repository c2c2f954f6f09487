// Stand-in for the InternetReachabilityVerifier plugin: the network status, which the host sets; a change calls
// statusChangedDelegate.
using UnityEngine;

public class InternetReachabilityVerifier
{
    /// <summary>
    /// The plugin's Status also has Error and Mismatch; this stub lacks both.
    /// </summary>
    public enum Status { Offline, PendingVerification, NetVerified }

    public delegate void StatusChangedDelegate(Status newStatus);

    static InternetReachabilityVerifier instance;

    static InternetReachabilityVerifier()
    {
        Engine.Resetting += () => instance = null;
    }

    public static InternetReachabilityVerifier Instance
    {
        get { return instance ?? (instance = new InternetReachabilityVerifier()); }
    }

    public StatusChangedDelegate statusChangedDelegate;
    Status current = Status.PendingVerification;

    public Status status
    {
        get { return current; }
        set
        {
            if (current == value) return;
            current = value;
            if (statusChangedDelegate != null) statusChangedDelegate(value);
        }
    }
}
