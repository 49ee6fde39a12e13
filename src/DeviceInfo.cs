/*
 * Builds a one-time JSON snapshot of device, graphics, screen, application and gamepad properties
 * the first time the class is used, and hands out that same object through Value. AnalyticsApi
 * sends it with the app.start event. Because the snapshot is taken once, later changes such as a
 * newly connected gamepad or a resolution change are not reflected.
 */
using UnityEngine;
using SimpleJSON;

namespace Oblerio
{
	public static class DeviceInfo
	{
		/// <summary>
		/// Shared by all callers: Value returns this instance, not a copy, so edits made by one
		/// reader are seen by the rest.
		/// </summary>
		private static JSONClass info;

		/// <summary>
		/// A static constructor runs once, before first use, on the thread that touches the class,
		/// and the Unity calls here belong on the main thread. If any of them throws, the type
		/// fails to initialise and every later use throws too.
		/// </summary>
		static DeviceInfo()
		{
			info = new JSONClass();
			info.Add("deviceModel", new JSONData(SystemInfo.deviceModel));
			info.Add("deviceName", new JSONData(SystemInfo.deviceName));
			info.Add("deviceType", new JSONData(SystemInfo.deviceType.ToString()));
			// Numbers, flags and enums are converted with ToString, so these entries reach the
			// server as text, e.g. a processor count as "4".
			info.Add("graphicsDeviceID", new JSONData(SystemInfo.graphicsDeviceID.ToString()));
			info.Add("graphicsDeviceName", new JSONData(SystemInfo.graphicsDeviceName));
			info.Add("graphicsDeviceType", new JSONData(SystemInfo.graphicsDeviceType.ToString()));
			info.Add("graphicsDeviceVendor", new JSONData(SystemInfo.graphicsDeviceVendor));
			info.Add("graphicsDeviceVendorID", new JSONData(SystemInfo.graphicsDeviceVendorID.ToString()));
			info.Add("graphicsDeviceVersion", new JSONData(SystemInfo.graphicsDeviceVersion));
			info.Add("graphicsMemorySize", new JSONData(SystemInfo.graphicsMemorySize.ToString()));
			info.Add("graphicsMultiThreaded", new JSONData(SystemInfo.graphicsMultiThreaded.ToString()));
			info.Add("graphicsShaderLevel", new JSONData(SystemInfo.graphicsShaderLevel.ToString()));
			info.Add("maxTextureSize", new JSONData(SystemInfo.maxTextureSize.ToString()));
			info.Add("npotSupport", new JSONData(SystemInfo.npotSupport.ToString()));
			info.Add("operatingSystem", new JSONData(SystemInfo.operatingSystem));
			info.Add("processorCount", new JSONData(SystemInfo.processorCount.ToString()));
			info.Add("processorType", new JSONData(SystemInfo.processorType));
			info.Add("supportedRenderTargetCount", new JSONData(SystemInfo.supportedRenderTargetCount.ToString()));
			info.Add("supports3DTextures", new JSONData(SystemInfo.supports3DTextures.ToString()));
			info.Add("supportsAccelerometer", new JSONData(SystemInfo.supportsAccelerometer.ToString()));
			info.Add("supportsGyroscope", new JSONData(SystemInfo.supportsGyroscope.ToString()));
			info.Add("supportsComputeShaders", new JSONData(SystemInfo.supportsComputeShaders.ToString()));
			info.Add("supportsImageEffects", new JSONData(SystemInfo.supportsImageEffects.ToString()));
			info.Add("supportsInstancing", new JSONData(SystemInfo.supportsInstancing.ToString()));
			info.Add("supportsLocationService", new JSONData(SystemInfo.supportsLocationService.ToString()));
			info.Add("supportsRenderTextures", new JSONData(SystemInfo.supportsRenderTextures.ToString()));
			info.Add("supportsRenderToCubemap", new JSONData(SystemInfo.supportsRenderToCubemap.ToString()));
			info.Add("supportsShadows", new JSONData(SystemInfo.supportsShadows.ToString()));
			info.Add("supportsSparseTextures", new JSONData(SystemInfo.supportsSparseTextures.ToString()));
			info.Add("supportsStencil", new JSONData(SystemInfo.supportsStencil.ToString()));
			info.Add("supportsVibration", new JSONData(SystemInfo.supportsVibration.ToString()));
			info.Add("systemMemorySize", new JSONData(SystemInfo.systemMemorySize.ToString()));

			info.Add("screenDpi", new JSONData(Screen.dpi.ToString()));
			// Width, height and refresh rate come from Screen.currentResolution, the display mode,
			// which may differ from the size of the game window.
			info.Add("screenWidth", new JSONData(Screen.currentResolution.width.ToString()));
			info.Add("screenHeight", new JSONData(Screen.currentResolution.height.ToString()));
			info.Add("refreshRate", new JSONData(Screen.currentResolution.refreshRate.ToString()));

			// These fields identify the build and the install; dataPath and persistentDataPath are
			// file locations on this device.
			info.Add("bundleIdentifier", new JSONData(Application.bundleIdentifier));
			info.Add("cloudProjectId", new JSONData(Application.cloudProjectId));
			info.Add("companyName", new JSONData(Application.companyName));
			info.Add("dataPath", new JSONData(Application.dataPath));
			info.Add("genuine", new JSONData(Application.genuine.ToString()));
			info.Add("genuineCheckAvailable", new JSONData(Application.genuineCheckAvailable));
			info.Add("installMode", new JSONData(Application.installMode.ToString()));
			info.Add("levelCount", new JSONData(Application.levelCount.ToString()));
			info.Add("persistentDataPath", new JSONData(Application.persistentDataPath));
			info.Add("platform", new JSONData(Application.platform.ToString()));
			info.Add("productName", new JSONData(Application.productName));
			info.Add("sandboxType", new JSONData(Application.sandboxType.ToString()));
			info.Add("systemLanguage", new JSONData(Application.systemLanguage.ToString()));
			info.Add("unityVersion", new JSONData(Application.unityVersion));
			info.Add("version", new JSONData(Application.version));

			var gamepads = Input.GetJoystickNames();
			// The gamepads key is added only when at least one joystick name is reported, so a
			// missing key means none were listed.
			if (gamepads.Length > 0)
			{
				var names = new JSONArray();
				foreach	( var name in gamepads)
				{
					names.Add(new JSONData(name));
				}
				info.Add("gamepads", names);
			}
		}

		/// <summary>
		/// Reading Value is what triggers the snapshot on first access.
		/// </summary>
		public static JSONClass Value
		{
			get
			{
				return info;
			}
		}
	}
}
