/*
 * Declares a PlayerCamera subclass that adds no members of its own.
 */
using UnityEngine;

namespace Oblerio
{
	public class FibrumPlayerCamera : PlayerCamera
	{

	}
}
