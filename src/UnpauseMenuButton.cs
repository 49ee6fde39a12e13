/*
 * Clicking closes the parent PauseMenu with Toggle(false), unless this component is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
    public class UnpauseMenuButton : MenuButton
    {
        protected override void OnClick()
        {
            if (!enabled) return;

            GetComponentInParent<PauseMenu>().Toggle(false);
        }
    }
}
