/*
 * Plays the chest-opening feedback and relays an animation-end callback. ShakeCamera uses the
 * camera transform that Start caches, so it must run after Start. It also spawns a ribbon effect,
 * credits the chest reward and logs the frame rate.
 */
using StoneBlast;
using UnityEngine;
using UnityEngine.UI;
using TapticPlugin;
using DG.Tweening;

public class AnimationManager : MonoBehaviour {  
    public System.Action action;
    Transform Camera;
	void Start () {
        Camera = GameObject.FindGameObjectWithTag("MainCamera").transform;
	}
	
	public void EndAnimation()
    {
        // Throws if nothing has been assigned to action.
        action.Invoke();
    }

    public void ShakeCamera()
    {
        var prefab = StoneBlastGameResourceLoader.LoadPrefab("Models/Coloured ribbon/Center");
        var effect = GameObject.Instantiate(prefab, GameObject.FindGameObjectWithTag("BossStage").transform.GetChild(0));
       
        var effectTransform = effect.transform;
        effectTransform.localPosition = new Vector3(0, 2.8f, -3f);
        effectTransform.localRotation = Quaternion.Euler(Vector3.up);

        Camera.DOShakePosition(0.3f, Vector3.up * 0.2f, 10, 90.0f, false);

        GameObject.Destroy(effect.gameObject, 2.5f);
        TapticManager.Impact(ImpactFeedback.Midium);
        StoneBlastSoundPlayer.PlayOpenChest();
        Singleton<StoneBlastCoinsDataManager>.Instance.AddCoins(Singleton<StoneBlastGameManager>.Instance.GamePlayData.coinReward.chest);
        // The frame rate is rounded to nearest by adding 0.5 before truncating, so 29.6 becomes
        // 30.
        Singleton<EventLogger>.Instance.LogEvent("FPS", "first_chest_open", ((int)(GetFPS.FPS + 0.5f)).ToString(), "sb_first_chest_open");
    }
}
