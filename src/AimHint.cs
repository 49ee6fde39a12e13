/*
 * Shows the Hint object only while this object lies within 70 degrees of where the local player's
 * head points and a ray from the head toward the hint first strikes something not tagged
 * RemotePlayer. While shown, the hint takes the head's orientation. The head is looked up once in
 * Start.
 */
using UnityEngine;

namespace Oblerio
{
	public class AimHint : MonoBehaviour 
	{
		public Transform Hint;

		LocalPlayerHead local_head;

		void Start()
		{
			this.local_head = GameObject.FindObjectOfType<LocalPlayerHead>();
			this.Hint.gameObject.SetActive(false);
		}

		void FixedUpdate ()
		{
			// A missing head or head direction is treated as permanent, so the component destroys
			// itself instead of checking again next step.
			if (this.local_head == null || this.local_head.HeadDirection == null)
			{
				GameObject.Destroy(this);
				return;
			}

			float angle = Vector3.Angle (this.local_head.HeadDirection.forward, this.transform.position - this.local_head.HeadDirection.position);
			if (angle < 70.0f)
			{
				RaycastHit hit;
				bool isHit = Physics.Raycast(this.local_head.HeadDirection.position, this.Hint.position - this.local_head.HeadDirection.position, out hit) ;
				// Hitting nothing hides the hint, and so does hitting a RemotePlayer collider.
				if (isHit && !hit.collider.CompareTag("RemotePlayer"))
				{
					this.Hint.LookAt(this.Hint.position + this.local_head.HeadDirection.rotation * Vector3.forward, this.local_head.HeadDirection.rotation * Vector3.up);

					if (!this.Hint.gameObject.activeSelf)
					{
						this.Hint.gameObject.SetActive(true);
					}
				}
				else
				{
					if (this.Hint.gameObject.activeSelf)
					{
						this.Hint.gameObject.SetActive(false);
					}
				}
			}
			else
			{
				if (this.Hint.gameObject.activeSelf)
				{
					this.Hint.gameObject.SetActive(false);
				}
			}
		}
	}
}
