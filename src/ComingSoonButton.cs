/*
 * Shows a hidden image while the button has focus. Focusing activates the image and slides it to
 * in_focus_pos, and unfocusing slides it back to out_focus_pos, then hides it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace Oblerio
{
    public class ComingSoonButton : MenuButton
    {
        public UnityEngine.UI.Image Image;
        public float InFocusZoom2 = 0.5f;

        void Awake()
        {
            Image.gameObject.SetActive(false);

            out_focus_pos = transform.position;
            in_focus_pos = transform.position + transform.forward * (-InFocusZoom2);
        }

        protected override void OnFocus()
        {
            // OnFocus runs right after the base Focus has started its own zoom, and zoomCoroutine
            // is shared, so stopping it here also halts that button zoom.
            if (zoomCoroutine != null) StopCoroutine(zoomCoroutine);

            Image.gameObject.SetActive(true);
            zoomCoroutine = StartCoroutine(zoom(in_focus_pos, false));
        }

        protected override void OnUnfocus()
        {
            if (zoomCoroutine != null) StopCoroutine(zoomCoroutine);
            zoomCoroutine = StartCoroutine(zoom(out_focus_pos, true));
        }

        IEnumerator zoom(Vector3 to_pos, bool deactivate)
        {
            var from_pos = Image.transform.position;
            // Scaled time is used here, so the slide takes about half a second and makes no
            // progress while Time.timeScale is zero.
            for (float i = 0; i < 1; i += Time.deltaTime * 2)
            {
                Image.transform.position = Vector3.Lerp(from_pos, to_pos, i);
                yield return null;
            }
            Image.transform.position = to_pos;
            if (deactivate) Image.gameObject.SetActive(false);
        }

    }
}
