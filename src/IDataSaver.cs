 /// <summary>
 /// Saves and reads generic values by key; reads take a default; isCommonData defaults true.
 /// </summary>
 public interface IDataSaver
{
	void Save<T>(string key, T value, bool isCommonData = true);

	T GetValue<T>(string key, T defaultValue, bool isCommonData = true);
}
