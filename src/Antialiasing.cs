using UnityEngine;

/// <summary>
/// Put on the camera that draws the scene: that camera renders into RenderTexture, the
/// multisampled texture asset RenderTexture/Antialiasing, which TextureRenderer's camera then
/// shows in place of its own image.
/// </summary>
public class Antialiasing : MonoBehaviour
{
	public static RenderTexture RenderTexture;

	void Awake()
	{
		if (RenderTexture == null) {
			RenderTexture = Resources.Load<RenderTexture>("RenderTexture/Antialiasing");
		}
		GetComponent<Camera>().targetTexture = RenderTexture;
	}
}
