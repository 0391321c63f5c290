/*
 * Flies a thunder projectile straight out from the tank's fire point and resolves what it touches
 * by tag. On a stone it strips up to the configured damage count of cubes from the struck tower,
 * eases the tower down to its new height and reports newly hit cubes to the game manager. Coins
 * and chests destroy it and notify the manager. Obstacles only play their hit effect, and the
 * projectile flies on. A projectile that hits nothing is destroyed after six seconds.
 */
using System.Collections.Generic;
using DG.Tweening;
using StoneBlast;
using UnityEngine;

public class FlashBullet : MonoBehaviour
{
    Rigidbody _rigidbody;

    /// <summary>
    /// Stops several stone triggers from being handled in one step, because Destroy takes effect
    /// only after the frame.
    /// </summary>
    bool collided = false;

    // Use this for initialization
    void Start()
    {
        _rigidbody = transform.GetComponent<Rigidbody>();

        // Reads FireBullet's static fire point, so FireBullet.Start must have run first.
        transform.forward = FireBullet._FirePosition.transform.forward;

        Move();
    }

    void OnTriggerEnter(Collider collision)
    {
        if (collision.transform.tag == "Stone")
        {
            handleCollisionWithStone(collision);
        }
        else if (collision.transform.tag == "Coin")
        {
            handleCollisionWithCoin(collision);
        }
        else if (collision.transform.tag == "Chest")
        {
            handleCollisionWithChest(collision);
        }
        else if (collision.transform.tag == "Obstacle")
        {
            handleCollisionWithObstacle(collision);
        }
    }

    void handleCollisionWithObstacle(Collider collision)
    {
        collision.transform.GetComponent<ObstacleHitEffect>().SetAttack(true);
    }

    void handleCollisionWithStone(Collider collision)
    {
        if (collided)
        {
            return;
        }

        collided = true;

        Destroy(gameObject);

        int damageToStone = Singleton<StoneBlastGameManager>.Instance.GamePlayData.thunder.damageToStone;

        //被打中的物块
        var towerBaseStone = collision.transform.parent.parent;
        List<Transform> fallingAirStoneCubes = new List<Transform>();
        int normalStoneCubesCount = 0;
        // The collider's grandparent is treated as the tower, and each pass detaches its last
        // child. The loop stops when one child is left or the tower is not named Stone. For
        // example, damage 3 on a tower with 3 children removes 2 cubes.
        for (int i = 0; i < damageToStone; i++)
        {

            if (towerBaseStone.childCount == 1 || towerBaseStone.name != "Stone")
            {
                break;
            }
            fallingAirStoneCubes.Add(towerBaseStone.GetChild(towerBaseStone.childCount - 1));
            // Moving the cube to the tower's parent drops it from childCount, so the next pass
            // takes the new last child.
            fallingAirStoneCubes[i].SetParent(towerBaseStone.parent);
            fallingAirStoneCubes[i].GetChild(0).GetComponent<MeshRenderer>()
                .shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

            fallingAirStoneCubes[i].transform.GetChild(0).GetComponent<StoneHitEffect>().SetAttack(true);

            // Only cubes not yet renamed count toward the reported total; the rename below stops a
            // cube from scoring twice.
            if (fallingAirStoneCubes[i].transform.GetChild(0).name != "stone_already_hit")
            {
                normalStoneCubesCount++;
            }
            else
            {
                Debug.Log("normal bullet already hit");
            }

            fallingAirStoneCubes[i].transform.GetChild(0).name = "stone_already_hit";

        }


        // With childCount 5, stoneHeight is 4 and targetY is 3 × (STONE_HEIGHT + STONE_INTERVAL) +
        // STONE_HEIGHT / 2.
        if (towerBaseStone.name != "Stage")
        {
            int stoneHeight = towerBaseStone.childCount - 1;

            Debug.Log("stone height " + stoneHeight);

            float targetY = (stoneHeight - 1) * (LoadScene.STONE_HEIGHT + LoadScene.STONE_INTERVAL) +
                            LoadScene.STONE_HEIGHT / 2f;

            Debug.Log("targetY " + targetY);

            // Kills the running tower tween without completing it, so the new target replaces it
            // and the two don't compete.
            if (MonoSingleton<LoadScene>.Instance.CurrentStage.towerMoveTween != null)
            {
                MonoSingleton<LoadScene>.Instance.CurrentStage.towerMoveTween.Kill(false);
            }

            MonoSingleton<LoadScene>.Instance.CurrentStage.towerMoveTween =
                towerBaseStone.DOLocalMoveY(targetY, 0.1f).SetEase(Ease.Linear);


            Singleton<StoneBlastGameManager>.Instance.DidThunderHitStone(normalStoneCubesCount);
        }

    }

    void handleCollisionWithCoin(Collider collision)
    {
        Destroy(gameObject);
        Destroy(collision.gameObject);
        // The effect still runs because Destroy is deferred until the end of the frame.
        collision.transform.GetComponent<CoinHitEffect>().SetAttack(true);
        Singleton<StoneBlastGameManager>.Instance.DidHitCoins();
    }

    void handleCollisionWithChest(Collider collision)
    {
        Destroy(gameObject);
        collision.transform.GetComponent<ChestHitEffect>().SetAttack(true);
        Singleton<StoneBlastGameManager>.Instance.DidThunderHitChest();
    }

    void Move()
    {
        // Speed is read once at spawn, so later changes to bulletSpeed don't affect projectiles
        // already in flight.
        _rigidbody.velocity = FireBullet._FirePosition.transform.forward *
                              Singleton<StoneBlastGameManager>.Instance.GamePlayData.bulletSpeed;

        transform.forward = _rigidbody.velocity;
        Destroy(transform.gameObject, 6f);
    }

}
