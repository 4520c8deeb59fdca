/*
 * Makes a menu button blink while the pointer rests on it: entering starts a coroutine that
 * alternates every 0.25 s between the hover look and the original sprite, scale and position,
 * playing the hover sound on each hover phase. Leaving stops that loop, restores the values
 * captured in Start, and stops the audio source.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class MenuButtonHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public Sprite ogSprite;
	public Sprite hoverSprite;
	public AudioClip hoverSound;

	Image _buttonImage;
    bool _isHovering;

    AudioSource _audioSource;

    RectTransform _rectTransform;
    Vector3 _ogScale;
    Vector3 _ogPosition;

    Coroutine _hoverRoutine;

    /// <summary>
    /// Original scale and position are read here, so the button always returns to its Start layout
    /// on exit.
    /// </summary>
    public void Start()
	{
        _isHovering = false;
        _buttonImage = GetComponent<Image>();
        _audioSource = GetComponent<AudioSource>();

        _rectTransform = GetComponent<RectTransform>();
        _ogScale = _rectTransform.localScale;
        _ogPosition = _rectTransform.localPosition;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _isHovering = true;
        // Stopping the previous loop first keeps two blink loops from writing to the same image
        // and transform.
        if (_hoverRoutine != null)
        {
            StopCoroutine(_hoverRoutine);
        }
        _hoverRoutine = StartCoroutine(Hover());
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _isHovering = false;
        if (_hoverRoutine != null)
        {
            StopCoroutine(_hoverRoutine);
            _hoverRoutine = null;
            _buttonImage.sprite = ogSprite;
            _rectTransform.localScale = _ogScale;
            _rectTransform.localPosition = _ogPosition;
        }
        _audioSource.Stop();
    }

    IEnumerator Hover()
    {
        while (_isHovering)
        {
            
            _buttonImage.sprite = hoverSprite;
            // Only the three listed tags change scale or position; any other tag gets the sprite
            // swap alone.
            switch (gameObject.tag){
                case "MainMenuUICampaignButton":
                    _rectTransform.localScale = new Vector3(1.84f, 1.5f, 1);
                    break;
                case "MainMenuUIOptionsButton":
                    _rectTransform.localPosition = new Vector3(0.87f, -74.6f, 0f);
                    _rectTransform.localScale = new Vector3(1.6f, 1.4f, 1f);
                    break;
                case "MainMenuUIQuitButton":
                    _rectTransform.localPosition = new Vector3(1.03f, -187.28f, 0f);
                    _rectTransform.localScale = new Vector3(1.18f, 1.65f, 1);
                    break;
            }
            _audioSource.PlayOneShot(hoverSound);
            // WaitForSeconds runs on scaled time, so the blink halts while timeScale is 0.
            yield return new WaitForSeconds(0.25f);

            _buttonImage.sprite = ogSprite;
            _rectTransform.localScale = _ogScale;
            _rectTransform.localPosition = _ogPosition;
            yield return new WaitForSeconds(0.25f);
            
        }

    }

}
