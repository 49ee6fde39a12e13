/*
 * Keeps one persistent instance that queues JSON requests and posts them one at a time as forms
 * tagged with platform, bundle, version and a per-install key. A single coroutine drains the
 * queue. A failed post is retried every five seconds until it succeeds, and the requests behind it
 * wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Oblerio
{
    [DisallowMultipleComponent]
    public class ServerApi : MonoBehaviour
    {
        public static ServerApi Instance;

        string install_key = string.Empty;

        AnalyticsApi analytics;
        bool dev = false;

        public string ApiPath = "https://analytics.example/api/1";

        bool no_connection;

        public System.Collections.Generic.Queue<SimpleJSON.JSONClass> request_quene;
        Coroutine coroutine;

        WaitForSeconds request_retry_wait;

        void Awake()
        {
            if (Instance != null)
            {
                Destroy(this.gameObject);
                return;
            }
            DontDestroyOnLoad(this.gameObject);

            Instance = this;

            request_quene = new Queue<SimpleJSON.JSONClass>();

            request_retry_wait = new WaitForSeconds(5f);

            analytics = GetComponent<AnalyticsApi>();

            read_install_key();            
        }

        /// <summary>
        /// The key is a random GUID made on first run and kept in PlayerPrefs, so it stays the same
        /// across sessions.
        /// </summary>
        void read_install_key()
        {
            install_key = PlayerPrefs.GetString("app.install.key");

            if (string.IsNullOrEmpty(install_key))
            {
                install_key = Guid.NewGuid().ToString();

                PlayerPrefs.SetString("app.install.key", install_key);
                PlayerPrefs.Save();
            }
        }
        
        public void AddRequest(SimpleJSON.JSONClass req)
        {
            request_quene.Enqueue(req);

            // Only one sender runs. While it is busy, or while this component is disabled, new
            // requests wait in the queue until a later call starts it.
            if (Instance.coroutine == null && enabled)
            {
                Instance.coroutine = Instance.StartCoroutine(Instance.send_requests());
            }
        }

        IEnumerator send_requests()
        {
            // Waiting one frame lets requests queued in the same frame join this pass.
            yield return null;

            while (request_quene.Count > 0)
            {
                var req = request_quene.Dequeue();

                var form = new WWWForm();
                form.AddField("env", this.dev ? "dev" : "prod");
                form.AddField("type", "None");
                form.AddField("platform", Application.platform.ToString());
                form.AddField("bundle", Application.bundleIdentifier);
                form.AddField("install", install_key);
                form.AddField("version", Application.version);
                // Each request must carry url and data keys, and data is sent as JSON text.
                form.AddField("data", req["data"].ToString());

                var www = new WWW(req["url"].Value, form);
                yield return www;

                while (!String.IsNullOrEmpty(www.error))
                {
                    yield return request_retry_wait;

                    www = new WWW(req["url"].Value, form);
                    yield return www;
                }
            }

            // Clearing the handle lets the next AddRequest start a new sender.
            coroutine = null;
        }
    }
}
