/*
 * Scrolls the renderer's main texture by Speed units per second using GameTime.Delta, also in edit
 * mode. Reading .material gives this renderer its own material instance, which OnDestroy destroys.
 */
using UnityEngine;

namespace Oblerio
{
[ExecuteInEditMode]
public class OffsetTexture : MonoBehaviour {

    public Vector2 Speed;
    public Color Color;

    Material mat;

    void Start()
    {
        mat = GetComponent<Renderer>().material;
    }

    void Update () {
        mat.mainTextureOffset = new Vector2(
            mat.mainTextureOffset.x + Speed.x * GameTime.Delta,
            mat.mainTextureOffset.y + Speed.y * GameTime.Delta
        );
    }

    void OnDestroy()
    {
        DestroyImmediate(mat);
    }
}
}
