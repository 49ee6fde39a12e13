/*
 * Shows log lines in a Text on the same GameObject, newest first. Lines written before any LogUI
 * exists are cached and replayed into it on Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Oblerio
{
	public class LogUI : MonoBehaviour 
	{
		private static LogUI instance;
		private static List<string> cache = new List<string>();
		private Text text;

		void Awake()
		{
			instance = this;
			text = GetComponent<Text>();

			foreach (var msg in cache) 
			{
				instance.text.text = msg + "\n" + instance.text.text;
			}
			cache.Clear();
		}

		public static void Write(object obj)
		{
			if (obj != null)
			{
				Write(obj.ToString());
			}
		}

		public static void Write(string msg)
		{			
			if (instance == null) 
			{
				cache.Add(msg);
				return;
			}

			// Prepends, so the latest message is always at the top.
			instance.text.text = msg + "\n" + instance.text.text;
		}
	}
}
