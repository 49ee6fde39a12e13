/*
 * Draws the attached line from the object's position straight up to height 70 and scrolls its
 * shared material's texture each frame.
 */
using UnityEngine;

namespace Oblerio
{
    public class PointLight : MonoBehaviour
    {
        LineRenderer line;

        void Start()
        {
            line = GetComponent<LineRenderer>();
            line.SetPosition(0, transform.position);
            line.SetPosition(1, new Vector3(transform.position.x, 70, transform.position.z));
        }

        void Update()
        {
            line.sharedMaterial.mainTextureOffset += new Vector2(Time.deltaTime / 50, Time.deltaTime / 50);
        }
    }

}
