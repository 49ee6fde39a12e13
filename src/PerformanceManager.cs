/*
 * A MonoBehaviour whose Start method has no body.
 */
using UnityEngine;

namespace Oblerio
{
public class PerformanceManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
}
}
