/*
 * Sits on a Camera and replaces that camera's output with Antialiasing.RenderTexture, discarding
 * the texture's contents after each copy. Awake turns the component off when no Camera is found.
 */
using UnityEngine;

 public class TextureRenderer : MonoBehaviour {

	 private Camera c = null;

	 public bool stereoFirstPass = true;

	 private void Awake ()
	 {
		 c = this.gameObject.GetComponent<Camera> ();
		 if(c == null) { Debug.LogError("TextureRenderer init fail! (no Camera)"); enabled = false; }
		 
	}
	 
	 private void OnRenderImage(RenderTexture source, RenderTexture destination)
	 {
		// The camera's own source image is ignored; only the shared texture is copied to the
		// destination.
		Graphics.Blit(Antialiasing.RenderTexture, destination);
		Antialiasing.RenderTexture.DiscardContents();
	}
}
