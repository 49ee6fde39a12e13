using UnityEngine;

namespace Oblerio
{
    /// <summary>
    /// Объект нулла, который автоматически освобождается. 
    /// </summary>
    public class AutoReleasePoolItem : PoolItem
    {
        /// <summary>
        /// Время через которое он освободится
        /// </summary>
        public float Timeout;

        /// <summary>
        /// Активировать объект автоматически освобождающийся через время
        /// </summary>
        public override void Activate()
        {
            base.Activate();
            AutoRelease(Timeout);
        }

    }

}
