using UnityEngine;

namespace Oblerio
{
    /// This menu button closes a network game
    public class CloseGameButton : MenuButton
    {
        public string Level;

        protected override void OnClick()
        {
            if (!enabled) return;
            enabled = false; // Don't let user to click twice.

            Application.LoadLevel(Level);
        }
    }
}
