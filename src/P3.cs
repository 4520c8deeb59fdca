/*
 * Configures the P3 variant of the aircraft with a stall speed of 100, plus a drop-effect source
 * and looping ambient and turbulence sources on separate GameObjects. Each frame the base logic
 * runs first, and then the loops are started or restarted only once no Canvas-Start object exists.
 */
using UnityEngine;

public class P3 : Aircraft
{
    private AudioSource ambientSource;
    private AudioSource turbulenceSource;

    protected override void Start()
    {
        stallSpeed = 100;
        base.Start();

        // Created after base.Start, and used by the base drop methods from the first Update
        // onward.
        effectAudio = new GameObject("EffectAudioSource").AddComponent<AudioSource>();
        effectAudio.volume = 0.25f;

        ambientSource = new GameObject("AmbientAudioSource").AddComponent<AudioSource>();

        ambientSource.clip = this.ambient;
        ambientSource.loop = true;
        ambientSource.playOnAwake = false;
        ambientSource.volume = 0.75f;


        turbulenceSource = new GameObject("TurbulenceAudioSource").AddComponent<AudioSource>();

        turbulenceSource.clip = Resources.Load<AudioClip>("Sound/MiniGame/turb");
        turbulenceSource.loop = true;
        turbulenceSource.playOnAwake = false;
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
