/*
 * Runs the startup screen. It sets the frame rate and resolution, starts in-app purchase setup and
 * game setup, and then waits for the login callback. That callback fills the progress bar over
 * three seconds and then loads the main scene.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GiftUnityLaunch;
namespace StoneBlast{
	public class StoneBlastLaunch : MonoBehaviour {
		[SerializeField]
		Slider progress;
		private void Start() {
			// Child 1 of the slider is the fill; its X scale starts at zero and is tweened up to
			// 1.
			progress.transform.GetChild (1).GetComponent<RectTransform> ().localScale = new Vector3 (0, 1f, 1f);
			Application.targetFrameRate = 60;

			Debug.Log (string.Format ("devices resolution {0} {1}",Screen.width,Screen.height));
			// The width is fixed at 720 and the height keeps the device's aspect ratio, so a
			// 1080x1920 screen becomes 720x1280.
			float targetScreenRatio = (float)Screen.height / Screen.width;
			int width = 720;
			int height = (int)(width * targetScreenRatio);
			Screen.SetResolution (width, height, true);
			//Initialisation
			Singleton<GiftUnityIAP.GiftIAPHelper>.Instance.ConfigServerRole(GiftUnityIAP.GiftUnityIAPServerRole.None);
			Singleton<GiftUnityIAP.GiftIAPHelper>.Instance.StartInitialization(null);
			GameSetup.StartSetup();
			Singleton<GiftAppLaunchControl>.Instance.LoginSuccess = mHandlerLoginSuccess;
			// The failure callback is set to the same handler, so the bar fills and the scene
			// loads after either login outcome.
			Singleton<GiftAppLaunchControl>.Instance.LoginFailed = mHandlerLoginSuccess;
		}

		void mHandlerLoginSuccess()
		{
			// A linear tween takes the fill's X scale to 1 over 3 seconds, and the scene change
			// runs only when it completes.
			progress.transform.GetChild(1).GetComponent<RectTransform>()
			.DOScaleX(1f,3f).SetEase(Ease.Linear).OnComplete(mCompleteLoadingProgress);
		}
		void mCompleteLoadingProgress()
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene("SBMainScene");
		}
	}
}
