// Stand-in for the Unity engine: low-level networking enums.
namespace UnityEngine.Networking
{
    /// <summary>
    /// This stub has fewer values than Unity, and their numbers differ from Unity's.
    /// </summary>
    public enum QosType
    {
        ReliableSequenced,
        Reliable,
        UnreliableSequenced,
        ReliableFragmented
    }

    public enum ConnectionAcksType
    {
        Acks32
    }

    public enum ReactorModel
    {
        SelectReactor
    }

    public enum NetworkEventType
    {
        DataEvent,
        ConnectEvent,
        DisconnectEvent,
        Nothing
    }

    public enum NetworkError
    {
        Ok,
        WrongHost,
        WrongConnection,
        WrongChannel,
        NoResources,
        BadMessage,
        Timeout,
        MessageToLong,
        WrongOperation,
        VersionMismatch,
        CRCMismatch,
        DNSFailure,
        UsageError
    }
}
