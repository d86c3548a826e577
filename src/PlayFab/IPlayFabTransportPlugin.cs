#if ENABLE_PLAYFABCLIENT_API || ENABLE_PLAYFABSERVER_API || ENABLE_PLAYFABADMIN_API || UNITY_WSA || NETFX_CORE

namespace PlayFab
{
    public interface IPlayFabTransportPlugin : ITransportPlugin, IPlayFabPlugin
    {
        string AuthKey { get; set; }
        string EntityToken { get; set; }
    }
}

#endif
