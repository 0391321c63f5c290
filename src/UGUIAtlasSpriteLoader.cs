using UnityEngine;

/// <summary>
/// Loads UI sprites packed by atlas: each atlas is a Resources folder of that name, so
/// Load("energy_bg", "GameUI") loads "GameUI/energy_bg". A missing sprite gives null.
/// </summary>
public class UGUIAtlasSpriteLoader : Singleton<UGUIAtlasSpriteLoader>
{
	public Sprite Load(string spriteName, string atlasName)
	{
		return Resources.Load<Sprite>(atlasName + "/" + spriteName);
	}
}
