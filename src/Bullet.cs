/*
 * A pooled projectile that flies along the fire position's forward axis at the configured bullet
 * speed and reacts to its first trigger contact according to the other collider's tag.
 * PrepareForReuse must run each time the bullet is reused: it clears the collided flag, re-aims
 * the bullet and sets its velocity. Stone, coin and chest hits report to the game manager, play
 * the hit sound, start the target's hit effect and return the bullet to the pool under the current
 * BulletID. An obstacle hit bounces the bullet back and returns it to the pool after a delay.
 */
using DG.Tweening;
using UnityEngine;

public class Bullet : MonoBehaviour {

	private Rigidbody _rigidbody;
    /// <summary>
    /// Passed to PlayHitStone on stone, coin and chest hits.
    /// </summary>
    public int ContinousFireNumber;

    /// <summary>
    /// Limits each launch to one handled contact; only PrepareForReuse clears it.
    /// </summary>
    private bool collided;

    private GameObject Waterlogging;
    private Transform stage;

    /// <summary>
    /// Needs Awake to have cached the Rigidbody, since Move writes its velocity.
    /// </summary>
    public void PrepareForReuse()
    {
        collided = false;
        
        transform.forward = FireBullet._FirePosition.transform.forward;

        Move();
    }

	void Awake () {
		_rigidbody = GetComponent<Rigidbody>();
	}

    void OnTriggerEnter(Collider collision)
    {
        // This check runs before the collided guard, so a bullet that already hit something still
        // reports a miss and is cached when it reaches this collider.
        if (collision.transform.tag == "EmptyHitCheck")
        {
            Debug.Log("bullet did hit nothing");
            StoneBlast.StoneBlastGameManager.Instance.DidHitNothing();
            StoneBlast.BulletsPool.Instance.CacheBullet(StoneBlast.StoneBlastGameManager.Instance.GamePlayData.BulletID, this.gameObject);
            collided = true;
            return;
        }

        if (collided) 
            return;


        // Set for any tag, including tags with no handler, so the first non-empty contact uses up
        // the bullet's one reaction.
        collided = true;
        if (collision.transform.tag == "Stone")
        {
            handleCollisionWithStone(collision);
        }
        else if (collision.transform.tag == "Coin")
        {
            handleCollisionWithCoin(collision);
        }
        else if(collision.transform.tag == "Chest")
        {
            handleCollisionWithChest(collision);
        }
        else if (collision.transform.tag == "Obstacle")
        {
            // Bounces the bullet off the obstacle. The int Range(0, 2) returns 0 or 1, giving an
            // even left/right choice. For example, with fire forward (0,0,1), right (1,0,0) and an
            // offset of 0.3, new_forward is (0.3,0,-1), which normalizes to about (0.29,0,-0.96)
            // times bulletSpeed.
            bool right = UnityEngine.Random.Range(0, 2) == 0;

            Vector3 horizonOffset = (right ? transform.right : -transform.right) * Random.Range(0.25f, 0.45f);
            Vector3 new_forward = -FireBullet._FirePosition.transform.forward + horizonOffset;
            _rigidbody.velocity = new_forward.normalized * StoneBlast.StoneBlastGameManager.Instance.GamePlayData.bulletSpeed;
            transform.forward = new_forward;


            handleCollisionWithObstacle(collision);
        }
    }

    void handleCollisionWithObstacle(Collider collision)
    {
        MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke(() => {    //延迟回收，避免子弹没运动就回收和重用导致闪一下
            StoneBlast.BulletsPool.Instance.CacheBullet(StoneBlast.StoneBlastGameManager.Instance.GamePlayData.BulletID, this.gameObject);
        }, 1);
        StoneBlast.StoneBlastGameManager.Instance.DidHitObstacle();            
    }

    void handleCollisionWithStone(Collider collision)
    {
        // The renamed collider marks a stone that is already hit. A later bullet returns here
        // without being cached and keeps flying with collided set.
        if (collision.gameObject.name == "stone_already_hit")
        {
            Debug.Log("bullet already hit");
            return;
        }

        collision.gameObject.name = "stone_already_hit";
        StoneBlast.BulletsPool.Instance.CacheBullet(StoneBlast.StoneBlastGameManager.Instance.GamePlayData.BulletID, this.gameObject);


        StoneBlast.StoneBlastSoundPlayer.PlayHitStone(ContinousFireNumber);

        // The hit collider's parent holds CheckStoneIndex, and its grandparent is the object moved
        // below.
        var stone = collision.gameObject.GetComponent<Transform>().parent.parent;

        collision.transform.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

        //判断是否是windmill
        if (stone.name != "Stage")
        {
            int localIndex = collision.transform.parent.GetComponent<CheckStoneIndex>().index;
            // finalHeight is the centre of the stone's slot, for example index 1 gives
            // STONE_HEIGHT/2. Dividing the distance by 6 gives a constant speed of 6 units per
            // second: from y 10 to 4 takes 1 second.
            float finalHeight = (localIndex - 1) * (LoadScene.STONE_HEIGHT + LoadScene.STONE_INTERVAL) + LoadScene.STONE_HEIGHT / 2;
            float u = (stone.localPosition.y - finalHeight) / 6;
            
            // The previous tween is killed so that only one tween drives the tower, and the new
            // one starts from the current position.
            if (MonoSingleton<LoadScene>.Instance.CurrentStage.towerMoveTween != null)
            {
                MonoSingleton<LoadScene>.Instance.CurrentStage.towerMoveTween.Kill();
            }
            MonoSingleton<LoadScene>.Instance.CurrentStage.towerMoveTween = stone.DOLocalMoveY(finalHeight, u).SetEase(Ease.Linear);
        }

        StoneBlast.StoneBlastGameManager.Instance.DidHitStone();
        
        collision.gameObject.GetComponent<StoneBlast.StoneHitEffect>().SetAttack(true);
    }

    void handleCollisionWithCoin(Collider collision)
    {
        StoneBlast.BulletsPool.Instance.CacheBullet(StoneBlast.StoneBlastGameManager.Instance.GamePlayData.BulletID, this.gameObject);

        StoneBlast.StoneBlastSoundPlayer.PlayHitStone(ContinousFireNumber);

        StoneBlast.StoneBlastGameManager.Instance.DidHitCoins();
        collision.gameObject.GetComponent<StoneBlast.CoinHitEffect>().SetAttack(true);
    }
    
    void handleCollisionWithChest(Collider collision)
    {
        StoneBlast.BulletsPool.Instance.CacheBullet(StoneBlast.StoneBlastGameManager.Instance.GamePlayData.BulletID, this.gameObject);

        StoneBlast.StoneBlastSoundPlayer.PlayHitStone(ContinousFireNumber);

        StoneBlast.StoneBlastGameManager.Instance.DidHitChest();
        collision.gameObject.GetComponent<StoneBlast.ChestHitEffect>().SetAttack(true);
    }

	/// <summary>
	/// Uses the fire position's forward, which matches the transform.forward that PrepareForReuse
	/// sets just before calling this.
	/// </summary>
	void Move(){
        _rigidbody.velocity = FireBullet._FirePosition.transform.forward * StoneBlast.StoneBlastGameManager.Instance.GamePlayData.bulletSpeed;
    }
}
