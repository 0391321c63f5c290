/*
 * Runs the tank's firing: each frame it reads the mouse button and touch state, and while firing
 * is held and the game manager allows it, it spawns pooled bullets at a fixed interval. A child
 * named Ball has two tweens: a looping bounce while idle and a short yoyo recoil while firing.
 * They are swapped by pausing one and playing the other. The static fire point is read by
 * FlashBullet, and it is only set once Start has run.
 */
using System.Collections.Generic;
using DG.Tweening;
using StoneBlast;
using UnityEngine;

public class FireBullet : MonoBehaviour
{
    public static Transform _FirePosition;

    /// <summary>
    /// Counts the shots in the current hold and is copied onto each bullet. It resets to 0 whenever
    /// the button is up, so the first shot of a hold is number 1.
    /// </summary>
    public static int ContinousFireCount = 0;
    /// <summary>
    /// Seconds since the last shot: Update adds deltaTime and Fire sets it back to zero.
    /// </summary>
    private float lastFiringTime;
    private Transform ball;

    private Sequence balljump;
    public Tweener ballfire;
    private Rigidbody ballrig;
    private bool isPlay = true;

    /// <summary>
    /// Static entry point that finds the Tank-tagged object and fires once, skipping the interval
    /// and pointer checks in checkFireEnable.
    /// </summary>
    public static void FireABullet()
    {
        GameObject.FindGameObjectWithTag("Tank").GetComponent<FireBullet>().Fire();
    }

    private void Start()
    {
        _FirePosition = transform.Find("FirePosition");

        ball = transform.Find("Ball");
        ball.localScale = new Vector3(1, 0.9f, 1);
        balljump = DOTween.Sequence();
        // Each bounce rises to FlyHeight in 0.2 s, holds 0.08 s, falls to 0.75 in 0.2 s and holds
        // 0.08 s, so one cycle lasts 0.56 s. Each joined scale tween stretches over 0.14 s and
        // then starts a separate 0.11 s squash.
        balljump.Append(ball.DOLocalMoveY(FlyHeight, 0.2f).SetEase(Ease.Linear))
            .Join(
                ball.DOScale(new Vector3(0.9f, 1.1f, 0.9f), 0.14f)
                    .SetEase(Ease.OutCubic)
                    .OnComplete(() =>
                    {
                        ball.DOScale(new Vector3(1.05f, 0.85f, 1.05f), 0.11f)
                            .SetEase(Ease.InQuad);
                    })
            )
            .Append(ball.DOLocalMoveY(FlyHeight, 0.08f))
            .Append(ball.DOLocalMoveY(0.75f, 0.2f).SetEase(Ease.Linear))
            .Join(
                ball.DOScale(new Vector3(0.9f, 1.1f, 0.9f), 0.14f)
                    .SetEase(Ease.OutCubic)
                    .OnComplete(() =>
                    {
                        ball.DOScale(new Vector3(1.05f, 0.85f, 1.05f), 0.11f)
                            .SetEase(Ease.InQuad);
                    })
            )
            .Append(ball.DOLocalMoveY(0.75f, 0.08f));
        // A loop count of -1 repeats the bounce forever; firing only pauses it, so it can resume
        // afterwards.
        balljump.SetLoops(-1);
        // Nudges the ball 0.07 back along local Z and returns every 0.08 s; it is created paused
        // so it runs only while firing.
        ballfire = ball.DOLocalMoveZ(-0.07f, 0.08f).SetLoops(-1, LoopType.Yoyo).Pause();
        ballfire.OnPlay(() =>
        {
            // Snaps to rest height and a flat scale so the recoil starts from the same pose
            // wherever the bounce was interrupted.
            ball.localPosition = Vector3.up * 0.75f;
            ball.localScale = new Vector3(1.2f, 0.6f, 1.2f);
        });
    }
    private const float FlyHeight = 2.5f;

    private void Update()
    {
        checkFireEnable();
    }

    private void checkFireEnable()
    {
        lastFiringTime += Time.deltaTime;

        var isPointerDown = Input.GetMouseButton(0);

        if (!isPointerDown)
            ContinousFireCount = 0;

        // The else branch runs only when the button is up or the manager forbids firing, not when
        // only the interval or pointer check fails, so the recoil keeps looping between shots.
        if (isPointerDown && Singleton<StoneBlastGameManager>.Instance.CanFireBullet())
        {
            // Also needs at least one touch whose first contact is not over UI; with no touches
            // nothing fires even while the mouse button reads down.
            if (lastFiringTime > Singleton<StoneBlastGameManager>.Instance.GamePlayData.fireInterval
                && isPointerOn())
            {
                ball.transform.GetComponentInChildren<SphereCollider>().enabled = true;
                balljump.Pause();
                ballfire.Play();
                Fire();
            }
        }
        else
        {
            Singleton<StoneBlastGameManager>.Instance.DidEndFiring();
            balljump.Play();
            ballfire.Pause();
        }
    }

    public void Fire()
    {
        // Zeroing the timer before spawning makes the next interval count from this shot.
        lastFiringTime = 0;

        ContinousFireCount++;

        // The bullet type comes from GamePlayData.BulletID at fire time, so a change there affects
        // the next shot.
        var bullet = Singleton<BulletsPool>.Instance
            .GetABullet(Singleton<StoneBlastGameManager>.Instance.GamePlayData.BulletID);
        var bulletComponent = bullet.GetComponent<Bullet>();
        bullet.transform.localScale = Vector3.one * 0.5f;
        bulletComponent.PrepareForReuse();
        bulletComponent.ContinousFireNumber = ContinousFireCount;
        bullet.transform.position = _FirePosition.transform.position;

        Singleton<StoneBlastGameManager>.Instance.DidFireBullet();
    }

    public bool isPointerOn()
    {
        return Input.touchCount > 0 && !IsPointerOverUIObject(Input.GetTouch(0).position);
    }

    /// <summary>
    /// Raycasts the current EventSystem at the screen point and returns true if any UI element is
    /// hit; an EventSystem must exist in the scene.
    /// </summary>
    public bool IsPointerOverUIObject(Vector2 screenPosition)
    {
        var eventDataCurrentPosition = new UnityEngine.EventSystems.PointerEventData(
            UnityEngine.EventSystems.EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(screenPosition.x, screenPosition.y);
        List<UnityEngine.EventSystems.RaycastResult> results =
            new List<UnityEngine.EventSystems.RaycastResult>();
        UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

        return results.Count > 0;
    }
}
