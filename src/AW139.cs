/*
 * Sets up the AW139 variant of the shared aircraft behaviour with a low stall speed of 10. It also
 * builds an effect source for drop sounds and looping ambient and turbulence sources, each on its
 * own new GameObject. Each frame the base logic runs first, and the loops are started, or
 * restarted if stopped, only while no object named Canvas-Start exists.
 */
using UnityEngine;

public class AW139 : Aircraft
{
    private AudioSource ambientSource;
    private AudioSource turbulenceSource;

    protected override void Start()
    {
        stallSpeed = 10;
        base.Start();

        // Created after base.Start, and used by the base drop methods from the first Update on.
        effectAudio = new GameObject("EffectAudioSource").AddComponent<AudioSource>();
        effectAudio.volume = 0.25f;

        ambientSource = new GameObject("AmbientAudioSource").AddComponent<AudioSource>();

        ambientSource.playOnAwake = false;
        ambientSource.clip = this.ambient;
        ambientSource.loop = true;
        ambientSource.volume = 0.75f;
        
        turbulenceSource = new GameObject("TurbulenceAudioSource").AddComponent<AudioSource>();

        turbulenceSource.clip = Resources.Load<AudioClip>("Sound/MiniGame/turb");
        turbulenceSource.playOnAwake = false;
        turbulenceSource.loop = true;
        turbulenceSource.volume = 0.75f;
    }

    protected override void Update()
    {
        base.Update();

        if (GameObject.Find("Canvas-Start") != null)
        {
            return;
        }

        if (!ambientSource.isPlaying)
        {
            ambientSource.Play();
        }
        if (!turbulenceSource.isPlaying)
        {
            turbulenceSource.Play();
        }
    }
}
