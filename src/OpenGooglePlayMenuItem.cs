using UnityEngine;

namespace Oblerio
{
    /// <summary>
    /// Перейти в Google Play по BundleID
    /// </summary>
    public class OpenGooglePlayMenuItem : MenuButton
    {
        public string BundleID;

        protected override void OnClick()
        {
            Analytics.LogEvent("MenuItem", "OpenGooglePlay", BundleID, 1);
            //Open google play from device
            Application.OpenURL("market://details?q=pname:" + BundleID + "/");
        }

        
    }
}
