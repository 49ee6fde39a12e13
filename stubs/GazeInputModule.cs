// A plain stand-in written for this project for GazeInputModule, the VR gaze input plug-in
// (an event-system input module that points with the head). Here it is an empty component.
using UnityEngine;

public class GazeInputModule : MonoBehaviour
{
}
