/*
 * When the player enters the trigger, it waits Delay seconds, averages the frame rate over the
 * next second, and sends that average with the device model and lens-correction state to
 * analytics. Only one measurement runs at a time, and with Once set the component disables itself
 * afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Oblerio
{
public class PerformanceLogTrigger : MonoBehaviour {

    public float Delay;
    public bool Once = true;

    private float accum = 0;
    private float frames = 0;
    private float timeleft;

    private Coroutine coroutine;

    void OnTriggerEnter(Collider other)
    {
        // Skipped when no LensCorrectionManager instance exists, because its enabled state is part
        // of the logged event.
        if (!enabled || !other.CompareTag("Player") || coroutine != null || LensCorrectionManager.Instance == null)
            return;

        coroutine = StartCoroutine(log());
    }

    IEnumerator log()
    {
        //wait for fps to stabilize
        if (Delay > 0)
            yield return new WaitForSeconds(Delay);

        timeleft = 1;    // Start counting the realtime

        accum = 0;
        frames = 0;

        // Run until 1 second has passed
        while (timeleft > 0)
        {
            yield return null;
            timeleft -= Time.deltaTime;
            // Increment the frame counter
            // Realtime since last frame (unscaled)
            accum += Time.timeScale / Time.deltaTime;
            frames++;
        }

        AnalyticsApi.LogEvent(
            gameObject.name, "fps.trigger",
            "fps", (accum / frames).ToString(),
            "device", SystemInfo.deviceModel,
            "lens", LensCorrectionManager.Instance.enabled.ToString()
        );

        coroutine = null;
        if (Once)
            enabled = false;
    }
}
}
