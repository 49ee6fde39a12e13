/*
 * Shows the session's remaining time as minutes and seconds and colours it by the local player's
 * active state. On timeout it shows FAIL if the local player was active and SUCCESS otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
	public class TimerHud : MonoBehaviour 
	{
		public Text Text;
		public Color ActiveColor;
		public Color PassiveColor;
		bool is_active;
		VrTps2GameSession session;
		LocalGamePlayer player;

		void Start ()
		{
			this.session = GameObject.FindObjectOfType<VrTps2GameSession>();
			this.player = GameObject.FindObjectOfType<LocalGamePlayer>();

			this.player.IsActiveChanged += this.IsActiveChanged;
			this.session.TimeOut += this.TimeOut;
		}

		void TimeOut()
		{
			if (this.is_active)
			{
				this.Text.text = "FAIL";
			}
			else
			{
				this.Text.text = "SUCCESS";
			}
		}
			
		void IsActiveChanged(bool is_active)
		{
			this.is_active = is_active;
			this.Text.color = is_active ? this.ActiveColor : this.PassiveColor;
		}

		void FixedUpdate ()
		{
			// Once the time reaches zero the text is no longer overwritten, so the timeout result
			// stays visible.
			if (this.session.CurrentSessionTime <= 0)
				return;
			
			// The cast happens before the division and modulo, so 75.6 seconds becomes 75 and
			// shows as 1:15.
			this.Text.text = string.Format("{0}:{1:00}", (int)this.session.CurrentSessionTime / 60, (int)this.session.CurrentSessionTime % 60);
		}
	}
}
