/// <summary>
/// One lazily made instance of T, reached as Singleton&lt;T&gt;.Instance or, for a class deriving
/// from it, as T.Instance.
/// </summary>
public class Singleton<T> where T : class, new()
{
	private static T mInstance;

	public static T Instance {
		get {
			if (mInstance == null) {
				mInstance = new T();
			}
			return mInstance;
		}
	}

	/// <summary>
	/// Lets plain managers clone assets the way a MonoBehaviour does.
	/// </summary>
	protected static TObject Instantiate<TObject>(TObject original) where TObject : UnityEngine.Object
	{
		return UnityEngine.Object.Instantiate(original);
	}
}
