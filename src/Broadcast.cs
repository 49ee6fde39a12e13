/*
 * An empty component that declares no fields or methods.
 */
using UnityEngine;

namespace Oblerio
{
	public class Broadcast : MonoBehaviour {
	}
}
