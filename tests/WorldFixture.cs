using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Oblerio.Tests
{
	/// <summary>
	/// The engine stand-in is one world per process: each test starts from an empty world with its
	/// own PlayerPrefs folder.
	/// </summary>
	public abstract class WorldTest : IDisposable
	{
		protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "oblerio-tests", Guid.NewGuid().ToString("N"));

		protected WorldTest()
		{
			Host.Echo = false;
			Host.Reset();
			Application.persistentDataPath = DataPath;
			Application.bundleIdentifier = "com.oblerio.jmpr2";
			Application.version = "1.0";
		}

		public virtual void Dispose()
		{
			Host.Reset();
			if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
		}

		/// <summary>Sets a field as the inspector would, private [SerializeField] ones included.</summary>
		internal static void Set(object target, string field, object value)
		{
			for (var t = target.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(target, value); return; }
			}
			throw new ArgumentException(field);
		}
	}
}
