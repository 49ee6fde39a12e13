/*
 * A NetworkBehaviour with one inspector-set float and a FixedUpdate that does nothing.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
public class SyncPos : NetworkBehaviour {
    [SerializeField] private float Field;

	private void FixedUpdate() {
	}
}
}
