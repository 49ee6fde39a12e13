/*
 * Once at start, appends "v" and the application version to the Text component on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
    public class AppendGameVersion : MonoBehaviour
    {
        private void Start() {
            var text = GetComponent<Text>();
            text.text += "v" + Application.version;
        }
    }
}
