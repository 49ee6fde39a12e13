/*
 * Each frame moves this object a tenth of the remaining way toward the player's position plus the
 * fixed Shift offset.
 */
using UnityEngine;

namespace Oblerio
{
    public class AlignTopDownCamera : MonoBehaviour
    {

        public MoveTopDownPlayer Player;
        public Vector3 Shift;

        void Update()
        {
            transform.position = Vector3.Lerp(transform.position, Player.transform.position + Shift,0.1f);
        }
    }
}
