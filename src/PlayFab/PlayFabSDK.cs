using Ionic.Zlib;
using UnityEngine;
#if !DISABLE_PLAYFABCLIENT_API
using PlayFab.ClientModels;
#endif
#if !DISABLE_PLAYFABENTITY_API
using PlayFab.DataModels;
using PlayFab.ProfilesModels;
using PlayFab.GroupsModels;
#endif
#if !DISABLE_PLAYFABSERVER_API
using PlayFab.ServerModels;
#endif

namespace PlayFab
{
    /// <summary>
    /// Callback invoked with the error returned by a PlayFab API call
    /// </summary>
    public delegate void ErrorCallback(PlayFabError error);
}
