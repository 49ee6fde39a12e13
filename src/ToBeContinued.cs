/*
 * Once a player enters the trigger, waits DelayIn seconds and then fixes the canvas 0.2 units in
 * front of the camera. It fades the image from clear to opaque black and then the text from clear
 * to opaque white. It waits DelayOut seconds and then calls Complete on the GameSession.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Oblerio
{
    public class ToBeContinued : MonoBehaviour
    {
        public Transform CameraTransform;
        public Canvas Canvas;
        public Image Image;
        public Text Text;
        public float DelayIn = 5.0f;
        public float DelayOut = 5.0f;
        public float FadeSpeed = 1.0f;
        /// <summary>
        /// Set on the first player entry so later entries do not restart the sequence.
        /// </summary>
        bool started;

        void Awake()
        {
            Canvas.gameObject.SetActive(false);
            Image.color = new Color(0, 0, 0, 0);
            Text.color = new Color(0, 0, 0, 0);
        }

        void OnTriggerEnter(Collider other)
        {
            if (!other.CompareTag("Player") || started)
            {
                return;
            }
            started = true;
            StartCoroutine("FadeOut");
        }

        IEnumerator FadeOut()
        {
            Debug.Log("FadeOut");
            yield return new WaitForSeconds(DelayIn);
            // The local position and rotation are set right after parenting, so the canvas pose in
            // world space before the move does not matter.
            Canvas.transform.SetParent(CameraTransform);
            Canvas.transform.localPosition = new Vector3(0, 0, 0.2f);
            Canvas.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            Canvas.gameObject.SetActive(true);
            var c1 = new Color(0, 0, 0, 0);
            var c2 = new Color(1, 1, 1, 0);
            var c3 = new Color(0, 0, 0, 1);
            var c4 = new Color(1, 1, 1, 1);
            // Each fade takes about 1/FadeSpeed seconds of frame time, so 1 second at the default.
            for (float f = 0.0f; f < 1; f += Time.deltaTime * FadeSpeed)
            {
                Image.color = Color.Lerp(c1, c3, f);
                yield return null;
            }
            // The text fade starts only after the image fade has finished.
            for (float f = 0.0f; f < 1; f += Time.deltaTime * FadeSpeed)
            {
                Text.color = Color.Lerp(c2, c4, f);
                yield return null;
            }
            yield return new WaitForSeconds(DelayOut);
            // Expects a GameSession in the scene when the sequence ends.
            var session = FindObjectOfType<GameSession>();
            session.Complete();
        }
    }
}
