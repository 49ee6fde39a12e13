/*
 * Resets the current joystick's mapping and saves it, then runs the inherited StartGameButton
 * click.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
    public class ResetGamepadButton : StartGameButton
    {
        protected override void OnClick()
        {
            var gm = new GamepadMapping();
            gm.Load();
            gm.ResetCurrentJoy();
            gm.Save();

            base.OnClick();
        }


    }
}
