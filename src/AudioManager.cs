/*
 * Plays voice-line clips one after another through a single shared audio source. Each public Play
 * method loads three variants of one line from Resources, picks one at random and appends it to a
 * queue. Update starts the next queued clip whenever the source reports it is idle, so requests
 * made close together are heard in order rather than on top of each other. Start must run before
 * any Play method, since it creates both the source and the queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    private AudioSource audioSource;
    /// <summary>
    /// Clips wait here in request order; the Play methods fill it and DequeueAndPlay drains it one
    /// clip at a time.
    /// </summary>
    private Queue<AudioClip> queue;
    // Start is called before the first frame update
    void Start()
    {
        // The source sits on its own new GameObject, which the next line keeps across scene loads,
        // so queued lines go on playing when the scene changes.
        audioSource = new GameObject("ManagerAudioSource").AddComponent<AudioSource>();
        DontDestroyOnLoad(audioSource);

        queue = new Queue<AudioClip>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!audioSource.isPlaying)
        {
            // Only one clip leaves the queue per idle check, and the rest wait for later frames.
            DequeueAndPlay();
        }
    }

    private void DequeueAndPlay()
    {
        // With an empty queue the source stays idle and the check repeats on the next frame.
        if (queue.Count > 0)
        {
            AudioClip audioClip = queue.Dequeue();
            audioSource.PlayOneShot(audioClip);
        }
    }

    public void PlayDropStart()
    {
        new GameObject("TempSrc").AddComponent<AudioSource>();
        List<AudioClip> options = new List<AudioClip>();
        options.Add(Resources.Load<AudioClip>("Sound/VO/dropstart1"));
        options.Add(Resources.Load<AudioClip>("Sound/VO/dropstart2"));
        options.Add(Resources.Load<AudioClip>("Sound/VO/dropstart3"));
        // The int overload of Random.Range excludes its max, so index is 0, 1 or 2, giving each of
        // the three clips an equal chance.
        int index = Random.Range(0, options.Count);
        queue.Enqueue(options[index]);
    }

    public void PlayGoodDrop()
    {
        new GameObject("TempSrc").AddComponent<AudioSource>();
        List<AudioClip> options = new List<AudioClip>();
        options.Add(Resources.Load<AudioClip>("Sound/VO/gooddrop1"));
        options.Add(Resources.Load<AudioClip>("Sound/VO/gooddrop2"));
        options.Add(Resources.Load<AudioClip>("Sound/VO/gooddrop3"));
        int index = Random.Range(0, options.Count);
        queue.Enqueue(options[index]);
    }

    public void PlayBadDrop()
    {
        new GameObject("TempSrc").AddComponent<AudioSource>();
        List<AudioClip> options = new List<AudioClip>();
        options.Add(Resources.Load<AudioClip>("Sound/VO/baddrop1"));
        options.Add(Resources.Load<AudioClip>("Sound/VO/baddrop2"));
        options.Add(Resources.Load<AudioClip>("Sound/VO/baddrop3"));
        int index = Random.Range(0, options.Count);
        queue.Enqueue(options[index]);
    }

    public void PlayCrashDrop()
    {
        new GameObject("TempSrc").AddComponent<AudioSource>();
        List<AudioClip> options = new List<AudioClip>();
        options.Add(Resources.Load<AudioClip>("Sound/VO/crash1"));
        options.Add(Resources.Load<AudioClip>("Sound/VO/crash2"));
        options.Add(Resources.Load<AudioClip>("Sound/VO/crash3"));
        int index = Random.Range(0, options.Count);
        queue.Enqueue(options[index]);
    }

    public void PlayDropRelease()
    {
        new GameObject("TempSrc").AddComponent<AudioSource>();
        List<AudioClip> options = new List<AudioClip>();
        options.Add(Resources.Load<AudioClip>("Sound/VO/droprelease1"));
        options.Add(Resources.Load<AudioClip>("Sound/VO/droprelease2"));
        options.Add(Resources.Load<AudioClip>("Sound/VO/droprelease3"));
        int index = Random.Range(0, options.Count);
        queue.Enqueue(options[index]);
    }

    public void PlayNewFire()
    {
        new GameObject("TempSrc").AddComponent<AudioSource>();
        List<AudioClip> options = new List<AudioClip>();
        options.Add(Resources.Load<AudioClip>("Sound/VO/newfire1"));
        options.Add(Resources.Load<AudioClip>("Sound/VO/newfire2"));
        options.Add(Resources.Load<AudioClip>("Sound/VO/newfire3"));
        int index = Random.Range(0, options.Count);
        queue.Enqueue(options[index]);
    }
}
