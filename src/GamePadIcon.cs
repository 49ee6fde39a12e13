/*
 * Holds a gamepad's seven Image parts and makes chosen buttons blink. BlinkOn and BlinkOff add or
 * remove buttons from a list. Update pulses every listed button between DarkColor and LightColor.
 * ResetColors paints all seven parts at once.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Oblerio
{
    public class GamePadIcon : MonoBehaviour
    {
        public Image Body;
        public Image Dpad;
        public Image Start;
        public Image Action1;
        public Image Action2;
        public Image Action3;
        public Image Action4;

        public Color LightColor = Color.white;
        public Color DarkColor = Color.black;

		[HideInInspector] public Image[] Images;
        /// <summary>
        /// Buttons that are blinking now; Update recolours them every frame.
        /// </summary>
        private List<Image> blink_buttons = new List<Image>();

        void Awake()
        {
            // Built in Awake from the inspector references, so ResetColors expects all seven to be
            // assigned before it is called.
            Images = new Image[] { Body, Dpad, Start, Action1, Action2, Action3, Action4 };
        }

        public void BlinkOn(Image button)
        {
            // A button added twice is stored once, so a single BlinkOff call stops it.
            if (!blink_buttons.Contains(button))
            {
                blink_buttons.Add(button);
            }
        }

        /// <summary>
        /// Removing a button leaves it at its last pulse color until ResetColors or other code sets
        /// it.
        /// </summary>
        public void BlinkOff(Image button)
        {
            if (blink_buttons.Contains(button))
            {
                blink_buttons.Remove(button);
            }
        }

        public void ResetColors(Color color)
        {
            for (int i = 0; i < Images.Length; i++)
            {
                Images[i].color = color;
            }
        }

        void Update()
        {
            if (blink_buttons.Count == 0)
            {
                return;
            }

            // PingPong(Time.time*2, 1) goes from 0 up to 1 and back in one second, and all listed
            // buttons share that phase.
            var color = Color.Lerp(DarkColor, LightColor, Mathf.PingPong(Time.time*2, 1)); 
            for (int i = 0; i < blink_buttons.Count; i++)
            {
                blink_buttons[i].color = color;
            }
        }
    }
}
