/*
 * Declares MouseLook as a MonoBehaviour with no members of its own.
 */
using UnityEngine;

namespace Oblerio
{
	public class MouseLook : MonoBehaviour
	{
	}
}
