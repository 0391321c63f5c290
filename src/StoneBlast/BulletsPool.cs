/*
 * Keeps inactive bullets in one stack per bullet type string, so the most recently cached bullet
 * is reused first. GetABullet pops and reactivates a bullet, or instantiates the type's prefab
 * when none is cached. CacheBullet deactivates a bullet and pushes it, creating the stack on first
 * use.
 */
using System.Collections.Generic;
using UnityEngine;

namespace StoneBlast
{
	public class BulletsPool : Singleton<BulletsPool> {

        private Dictionary<string, Stack<GameObject>> pool = new Dictionary<string, Stack<GameObject>>();

		public GameObject GetABullet(string bulletType)
        {
            if (pool.ContainsKey(bulletType))
            {
                var stack = pool[bulletType];
                if (stack.Count > 0)
                {
                    var bullet = stack.Pop();
                    bullet.SetActive(true);
                    return bullet;
                }
            }

            // Reached only when the stack is missing or empty, so replacing it drops no cached
            // bullet.
            pool[bulletType] = new Stack<GameObject>();
            return Instantiate(StoneBlastGameResourceLoader.LoadBulletPrefab(bulletType));
        }

        public void CacheBullet(string bulletType, GameObject bulletGo)
        {
            bulletGo.SetActive(false);
            if (pool.ContainsKey(bulletType))
            {
                pool[bulletType].Push(bulletGo);
            }
            else
            {
                var stack = new Stack<GameObject>();
                stack.Push(bulletGo);
                pool[bulletType] = stack;
            }
        }
    }
}
