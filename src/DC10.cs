using UnityEngine;

/// <summary>
/// Plane with a stall speed of 120, the highest of the three.
/// </summary>
public class DC10 : Aircraft
{
    private AudioSource src;
    private AudioSource src2;

    protected override void Start()
    {
        // Set before base.Start so it is ready for the first MoveAircraft.
        stallSpeed = 120;
        base.Start();
        
        effectAudio = new GameObject("EffectAudioSource").AddComponent<AudioSource>();
        effectAudio.volume = 0.25f;

        var obj = new GameObject("AmbientAudioSource");
        src = obj.AddComponent<AudioSource>();

        src.clip = this.ambient;
        src.loop = true;
        src.playOnAwake = false;
        src.volume = 0.75f;


        var obj2 = new GameObject("TurbulenceAudioSource");
        src2 = obj2.AddComponent<AudioSource>();

        src2.clip = Resources.Load<AudioClip>("Sound/MiniGame/turb");
        src2.loop = true;
        src2.playOnAwake = false;
        src2.volume = 0.75f;
    }

    protected override void Update()
    {
        base.Update();
        // Ambient and turbulence loops stay silent while the start canvas still exists.
        if (GameObject.Find("Canvas-Start") != null)
        {
            return;
        }

        if (!src.isPlaying)
        {
            src.Play();
        }
        if (!src2.isPlaying)
        {
            src2.Play();
        }
    }
}
