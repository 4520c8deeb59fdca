/*
 * Shows warnings: Alert lights the matching label and flashes the caution or danger icon with a
 * sound, and Stop cancels everything at once. One coroutineStarted flag lets only one flash run at
 * a time, for either kind, so per-frame Alert calls from a unit do not restart it. isAlerting
 * stays true until a flash ends or Stop runs, and Update hides all labels on every frame it is
 * false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WarningManager : MonoBehaviour
{
    [SerializeField] private GameObject cautionStd;
    [SerializeField] private Sprite cautionLit;
    [SerializeField] private GameObject dangerStd;
    [SerializeField] private Sprite dangerLit;
    [SerializeField] private AudioClip caution;
    [SerializeField] private AudioClip danger;
    [SerializeField] private AudioClip clickOff;
    [SerializeField] private GameObject textMorale;
    [SerializeField] private GameObject textWind;
    [SerializeField] private GameObject textFuel;
    
    
    private AudioSource audioSource;
    private bool isAlerting;
    /// <summary>
    /// Shared by caution and danger, so a danger alert that arrives during a caution flash is
    /// ignored until that flash, including its 3 s pause, ends.
    /// </summary>
    private bool coroutineStarted;
    /// <summary>
    /// Icon sprites as loaded, cached by Start so Stop can restore them.
    /// </summary>
    private Sprite cautionNormal;
    private Sprite dangerNormal;
    
    

    private void Start()
    {
        audioSource = GetComponent<AudioSource>();
        cautionNormal = cautionStd.GetComponent<Image>().sprite;
        dangerNormal = dangerStd.GetComponent<Image>().sprite;
        SetLabelsInactive();
    }

    void Update()
    {
        if (!isAlerting)
        {
            SetLabelsInactive();
        }
    }

    public void Stop()
    {
        // Stopping the coroutines skips the end of Flash, so its flags are cleared and both icons
        // put back to their normal look here, to let the next alert start a new flash.
        StopAllCoroutines();
        coroutineStarted = false;
        isAlerting = false;
        cautionStd.GetComponent<Image>().sprite = cautionNormal;
        dangerStd.GetComponent<Image>().sprite = dangerNormal;
        SetLabelsInactive();
    }

    public void Alert(WarningType type, Warning warning)
    {
        isAlerting = true;
        
        switch (type)
        {
            case WarningType.CAUTION:
            {
                if (coroutineStarted)
                {
                    return;
                }

                coroutineStarted = true;
                StartCoroutine(Flash(cautionStd, cautionLit, caution));
                break;
            }
            case WarningType.DANGER:
            {
                if (coroutineStarted)
                {
                    return;
                }
                
                coroutineStarted = true;
                StartCoroutine(Flash(dangerStd, dangerLit, danger));
                break;
            }
        }

        // The label is switched on for every call, even when a flash is already running.
        switch (warning)
        {
            case Warning.FUEL:
            {
                textFuel.SetActive(true);
                break;
            }
            case Warning.WIND:
            {
                textWind.SetActive(true);
                break;
            }
            case Warning.MORALE:
            {
                textMorale.SetActive(true);
                break;
            }
        }
    }

    /// <summary>
    /// Blinks the icon lit twice, holds it lit for 0.5 s, then waits 3 s before clearing the flags.
    /// The cycle lasts 4.3 s, so a condition reported every frame repeats the flash about that
    /// often.
    /// </summary>
    IEnumerator Flash(GameObject icon, Sprite litSprite, AudioClip clip)
    {
        print("coroutine started");
        Sprite defaultSprite = icon.GetComponent<Image>().sprite;
        icon.GetComponent<Image>().sprite = litSprite;
        audioSource.PlayOneShot(clip);
        yield return new WaitForSeconds(.2f);
        icon.GetComponent<Image>().sprite = defaultSprite;
        yield return new WaitForSeconds(.2f);
        icon.GetComponent<Image>().sprite = litSprite;
        yield return new WaitForSeconds(.2f);
        icon.GetComponent<Image>().sprite = defaultSprite;
        yield return new WaitForSeconds(.2f);
        icon.GetComponent<Image>().sprite = litSprite;
        yield return new WaitForSeconds(.5f);
        audioSource.PlayOneShot(clickOff);
        icon.GetComponent<Image>().sprite = defaultSprite;
        yield return new WaitForSeconds(3);
        coroutineStarted = false;
        isAlerting = false;
        print("done");
    }

    private void SetLabelsInactive()
    {
        textMorale.SetActive(false);
        textWind.SetActive(false);
        textFuel.SetActive(false);
    }
}
