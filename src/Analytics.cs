/*
 * Static helpers pass events and session start and stop to the shared GoogleAnalyticsV4 tracker in
 * GASpawner.ga. An attached component reports the active scene's name as a screen view when it
 * starts and after each level load. Every call catches and drops any exception, including the one
 * raised when ga is still null, so analytics can never interrupt the game.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Oblerio
{
    public class Analytics : MonoBehaviour
    {



        public static void LogEvent(string category, string action, string label, long value)
        {
            try
            {
                GASpawner.ga.LogEvent(category, action, label, value);
            }
            catch (Exception)
            {
                
            }
        }


        void Start()
        {
            LogScreen();
        }

        void OnLevelWasLoaded()
        {
            LogScreen();
        }

        void LogScreen()
        {
            try
            {
                var scene_name = SceneManager.GetActiveScene().name;
                // The name is written to the console before the tracker call, so it shows up even
                // when that call throws.
                Debug.Log(scene_name);
                GASpawner.ga.LogScreen(scene_name);
            }
            catch (Exception)
            {
            }

        }


        public static void StartSession()
        {
            try
            {
                GASpawner.ga.StartSession();
            }
            catch (Exception)
            {
            }
        }

        public static void StopSession()
        {
            try
            {
                GASpawner.ga.StopSession();
            }
            catch (Exception)
            {
            }
        }
    }
}
