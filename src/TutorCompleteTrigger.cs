using UnityEngine;

namespace Oblerio
{
    /// <summary>
    /// Триггер завершения Туториала. Завершает тутори при прохождении игрока
    /// </summary>
    public class TutorCompleteTrigger : MonoBehaviour
    {
        void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Player"))
                Loader.SetTutorIsCompleted();
        }
    }
}
