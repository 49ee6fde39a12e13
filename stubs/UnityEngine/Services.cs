// A plain stand-in written for this project for Unity's device services: Screen, Cursor,
// SystemInfo (this machine's real values where .NET has them, and the values of Unity's headless
// null graphics device), VRDevice and NavMeshAgent (moving straight toward its destination).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }

		public override string ToString()
		{
			return width + " x " + height + " @ " + refreshRate + "Hz";
		}
	}

	/// <summary>The window and display; there is none, so the host sets the values.</summary>
	public static class Screen
	{
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
		public static float dpi { get; set; } = 96f;
		public static Resolution currentResolution { get; set; } =
			new Resolution { width = 1920, height = 1080, refreshRate = 60 };
	}

	public enum CursorLockMode
	{
		None = 0,
		Locked = 1,
		Confined = 2,
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
	}

	public enum DeviceType
	{
		Unknown = 0,
		Handheld = 1,
		Console = 2,
		Desktop = 3,
	}

	public enum GraphicsDeviceType
	{
		OpenGL2 = 0,
		Direct3D9 = 1,
		Direct3D11 = 2,
		Null = 4,
		OpenGLES2 = 8,
		OpenGLES3 = 11,
		Metal = 16,
		OpenGLCore = 17,
		Direct3D12 = 18,
		Vulkan = 21,
	}

	public enum NPOTSupport
	{
		None = 0,
		Restricted = 1,
		Full = 2,
	}

	public static class SystemInfo
	{
		// Machine values, read once.
		static readonly Lazy<string> model = new Lazy<string>(() =>
			ReadTrimmed("/sys/devices/virtual/dmi/id/product_name") ?? "PC");
		static readonly Lazy<string> processor = new Lazy<string>(ReadProcessorType);

		public static string deviceModel => model.Value;
		public static string deviceName => Environment.MachineName;
		public static DeviceType deviceType => DeviceType.Desktop;
		public static string operatingSystem => RuntimeInformation.OSDescription;
		public static int processorCount => Environment.ProcessorCount;
		public static string processorType => processor.Value;
		/// <summary>Memory available to this process, in megabytes.</summary>
		public static int systemMemorySize =>
			(int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024L * 1024L));

		// No input hardware of a phone.
		public static bool supportsAccelerometer => false;
		public static bool supportsGyroscope => false;
		public static bool supportsLocationService => false;
		public static bool supportsVibration => false;

		// Unity's null graphics device, the one a headless player runs with.
		public static int graphicsDeviceID => 0;
		public static string graphicsDeviceName => "Null Device";
		public static GraphicsDeviceType graphicsDeviceType => GraphicsDeviceType.Null;
		public static string graphicsDeviceVendor => "Unity Technologies";
		public static int graphicsDeviceVendorID => 0;
		public static string graphicsDeviceVersion => "NULL 1.0 [1.0]";
		public static int graphicsMemorySize => 0;
		public static bool graphicsMultiThreaded => false;
		public static int graphicsShaderLevel => 0;
		public static int maxTextureSize => 0;
		public static NPOTSupport npotSupport => NPOTSupport.None;
		public static int supportedRenderTargetCount => 0;
		public static bool supports3DTextures => false;
		public static bool supportsComputeShaders => false;
		public static bool supportsImageEffects => true;
		public static bool supportsInstancing => false;
		public static bool supportsRenderTextures => true;
		public static bool supportsRenderToCubemap => false;
		public static bool supportsShadows => false;
		public static bool supportsSparseTextures => false;
		public static int supportsStencil => 0;

		static string ReadTrimmed(string path)
		{
			try
			{
				if (!File.Exists(path)) return null;
				string text = File.ReadAllText(path).Trim();
				return text.Length > 0 ? text : null;
			}
			catch (Exception)
			{
				return null;
			}
		}

		static string ReadProcessorType()
		{
			try
			{
				if (File.Exists("/proc/cpuinfo"))
				{
					foreach (string line in File.ReadLines("/proc/cpuinfo"))
					{
						int colon = line.IndexOf(':');
						if (colon > 0 && line.Substring(0, colon).Trim() == "model name")
						{
							string value = line.Substring(colon + 1).Trim();
							if (value.Length > 0) return value;
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return RuntimeInformation.ProcessArchitecture.ToString();
		}
	}

	/// <summary>The old name of UnityEngine.AI.NavMeshAgent, which the game's older scripts use.</summary>
	public class NavMeshAgent : UnityEngine.AI.NavMeshAgent
	{
	}
}

namespace UnityEngine.VR
{
	public static class VRDevice
	{
		/// <summary>No headset is ever attached here.</summary>
		public static bool isPresent => false;
	}
}

namespace UnityEngine.AI
{
	/// <summary>
	/// Walks its transform in a straight line toward the destination at speed units a second,
	/// stopping on it; there is no navigation mesh, so nothing is avoided.
	/// </summary>
	public class NavMeshAgent : Behaviour
	{
		[NonSerialized] Vector3 target;
		[NonSerialized] bool hasDestination;

		public float speed { get; set; } = 3.5f;

		public Vector3 destination
		{
			get { return hasDestination ? target : transform.position; }
			set { SetDestination(value); }
		}

		public bool SetDestination(Vector3 target)
		{
			this.target = target;
			hasDestination = true;
			return true;
		}

		void Update()
		{
			if (!hasDestination) return;
			Vector3 position = transform.position;
			Vector3 toTarget = target - position;
			float distance = toTarget.magnitude;
			float step = speed * Time.deltaTime;
			if (distance <= step || distance <= 0f)
				transform.position = target;
			else
				transform.position = position + toTarget * (step / distance);
		}
	}
}
