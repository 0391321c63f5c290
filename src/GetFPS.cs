/*
 * Counts frames and, about every half second of real time, turns the count into a frame rate. It
 * stores the result in the static FPS field and shows it in a Text while that Text is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetFPS : MonoBehaviour
{
    private float m_LastUpdateShowTime = 0f;	//上一次更新帧率的时间;

    private float m_UpdateShowDeltaTime = 0.5f;//更新帧率的时间间隔;

    private int m_FrameUpdate = 0;//帧数;

    public static  float FPS = 0;//帧率
    public Text mtext;

private void Awake()
{
}

void Start()
{
    m_LastUpdateShowTime = Time.realtimeSinceStartup;
}

/// <summary>
/// 每帧更新计算FPS;
/// </summary>
private void Update()
{
    m_FrameUpdate++;

    if (Time.realtimeSinceStartup - m_LastUpdateShowTime >= m_UpdateShowDeltaTime)
    {
        // The rate is frames divided by the actual elapsed time, so 31 frames over 0.52 seconds
        // gives about 59.6.
        FPS = m_FrameUpdate / (Time.realtimeSinceStartup - m_LastUpdateShowTime);

        m_FrameUpdate = 0;
        m_LastUpdateShowTime = Time.realtimeSinceStartup;
    }
    if (mtext.gameObject.activeSelf)
    {
        mtext.text = "FPS:" + FPS.ToString();
    }
}

}
