/*
 * An empty component that declares no fields or methods of its own.
 */
using UnityEngine;

namespace Oblerio
{
    public class NetworkTransform : MonoBehaviour
    {

    }
}
