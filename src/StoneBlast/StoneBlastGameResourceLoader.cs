/*
 * Keeps static caches of Resources assets. LoadPrefab stores prefabs by their full path. The
 * stage, stone, obstacle and bullet loaders build that path under a Models folder and then call
 * LoadPrefab. LoadMaterial has its own cache, keyed by material name rather than by path.
 */
using System.Collections.Generic;
using UnityEngine;

namespace StoneBlast{
	public class StoneBlastGameResourceLoader {

		public static GameObject stagePrefab;
		public static Dictionary<string, GameObject> stonePrefabs = new Dictionary<string, GameObject> ();
		public static Dictionary<string, GameObject> obstaclePrefabs = new Dictionary<string, GameObject> ();
		public static Dictionary<string, GameObject> bulletPrefabs = new Dictionary<string, GameObject> ();

		public static Dictionary<string, Material> MaterialDic = new Dictionary<string, Material>();

		public static Dictionary<string,GameObject> prefabs = new Dictionary<string, GameObject> ();
		public static GameObject LoadPrefab(string prefabPath){
			if (prefabs.ContainsKey (prefabPath)) {
				return prefabs [prefabPath];
			}
			GameObject prefab = Resources.Load<GameObject> (prefabPath);
			// The indexer stores the result even when it is null, so the path is not loaded a
			// second time.
			prefabs [prefabPath] = prefab;
			return prefab;

		}

		public static GameObject LoadStagePrefab(){
			return LoadPrefab ("Models/Platforms/Stage");
		}

		public static GameObject LoadStonePrefab(string stone){
			
			// The stone name is appended to the folder, so each distinct name is cached as its own
			// path.
			return LoadPrefab ("Models/Stones/"+stone);
		}




		public static GameObject LoadObstaclePrefab(string obstacle){
			return LoadPrefab("Models/Obstacles/"+obstacle);
		}

	

		public static GameObject LoadBulletPrefab(string bullet){
			return LoadPrefab("Models/Bullets/"+bullet);
		}
		public static Material LoadMaterial(string mat)
		{
			if(MaterialDic.ContainsKey(mat))
			{
				return MaterialDic[mat];
			}
			// The cache key is the bare name, while the load itself reads from the Material
			// folder.
			string path = "Material/" + mat;
			Material material = Resources.Load<Material>(path);
			MaterialDic[mat] = material;
			return material;
		}
	}

}
