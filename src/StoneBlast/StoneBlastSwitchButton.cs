/*
 * Draws an on/off switch from three named child images: an "on" background filled from the left
 * over an "off" background, and a knob at either end. ConfigUI lays it out from m_IsOn without
 * raising any event. ConfigSwitcher sets the state silently after stopping running tweens.
 * SwitchStatus, which a click also reaches, tweens the knob and fill and raises StatusUpdateEvent.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace StoneBlast
{
  [ExecuteInEditMode()]
  public class StoneBlastSwitchButton : MonoBehaviour, IPointerClickHandler
  {

    #region button bkg sprite 
    [SerializeField]
    private Sprite m_BackgroundSpriteOn;
    [SerializeField]
    private Sprite m_BackgroundSpriteOff;
    #endregion

    #region toggle sprite
    [SerializeField]
    private Sprite m_ToggleSprite;
    [SerializeField]
    private Vector2 m_toggerSize;
    #endregion

    [SerializeField]
    private bool m_IsOn;

    private RectTransform m_RectTransform;
    private Image m_BackgroundImageOn;
    private Image m_BackgroundImageOff;
    private Image m_ToggleImage;
    private RectTransform m_ToggleRectTransform;

    public event SwitchButtonStatusUpdate StatusUpdateEvent;

    private void Awake()
    {
      m_RectTransform = transform.GetComponent<RectTransform>();
      // If a child named _BackgroundImageOff, _BackgroundImageOn or _ToggleImage is missing, Find
      // returns null and the GetComponent call throws.
      m_BackgroundImageOff = transform.Find("_BackgroundImageOff").GetComponent<Image>();
      m_BackgroundImageOn = transform.Find("_BackgroundImageOn").GetComponent<Image>();
      m_ToggleImage = transform.Find("_ToggleImage").GetComponent<Image>();
      m_ToggleRectTransform = m_ToggleImage.GetComponent<RectTransform>();
    }

    private void Start()
    {
      StartCoroutine(ConfigUI());
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Calls are compiled out unless DEBUG is defined, and the method returns at once in play mode.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    void UpdateUIWhenEditMode()
    {
      if (Application.isPlaying)
        return;
      StartCoroutine(ConfigUI());
    }

    private IEnumerator ConfigUI()
    {
      m_BackgroundImageOff.sprite = m_BackgroundSpriteOff;
      m_BackgroundImageOn.sprite = m_BackgroundSpriteOn;
      m_BackgroundImageOn.type = Image.Type.Filled;
      m_BackgroundImageOn.fillMethod = Image.FillMethod.Horizontal;
      m_BackgroundImageOn.fillOrigin = 0;
      m_BackgroundImageOn.fillAmount = m_IsOn ? 1 : 0;

      m_ToggleImage.sprite = m_ToggleSprite;
      // The knob stays at zero scale for one frame and is only sized and placed on the next.
      m_ToggleRectTransform.localScale = Vector3.zero;
      yield return null;

      m_ToggleRectTransform.localScale = Vector3.one;
      m_ToggleRectTransform.sizeDelta = m_toggerSize;
      // The knob moves half the spare width from the centre, to the right when on and to the left
      // when off. For example, a 120-wide switch with a 50-wide knob gives +35 or -35.
      float offset = m_IsOn ? (m_RectTransform.sizeDelta.x - m_toggerSize.x) * 0.5f : -(m_RectTransform.sizeDelta.x - m_toggerSize.x) * 0.5f;
      m_ToggleRectTransform.localPosition = new Vector2(offset, 0);
    }

    public void ConfigSwitcher(bool isOn)
    {
      m_IsOn = isOn;
      // Stopping running tweens first keeps an unfinished SwitchStatus animation from overwriting
      // the new layout.
      m_ToggleRectTransform.DOKill();
      m_BackgroundImageOn.DOKill();
      StartCoroutine(ConfigUI());
    }

    public void OnPointerClick(PointerEventData eventData)
    {
      SwitchStatus(!m_IsOn);
    }

    public void SwitchStatus(bool isOn, bool animated = true)
    {
      if (m_IsOn == isOn)
        return;

      m_IsOn = isOn;
      float time = animated ? 0.25f : 0;
      float offset = m_IsOn ? (m_RectTransform.sizeDelta.x - m_toggerSize.x) * 0.5f : -(m_RectTransform.sizeDelta.x - m_toggerSize.x) * 0.5f;
      float fillAmount = m_IsOn ? 1 : 0;

      m_ToggleRectTransform.DOLocalMoveX(offset, time);
      m_BackgroundImageOn.DOFillAmount(fillAmount, time);

      // The event fires as the tweens start, not when they finish.
      if (StatusUpdateEvent != null)
      {
        StatusUpdateEvent(m_IsOn);
      }
    }

  }
}
