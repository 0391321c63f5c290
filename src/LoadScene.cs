/*
 * Builds and animates a level's scene from StoneBlastLevelBuildData: themed ground and board, a
 * ring of pooled stages, stone towers, obstacles, rings, coins, clouds, a chest, and the tank with
 * its camera moves. Stage objects live in mStages and are reused across levels, so ShowStages must
 * run before any per-stage call. ShowStoneTower sets mCurrentStage, which ShowObstacles,
 * LowerObstacles, PlayOpenAnimation and UpdateTowerLife then work on. ShowTank creates the tank
 * and caches the camera; RefreshTankIfNeeded and TankMoveToNextStage rely on both. Clear destroys
 * spawned stones, coins, chests and obstacles so the pooled stages can be rebuilt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using StoneBlast;
using DG.Tweening;

public class LoadScene : MonoSingleton<LoadScene>
{
	/// <summary>
	/// Single tank instance; its name holds the tank ID it was built from, which
	/// RefreshTankIfNeeded compares against.
	/// </summary>
	GameObject Tank;
	GameObject Chest=null;
	/// <summary>
	/// With STONE_INTERVAL, consecutive stones sit 0.52 apart vertically.
	/// </summary>
	public static float STONE_HEIGHT=0.5f;
	public static float STONE_INTERVAL=0.02f;
	/// <summary>
	/// Endless spin started once a tower finishes rising; stopRotateTower pauses it.
	/// </summary>
	Tweener towerRotation;
	MeshRenderer groundPlane;
	/// <summary>
	/// Running stone-model scale, reset to (0.4,1,0.4) per tower and widened stone by stone in
	/// batchInstantiateStones.
	/// </summary>
	Vector3 mScale;
	MeshRenderer board;
	/// <summary>
	/// Cached by ShowTank; RefreshTankIfNeeded moves it under a replacement tank.
	/// </summary>
	Transform camera;
	/// <summary>
	/// Pool that only grows; stages beyond the current level's count are deactivated, not
	/// destroyed.
	/// </summary>
	List<StoneBlastStage> mStages=new List<StoneBlastStage>();
	StoneBlastStage mCurrentStage;
	public StoneBlastStage CurrentStage{
		get{
			return mCurrentStage;
		}
	}

	/// <summary>
	/// The searches pass true, so children of inactive objects are also found and destroyed.
	/// </summary>
	public void Clear(){
		foreach(var stage in mStages){
			stage.PrepareForReuse();
			Component[] comps = stage.Tower.GetComponentsInChildren(typeof(Transform),true);
			foreach(Component comp in comps){
				if(comp.tag=="Coin" || comp.tag=="Chest"){
					UnityEngine.Object.Destroy(comp.gameObject);
				}
			}
			comps = stage.Obstacles.GetComponentsInChildren(typeof(Transform),true);
			foreach(Component comp in comps){
				if(comp.tag=="Obstacle"){
					UnityEngine.Object.Destroy(comp.gameObject);
				}
			}
			// The whole stage is searched as well, catching stones, coins and chests not parented
			// under Tower.
			comps = stage.GetComponentsInChildren(typeof(Transform),true);
			foreach(Component comp in comps){
				if(comp.tag=="Stone" || comp.tag=="Coin" || comp.tag=="Chest"){
					UnityEngine.Object.Destroy(comp.gameObject);
				}
			}
			comps = stage.transform.GetChild(0).GetComponentsInChildren(typeof(Transform),true);
			foreach(Component comp in comps){
				if(comp.tag=="Stone" || comp.tag=="Coin" || comp.tag=="Chest"){
					UnityEngine.Object.Destroy(comp.gameObject);
				}
			}
		}
		Chest=null;
	}
	/// <summary>
	/// The two renderers are looked up by name once and cached, so both objects must exist in the
	/// scene on the first call.
	/// </summary>
	public void ShowGround(StoneBlastLevelBuildData data){
		if (groundPlane == null) {
			groundPlane = GameObject.Find ("ground_plane").GetComponent<MeshRenderer> ();
		}
		if (board == null) {
			board = GameObject.Find ("Board").GetComponent<MeshRenderer> ();
		}
		Material material=StoneBlastGameResourceLoader.LoadMaterial(data.Theme.BackgroundMaterial);
		groundPlane.material = material;
		material=StoneBlastGameResourceLoader.LoadMaterial(data.Theme.PlatformMaterial);
		board.material = material;
	}
	public void ShowStages(StoneBlastLevelBuildData data){
		GameObject prefabStage = StoneBlastGameResourceLoader.LoadStagePrefab();
		int numStage = data.StoneArrangements.Count;
		float heightOffset=0;
		Vector3 initPos=Vector3.zero+Vector3.up*heightOffset;
		Quaternion initRotation=Quaternion.Euler(new Vector3(0,-180,0));
		// Stages are spread evenly around a circle but never more than 120 degrees apart: 2 stages
		// give 120, 5 stages give 72.
		float interval=Mathf.Min(360f/numStage,120);
		for(int i=0;i<numStage;i++){
			StoneBlastStage obj=null;
			if(i<mStages.Count){
				obj = mStages[i];
				// Destroy is deferred to the end of the frame, so childCount and GetChild(j) stay
				// stable while this loop runs.
				for(int j=0;j < obj.Clouds.childCount;j++){
					Destroy(obj.Clouds.GetChild(j).gameObject);
				}
			}else{
				obj = (UnityEngine.Object.Instantiate(prefabStage) as GameObject).GetComponent<StoneBlastStage>();
				mStages.Add(obj);
			}
			// The tag is reset first because a reused stage may still carry BossStage from a
			// longer earlier level.
			obj.tag = "Stage";
			obj.Tower.localRotation=Quaternion.identity;
			obj.gameObject.SetActive(true);
			obj.StageRenderer.material = StoneBlastGameResourceLoader.LoadMaterial(data.Theme.PlatformMaterial);
			obj.IslandRender.material= StoneBlastGameResourceLoader.LoadMaterial(data.Theme.PlatformMaterial);
			obj.transform.position=initPos;
			obj.transform.rotation=initRotation;
			initPos=Vector3.zero;
			// Each stage is turned one interval beyond the previous one; with three stages, 0 sits
			// at -180, 1 at 300 and 2 at 420, which is 60.
			initRotation=Quaternion.Euler(new Vector3(0,obj.transform.localEulerAngles.y+interval,0));
			// The last stage is initialised as the boss stage and then tagged BossStage.
			obj.Init(i==numStage-1);

			if (i == numStage-1) {
				obj.tag = "BossStage";
			}
		}
		for(int i=numStage;i < mStages.Count;i++){
			mStages[i].gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Clouds sit IslandHeight plus 2.2 below their data position, at a fifth of the data scale.
	/// Each then bobs 0.2 up or down forever, with a randomly chosen direction and a period of 1 or
	/// 1.5 seconds.
	/// </summary>
	void ShowCloud(StoneBlastLevelBuildData data, int stageID, Transform parent,float IslandHeight){
		for (int i = 0; i < data.StoneArrangements [stageID].Clouds.Count; i++) {
			GameObject prefab = StoneBlastGameResourceLoader.LoadPrefab ("Models/Cloud/" + data.StoneArrangements [stageID].Clouds [i].CloudId);
			GameObject cloud = Instantiate (prefab, parent);
			var CloudPos = data.StoneArrangements [stageID].Clouds [i].CloudPostion;
			var CloudSca = data.StoneArrangements [stageID].Clouds [i].CloudScal;
			cloud.transform.localPosition = new Vector3 ((float)CloudPos.x, (float)CloudPos.y-IslandHeight-2.2f, (float)CloudPos.z);
			cloud.transform.localScale = new Vector3 ((float)CloudSca.x * 0.2f, (float)CloudSca.y * 0.2f, (float)CloudSca.z * 0.2f);
			cloud.transform.localRotation = Quaternion.Euler (new Vector3 (0, 90, 0));
			float tmpTarget = UnityEngine.Random.Range(0,2)==0 ? cloud.transform.localPosition.y+0.2f :cloud.transform.localPosition.y-0.2f;
			float tmpDuration = UnityEngine.Random.Range(0,2)==0 ? 1.5f :1f;
			cloud.transform.DOLocalMoveY(tmpTarget, tmpDuration).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
		}
	}
	/// <summary>
	/// Stones spawn from a coroutine while the tower's two-second rise runs at the same time, so
	/// completion fires after the rise, not after every stone exists.
	/// </summary>
	public GameObject ShowStoneTower(StoneBlastLevelBuildData data, int stageID,Action completion = null)
	{
		mCurrentStage = mStages[stageID];
		mScale=new Vector3(0.4f,1f,0.4f);
		StartCoroutine(batchInstantiateStones(data,stageID));
		int stoneCount = data.StoneArrangements[stageID].Stones.Count;
		animationTowerAppear(stoneCount,completion);
        mCurrentStage.AnimateTowerLifeTo(StoneBlastGameManager.Instance.CurrentStageLeftLife,2);
		return mCurrentStage.Tower.gameObject;
	}
	IEnumerator batchInstantiateStones(StoneBlastLevelBuildData data, int stageID){
		int batchCount = 5;
		int stoneCount = data.StoneArrangements[stageID].Stones.Count;
		for (int i =0; i < stoneCount; i ++) {
			Stone stoneData = data.StoneArrangements [stageID].Stones [i];
			GameObject stonePrefab = StoneBlastGameResourceLoader.LoadStonePrefab (stoneData.ModelId);
			Transform stone = (Instantiate(stonePrefab,mCurrentStage.Tower) as GameObject).transform;
			Transform stoneModel = stone.GetChild(0);
			stoneModel.tag = "Stone";
			string matName = data.Theme.StoneMaterials[i%2];
			stoneModel.GetComponent<Renderer>().material = StoneBlastGameResourceLoader.LoadMaterial(matName);
			stoneModel.GetComponent<StoneHitEffect>().UnlitMatName = matName+"_Unlit";
			// Stone 0 sits at the tower origin and each later stone 0.52 lower, so the list runs
			// from top to bottom.
			float positionY = -1*i*(STONE_HEIGHT+STONE_INTERVAL);
			float positionX = stoneData.Offset.x*10;
			float positionZ = stoneData.Offset.y*10;
			stone.localPosition=new Vector3 (0,positionY,0);
			stone.GetChild(0).localScale=mScale;
			stone.localRotation=Quaternion.identity;
			stone.GetComponent<CheckStoneIndex>().index = i;
			// The step is a vector length: with 17 stones it is 0.05, so the 0.566 gap to
			// (0.8,1,0.8) closes after 12 stones and later stones keep full width.
			mScale=Vector3.MoveTowards(mScale,new Vector3(0.8f,1f,0.8f),0.75f/(stoneCount-2));
			// The pause after every fifth stone is 1.5 divided by stoneCount/5 seconds; 20 stones
			// give four pauses of 0.375 s, 1.5 s in all.
			if((i+1) % batchCount == 0){
				print("will wait next frame");
				yield return new WaitForSeconds(1.5f/(stoneCount/5f));
			}
		}
	}

	void animationTowerAppear(int stoneCount, Action completion = null){
		// Lifts the tower so its lowest stone ends half a stone up; with 10 stones it rises to
		// 4.93, taking the stone at -4.68 to 0.25.
		float posY = (stoneCount-1)*(STONE_INTERVAL+STONE_HEIGHT)+STONE_HEIGHT/2;
		mCurrentStage.Tower.DOLocalMoveY(posY,2).SetEase(Ease.InOutCubic).OnComplete(()=>{
			// The spin adds 60 degrees every 3 seconds and never ends on its own.
			towerRotation = mCurrentStage.Tower.DOLocalRotate(Vector3.up*60,3,RotateMode.Fast).SetEase(Ease.Linear).SetLoops(-1,LoopType.Incremental);
			if(completion != null){
				completion();
			}
			mCurrentStage.ShowSlideProgress();
		});
	}

	public void ShowObstacles(StoneBlastLevelBuildData data,int stageID, Action completion)
	{
		int numObstacle = data.ObstacleArrangements[stageID].Obstacles.Count;
		// A stage without obstacles reports completion at once, before the raise animation.
		if (numObstacle == 0 && completion!=null) {
			completion ();
		}
		mCurrentStage.Obstacles.gameObject.SetActive (true);

		Vector3 offset = mCurrentStage.StageRenderer.transform.localPosition;

		for (var i = 0; i < numObstacle; i++) {
			Obstacle ob = data.ObstacleArrangements [stageID].Obstacles [i];
			GameObject prefab = StoneBlastGameResourceLoader.LoadObstaclePrefab(ob.ID);
			Transform obj = (Instantiate (prefab,mCurrentStage.Obstacles) as GameObject).transform;
			obj.localRotation = ob.InitialRotation;
			obj.GetComponent<Renderer>().material = StoneBlastGameResourceLoader.LoadMaterial(data.Theme.ObstacleMaterial);
			obj.GetComponent<ObstacleHitEffect>().UnlitMatName = data.Theme.ObstacleMaterial+"_Unlit";
			// Start on ObstacleRotate runs after this frame's setup, so the phases are in place
			// before its loop begins.
			obj.GetComponent<ObstacleRotate>().mMovingPhases = ob.MovingPhases;
			obj.tag = "Obstacle";
		}
		LoadScene.Instance.ShowRing (data, stageID);

		// Raises the obstacles to 0.5 above the stage renderer's height, then reports completion
		// unless a stage without obstacles has reported it already.
		mCurrentStage.Obstacles.DOLocalMoveY(offset.y+0.5f,0.6f).OnComplete(()=>{
			if (numObstacle > 0 && completion != null) {
				completion ();
			}
		});
	}

	public void LowerObstacles(Action completion=null)
	{
		// Sinks the obstacles over 0.4 s and hides them; ShowObstacles activates them again.
		mCurrentStage.Obstacles.DOLocalMoveY(0.2f,0.4f).OnComplete(()=>{
			mCurrentStage.Obstacles.gameObject.SetActive(false);
			if(completion != null){
				completion();
			}
		});
	}

	public void ShowCoins(StoneBlastLevelBuildData data){
		GameObject prefab = StoneBlastGameResourceLoader.LoadPrefab("Models/Coin");
		// The count of obstacle arrangements is used as the number of stages; the last stage gets
		// no coin because ShowChest puts the chest there.
		int count = data.ObstacleArrangements.Count;

		for(int i=0;i < count-1;i++){
			Transform obj = (Instantiate(prefab,mStages[i].Tower) as GameObject).transform;
			obj.localScale = Vector3.one*10f;
			obj.localPosition = Vector3.up*0.95f;
		}
	}
	public void ShowRing(StoneBlastLevelBuildData data, int stageID){
		// 0 shows no ring, 1 the inner ring, 2 or more both.
		int circleCount = data.ObstacleArrangements [stageID].ObstacleCircles;
		mCurrentStage.InnerRing.gameObject.SetActive (circleCount >= 1);
		mCurrentStage.OutterRing.gameObject.SetActive (circleCount >= 2);
	}

	public void ShowTank(StoneBlastLevelPlayData data){

		if (camera == null) {
			camera = GameObject.Find ("Main Camera").transform;
		}

		// The tank is built only once; a different TankID on a later call keeps the old tank, and
		// RefreshTankIfNeeded performs swaps.
		if (Tank == null) {
			GameObject prefab = StoneBlastGameResourceLoader.LoadPrefab ("Models/Tankers/" + data.TankID);
			Tank = Instantiate (prefab);
			Tank.gameObject.tag = "Tank";
			Tank.name = data.TankID;
		}

		if (Tank != null) {
			Transform mainCamera = GameObject.Find ("Main Camera").transform;
			// The camera starts far back and eases in over one second, the same pair of positions
			// TankMoveToNextStage uses.
			mainCamera.localPosition=new Vector3(0,14.61f,-16.61f);
			mainCamera.DOLocalMove(new Vector3 (0, 9.52f, -8.05f), 1).SetEase (Ease.InQuad);
		}


		Tank.transform.position = Vector3.zero;
		Tank.transform.localRotation=Quaternion.Euler(new Vector3(0,-180,0));
	}
	/// <summary>
	/// Needs Tank and camera from an earlier ShowTank call.
	/// </summary>
	public void RefreshTankIfNeeded(string tankId){
		if (tankId != Tank.name) {
			GameObject prefab = StoneBlastGameResourceLoader.LoadPrefab ("Models/Tankers/" + tankId);
			GameObject tank = Instantiate (prefab);
			tank.gameObject.tag = "Tank";
			tank.name = tankId;
			tank.transform.position = Tank.transform.position;
			tank.transform.rotation = Tank.transform.rotation;
			// The camera is moved under the new tank before the old one is destroyed, so it is not
			// destroyed along with it.
			camera.SetParent (tank.transform);
			Destroy (Tank);
			Tank = tank;
		}
	}
	public void ShowChest(StoneBlastLevelBuildData data){
		GameObject prefab = StoneBlastGameResourceLoader.LoadPrefab ("Models/Box");
		// Sits on the last stage's tower; cover and body each take the first two stone materials,
		// and the hit effect gets their unlit names.
		Chest = Instantiate (prefab, mStages[data.ObstacleArrangements.Count-1].Tower);
		Material mat_1 = StoneBlastGameResourceLoader.LoadMaterial (data.Theme.StoneMaterials [0]);
		Material mat_2 = StoneBlastGameResourceLoader.LoadMaterial (data.Theme.StoneMaterials [1]);
		Transform cover = Chest.transform.Find ("Box Open/BOX/COVER");
		cover.GetComponent<MeshRenderer> ().materials = new Material[] {
			mat_1,
			mat_2
		};
		Transform body = Chest.transform.Find ("Box Open/BOX/BODY");
		body.GetComponent<MeshRenderer> ().materials = new Material[] {
			mat_1,
			mat_2
		};
		Chest.transform.localPosition = new Vector3(0,0.5f,0);
		Chest.transform.localRotation = Quaternion.Euler (new Vector3 (0, -45, 0));
		var chestHitEffect=Chest.GetComponent<ChestHitEffect> ();
		chestHitEffect.mat1Name = data.Theme.StoneMaterials [0]+"_Unlit";
		chestHitEffect.mat2Name = data.Theme.StoneMaterials [1]+"_Unlit";
	}
	public void TankMoveToNextStage(int currentStage, Action completion=null){
		// Finds the camera as a child of the tank, so it must already be parented there. This
		// local variable hides the cached camera field.
		var camera = Tank.transform.Find ("Main Camera").transform;
		camera.DOLocalMove (new Vector3 (0, 14.61f, -16.61f), 1).SetEase(Ease.OutQuart).OnComplete (()=>{
			// Pulls the camera back, turns the tank to face stage currentStage+1, marks the
			// current stage passed, logs the rounded FPS, grows the next tower and zooms back in.
			// currentStage+1 must be a valid index into mStages.
			Tank.transform.DOLocalRotate (mStages[currentStage+1].transform.rotation.eulerAngles, 1).SetEase(Ease.Linear).OnComplete (()=>{
				mCurrentStage.DidPass();
				Singleton<EventLogger>.Instance.LogEvent("FPS", "first_move_tank", ((int)(GetFPS.FPS + 0.5f)).ToString(),"sb_first_move_tank");					
				StoneBlastGameManager.Instance.mSceneOperator.GrowTower(currentStage+1,completion);
				camera.DOLocalMove (new Vector3 (0, 9.52f, -8.05f), 1).SetEase(Ease.InQuad).OnComplete (()=>{

				});
			});
		});
	}
	public void PlayOpenAnimation(Action completion=null)
	{
		stopRotateTower ();
		// Stops the spin and sets the tower to a fixed -135 yaw before the chest opens.
		LoadScene.Instance.fixChestOrientation ();
		MeshRenderer body = Chest.transform.Find ("Box Open/BOX/BODY").transform.GetComponent<MeshRenderer> ();
		MeshRenderer cover = Chest.transform.Find ("Box Open/BOX/COVER").transform.GetComponent<MeshRenderer> ();

		// Shadows stay off during the open animation and come back when AnimationManager runs the
		// action set here, just before completion.
		body.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		cover.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

		Transform obj = Chest.transform.Find ("Box Open");
		obj.GetComponent<AnimationManager> ().action = () => {
			body.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
			cover.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;

			if (completion != null) {
				completion ();
			}
		};
		Animator animation = obj.GetComponent<Animator> ();
		animation.SetTrigger ("OpenBox");

	}
	public void stopRotateTower(){
		// Pauses rather than kills the tween; it exists only after a tower has finished rising.
		towerRotation.Pause ();
	}
	void fixChestOrientation(){
		mCurrentStage.Tower.localRotation = Quaternion.Euler (new Vector3 (0, -135, 0));
	}
	public void FireThunder()
	{
		GameObject prefab = StoneBlastGameResourceLoader.LoadPrefab("Models/Bullets/FlashBullet");
		// Spawns at the tank's first child and grows from nothing to twice its size in 0.15 s.
		Transform obj = (Instantiate(prefab, Tank.transform.GetChild(0).position,Quaternion.identity) as GameObject).transform;
		obj.localScale=Vector3.zero;
		obj.DOScale(Vector3.one*2,0.15f).SetEase(Ease.InQuad);
	}
	public void UpdateTowerLife(int towerLife){
		mCurrentStage.UpdateTowerLife(towerLife);
	}
}
