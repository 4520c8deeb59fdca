/*
 * Keeps one persistent Service object that creates the game, fire, wind and audio managers on
 * itself in Awake, keeps them across scene loads, and starts the fire controller before the game
 * manager; other scripts reach the managers through the static Instance.
 */
using UnityEngine;

public class Service : MonoBehaviour
{
    public GameManager gameManager;
    public FireController fireController;
    public WindController windController;
    public AudioManager audioManager;

    public static Service Instance { get; private set; }

    void Awake()
    {
        // Singleton pattern to ensure only one instance of Service exists
        if (Instance != null && Instance != this)
        {
            // A later copy removes only this component; its GameObject stays.
            Destroy(this);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);

            // Initialize managers
            gameManager = gameObject.AddComponent<GameManager>();
            fireController = gameObject.AddComponent<FireController>();
            windController = gameObject.AddComponent<WindController>();
            audioManager = gameObject.AddComponent<AudioManager>();

            DontDestroyOnLoad(gameManager);
            DontDestroyOnLoad(fireController);
            DontDestroyOnLoad(windController);
            DontDestroyOnLoad(audioManager);

            fireController.Begin();
            gameManager.Begin();
        }
    }
}
