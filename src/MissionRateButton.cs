/*
 * Clicking swaps which objects are visible. It then logs a level.rate analytics event with this
 * button's Question and Answer, plus the level and time stored in MissionCompleteParams.
 */
using UnityEngine;

namespace Oblerio
{
    /// This menu button sets rating to question
    public class MissionRateButton : MenuButton
    {
        public GameObject[] HideObjects;
        public GameObject[] ShowObjects;
        public string Question;
        public string Answer;

        protected override void OnClick()
        {
            foreach (var go in HideObjects)
            {
                if(go != null) go.SetActive(false);
            }
            // Objects are shown after hiding, so an object in both lists ends up active.
            foreach (var go in ShowObjects)
            {
                if (go != null) go.SetActive(true);
            }

            var missionParams = GameObject.FindObjectOfType<MissionCompleteParams>();

            // Time is truncated to whole seconds and shown as minutes:seconds, so 125.7 gives
            // "2:05".
            AnalyticsApi.LogEvent(gameObject.name, "level.rate",
                "name", missionParams.Level,
                "time", string.Format("{0}:{1:00}", ((int)missionParams.Time) / 60, ((int)missionParams.Time) % 60), 
                "question", Question,
                "answer", Answer);
        }
    }
}
