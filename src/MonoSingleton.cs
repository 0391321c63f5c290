using UnityEngine;

/// <summary>
/// The one T in the scene, reached as MonoSingleton&lt;T&gt;.Instance or T.Instance. It is made on
/// its own GameObject at first use, and made again once that object has been destroyed.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
	private static T mInstance;

	public static T Instance {
		get {
			// A destroyed object compares equal to null.
			if (mInstance == null) {
				mInstance = new GameObject(typeof(T).Name).AddComponent<T>();
			}
			return mInstance;
		}
	}
}
