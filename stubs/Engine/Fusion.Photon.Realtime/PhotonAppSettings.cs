// Stand-in for Photon's app settings asset (Fusion.Photon.Realtime): holds the Fusion App Id.
using System;
using UnityEngine;

namespace Fusion.Photon.Realtime
{
    public class PhotonAppSettings : ScriptableObject
    {
        public FusionAppSettings AppSettings = new FusionAppSettings();
    }

    [Serializable]
    public class FusionAppSettings
    {
        public string AppIdFusion;
    }
}
