/*
 * Clicking hides CloseMenu and shows OpenMenu. If an object named MenuCamera exists, it is moved
 * to (0, 0, -1).
 */
using UnityEngine;

namespace Oblerio
{
    public class SwitchMenuButton : MenuButton
    {
        public GameObject OpenMenu;
        public GameObject CloseMenu;

        protected override void OnClick()
        {
            CloseMenu.SetActive(false);
            OpenMenu.SetActive(true);

            var menuCamera = GameObject.Find("MenuCamera");
            if (menuCamera != null) menuCamera.transform.position = new Vector3(0, 0, -1);
        }
    }
}
