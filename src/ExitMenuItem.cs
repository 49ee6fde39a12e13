/*
 * Exit button: it stops the analytics session and logs the scene name with the whole seconds since
 * this item started, then loads its scene as the base item does.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Oblerio
{
    public class ExitMenuItem : OpenSceneMenuItem
    {

        float start_time;

        protected override void OnStart()
        {
            start_time = Time.time;
            base.OnStart();
        }

        protected override void OnClick()
        {
            Analytics.StopSession();
            Analytics.LogEvent("MenuItem", "Exit", SceneManager.GetActiveScene().name, (long)(Time.time - start_time));
            
            base.OnClick();
        }
    }

}
