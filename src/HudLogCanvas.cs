/*
 * A static on-screen log. Write adds a message as a new row at the top of a stack, trims the stack
 * to MessageLimit rows, and removes the row after a display time. The instance set last in Awake
 * serves every static call, and each message runs as a coroutine on it. sort_list lays the rows
 * out top-down by height and fades each lower row's panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Oblerio
{
    public class HudLogCanvas : MonoBehaviour
    {

        /// <summary>
        /// Set in Awake. While it is null, the static Write drops messages without error.
        /// </summary>
        private static HudLogCanvas Instance;

        public HudLogRow HudLogRowPrefab;
        public float PositionLerp = 10;
        public int MessageLimit = 4;
        private List<HudLogRow> rows = new List<HudLogRow>();

        void Awake()
        {
            Instance = this;
        }

        IEnumerator Write(string msg, float show_time)
        {
            var new_row = (HudLogRow)Instantiate(Instance.HudLogRowPrefab);
            new_row.transform.SetParent(Instance.transform, false);
            new_row.Text.text = msg.ToString();
            // The newest row goes in at index 0, so list order matches the top-to-bottom display
            // order.
            Instance.rows.Insert(0, new_row);

            //нужно ждать пока во время спавна новая строчка получит размер
            yield return null;
            sort_list();

            // The rows past the limit are the oldest. With a limit of 4 and five rows, index 4 is
            // destroyed.
            while (Instance.rows.Count > MessageLimit) {
                var last_row = Instance.rows[MessageLimit];
                Destroy(last_row.gameObject);
                Instance.rows.Remove(last_row);
            }

            yield return new WaitForSeconds(show_time);
            // Newer messages may already have trimmed this row, in which case it is not removed
            // again.
            if (Instance.rows.Contains(new_row)) {
                Instance.rows.Remove(new_row);
                Destroy(new_row.gameObject);
                sort_list();
            }
        }

        private void sort_list()
        {
            HudLogRow prev = null;
            for (var i = 0; i < Instance.rows.Count; i++) {
                var next = Instance.rows[i];
                var rt = next.transform as RectTransform;

                var position = rt.localPosition;
                if (prev == null) {
                    position.y = 0;
                } else {
                    // Each row sits directly below the previous one: a top row at y 0 with height
                    // 30 puts the next row at y -30.
                    position.y = prev.transform.localPosition.y - (prev.transform as RectTransform).rect.height;
                }
                rt.localPosition = position;

                var color = next.Image.color;
                // Alpha drops by 0.1 for each row below the top, so a panel starting at 0.8 shows
                // 0.8, 0.7, 0.6 and 0.5.
                color.a = next.InitPanelAlpha - 0.1f * i;
                next.Image.color = color;

                prev = next;
            }
        }


        public static void Write(object msg)
        {
            // The default display time is 8 seconds.
            Write(msg, 8);
        }

        public static void Write(object msg, float show_time)
        {
            if (Instance == null || msg == null) {
                return;
            }
            Instance.StartCoroutine(Instance.Write(msg.ToString(), show_time));
        }
    }
}
