/*
 * Serializable app store settings: a test-mode flag, and an app ID and key that start empty.
 */
using UnityEngine;

namespace AppStoresSupport
{
	[System.Serializable]
	public class AppStoreSetting
	{
		public bool IsTestMode;
		public string AppID = string.Empty;
		public string AppKey = string.Empty;
	};
}
