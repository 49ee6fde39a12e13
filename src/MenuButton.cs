/*
 * Base class for menu buttons. A caller drives it through Focus, Unfocus and Click, and subclasses
 * react by overriding OnStart, OnFocus, OnUnfocus and OnClick. Focus and Unfocus fade the attached
 * Image between two colors and slide the button along its forward axis. Each runs in a coroutine
 * whose handle is kept, so a new call can stop the previous one first. Start must run before the
 * first Focus, because it caches the Image and both positions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Oblerio
{
    /// A generic button with a lot of interface functions. Inherit from this class to get the desired behavior.
    public class MenuButton : MonoBehaviour
    {
        public Color InFocusColor = Color.white;
        public Color OutFocusColor = Color.grey;
        public float InFocusZoom = 0.5f;

        // Locals
        protected Coroutine colorChangeCoroutine;
        protected Coroutine zoomCoroutine;

        protected Image image;
        protected Vector3 out_focus_pos;
        protected Vector3 in_focus_pos;

        void Start()
        {
            image = GetComponent<Image>();
            image.color = OutFocusColor; // set colors

            out_focus_pos = transform.position;
            // The negative forward offset moves the button back along its forward axis. With
            // position (0,0,0), forward (0,0,1) and InFocusZoom 0.5, in_focus_pos is (0,0,-0.5).
            in_focus_pos = transform.position + transform.forward * (-InFocusZoom);

            OnStart(); // call derived function
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnFocus()
        {
        }

        protected virtual void OnUnfocus()
        {
        }

        /// Focuses on this button, changes its color, scale and launches the focus function.
        public void Focus()
        {
            if (colorChangeCoroutine != null) StopCoroutine(colorChangeCoroutine);
            if (zoomCoroutine != null) StopCoroutine(zoomCoroutine);

            colorChangeCoroutine = StartCoroutine(fade_color(OutFocusColor, InFocusColor));
            zoomCoroutine = StartCoroutine(zoom(in_focus_pos));

            OnFocus();
        }

        /// Un-focuses on this button, changes its color, scale and launches the unfocus function.
        public void Unfocus()
        {
            if (colorChangeCoroutine != null) StopCoroutine(colorChangeCoroutine);
            if (zoomCoroutine != null) StopCoroutine(zoomCoroutine);

            // Coroutines cannot start on an inactive object, so a hidden button snaps straight to
            // its unfocused color and position.
            if (isActiveAndEnabled)
            {
                colorChangeCoroutine = StartCoroutine(fade_color(InFocusColor, OutFocusColor));
                zoomCoroutine = StartCoroutine(zoom(out_focus_pos));
            } else
            {
                image.color = OutFocusColor;
                transform.position = out_focus_pos;
            }

            OnUnfocus();
        }

        IEnumerator fade_color(Color from, Color to)
        {
            // Unscaled time keeps the fade running while the game is paused. i grows by twice the
            // frame time, so the fade lasts about half a second, and the final assignment lands
            // exactly on the target.
            for (float i = 0; i < 1; i += Time.unscaledDeltaTime * 2)
            {
                image.color = Color.Lerp(from, to, i);
                yield return null;
            }
            image.color = to;
        }

        IEnumerator zoom(Vector3 to_pos)
        {
            var from_pos = transform.position;
            for (float i = 0; i < 1; i += Time.unscaledDeltaTime * 2)
            {
                transform.position = Vector3.Lerp(from_pos, to_pos, i);
                yield return null;
            }
            transform.position = to_pos;
        }

        protected virtual void OnClick()
        {
        }

        /// Launches the click function.
        public void Click()
        {
            OnClick();
        }

        protected void SetText(string name, string value)
        {
            // Looks up a child by name. If the child or its Text component is missing, nothing
            // changes.
            var levelT = transform.FindChild(name);
            if (levelT != null)
            {
                var text = levelT.GetComponent<Text>();
                if (text != null)
                {
                    text.text = value;
                }
            }
        }
    }
}
