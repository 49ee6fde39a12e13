/*
 * Keeps an ordered list of scene names for the running app variant and loads scenes from it. The
 * list is built on the first call to Restart or NextLevel, chosen by the bundle identifier, and
 * then shared by both static methods for the rest of the run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Oblerio
{
public class LevelSequence : MonoBehaviour
{
    #region Класс

    /// <summary>
    /// Ordered scene names for this app variant; null until init_levels runs, so each public method
    /// checks it first.
    /// </summary>
    static string[] levels;

    public static void Restart()
    {
        if(levels == null)
        {
             init_levels();
        }

        SceneManager.LoadScene(levels[0]);
    }
    
    public static void NextLevel()
    {
        if(levels == null)
        {
            init_levels();
        }

        // Finds the loaded scene by name and loads the entry after it; with a three-entry list and
        // the second scene loaded, i is 1 and index 2 is loaded. After the last entry comes the first.
        for(int i = 0; i < levels.Length; i++)
        {
            if(levels[i] == Application.loadedLevelName)
            {
                SceneManager.LoadScene(levels[(i + 1) % levels.Length]);
                return;
            }
        }

        // Reached when the loaded scene is not in the list, so play starts over from the first
        // entry.
        SceneManager.LoadScene(levels[0]);
    }

    static void init_levels()
    {
        string identifier = Application.bundleIdentifier;
        Debug.Log(identifier);

        // Each known identifier gets its own sequence, from two to ten scenes long.
        switch(identifier)
        {
            case "com.oblerio.jmpr":
                levels = new string[10] {
                    "Menu-04",
                    "Tutor2-01", "Tutor2-02", "Tutor2-04", "Tutor2-05", "Tutor2-06", 
                    "Collect2-01", "Collect2-02", "Collect2-04", 
                    "LeaveFeedback"
                };
                break;

            case "com.oblerio.jmpr1":
                levels = new string[9] {
                    "Tutor2-01", "Tutor2-02", "Tutor2-04", "Tutor2-05", "Tutor2-06", 
                    "Collect2-01", "Collect2-02", "Collect2-04", 
                    "Finish-01"
                };
                break;

            case "com.oblerio.jmpr2":
                levels = new string[3] {
                    "Tutor2-07", 
                    "Survive-01", 
                    "Finish-01"
                };
                break;

            case "com.oblerio.jmpr3":
                levels = new string[2] {
                    "Tutor2-07",
                    "Level2"
                };
                break;

        }
    }

    #endregion
}

}
