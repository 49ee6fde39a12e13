/*
 * A ray from CameraDirection picks the MenuButton in view and focuses it. The camera glides to a
 * spot Distance units back along that button's forward axis, and the Click action presses it.
 * Update runs cast, move and click in that order, so a click hits the button focused in the same
 * frame.
 */
namespace Oblerio
{
	using UnityEngine;

	public class AlignMenuCamera : MonoBehaviour
	{
		public float Distance = 5;
		public float Speed = 1;
		public float TargetSpeed = 2;
		public float Acceleration = 2;
		[HideInInspector]
		public Transform CameraPosition;
		[HideInInspector]
		public Transform CameraDirection;

		private Vector3 target_pos;
		private MenuButton active_button;
		private PlayerInputAction click_action;
		private float cast_timer;

		private void Start()
		{
			target_pos = CameraPosition.position;
			click_action = PlayerInput.GetAction("Click");
		}

		private void Update()
		{
			cast_button();
			update_position();
			handle_click();
		}

		private void cast_button()
		{
			// The ray is cast at most once per 0.1 seconds of unscaled time.
			if (cast_timer > 0)
			{
				cast_timer -= Time.unscaledDeltaTime;
				return;
			}

			cast_timer = 0.1f;

			RaycastHit hit;
			if (Physics.Raycast(CameraDirection.position, CameraDirection.forward, out hit))
			{
				MenuButton btn = hit.collider.GetComponent<MenuButton>();

				// Hitting a collider that has no MenuButton yields null, which unfocuses the old
				// button and clears the selection.
				if (active_button != null && active_button != btn) active_button.Unfocus();

				if(btn != null && btn != active_button) btn.Focus();

				active_button = btn;
			} 
			else if(active_button != null)
			{
				active_button.Unfocus();
				active_button = null;
			}
		}

		private void update_position()
		{
			// Easing happens in two stages: target_pos drifts toward the button at TargetSpeed and
			// the camera follows target_pos at Speed. With no button, the camera settles on the
			// last target.
			if(active_button != null) target_pos = Vector3.Lerp(target_pos, active_button.transform.position + active_button.transform.forward * -Distance, Time.unscaledDeltaTime * TargetSpeed);

			CameraPosition.position = Vector3.Lerp(CameraPosition.position, target_pos, Time.unscaledDeltaTime * Speed);
		}

		private void handle_click()
		{
			if (click_action != null && click_action.WasPressed)
			{
				if (active_button != null) active_button.Click(); else Debug.Log("[AlignMenuCamera] active_button == null");
			}
		}
	}
}
