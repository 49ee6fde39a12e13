using UnityEngine;

namespace Oblerio
{
    /// <summary>
    /// A component that reacts to being hit: source is where the hit came from, direction its
    /// direction, point where it landed and amount its damage. Returns true when the hit
    /// destroyed or killed the target.
    /// </summary>
    public interface IHitHandler
    {
        bool ApplyHit(int source_id, HitSourceType source_type, Vector3 source, Vector3 direction, Vector3 point, int amount);
    }
}
