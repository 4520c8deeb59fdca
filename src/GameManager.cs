using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Game state that outlives scene loads: the tutorial flag and the unit, payload and fire size of
/// the current drop. Moves the game into a unit's drop minigame and back to GameView.
/// </summary>
public class GameManager : MonoBehaviour
{
    public string activeUnit;
    public float activePayload;
    public TerrainManager.Size activeFireSize;
    public bool isTutorialActive;

    private bool isInDrop;
    private DropState dropResult;

    public void Begin()
    {
        // The game opens with the overworld tutorial.
        isTutorialActive = true;
    }

    /// <summary>
    /// Every fire under a drop calls this; only the first call of a drop sizes the fire from the
    /// flagged fires and loads the active unit's minigame.
    /// </summary>
    public void EnterDrop(string dropName)
    {
        if (isInDrop)
        {
            return;
        }
        isInDrop = true;

        int flagged = FlaggedFires().Count();

        if (flagged >= 4)
        {
            activeFireSize = TerrainManager.Size.LARGE;
        }
        else if (flagged >= 2)
        {
            activeFireSize = TerrainManager.Size.MEDIUM;
        }
        else
        {
            activeFireSize = TerrainManager.Size.SMALL;
        }

        SceneManager.LoadScene("MiniGame" + GameObject.Find(activeUnit).tag);
    }

    public void ReturnFromDrop(DropState state)
    {
        dropResult = state;
        SceneManager.sceneLoaded += OnReturnedToGameView;
        SceneManager.LoadScene("GameView");
    }

    /// <summary>The fires still burning that the current drop flagged.</summary>
    private IEnumerable<FireObject> FlaggedFires()
    {
        return Service.Instance.fireController._fireObjects
            .Where(fire => fire != null)
            .Select(fire => fire.GetComponent<FireObject>())
            .Where(fire => fire.flaggedInDrop);
    }

    private void OnReturnedToGameView(Scene scene, LoadSceneMode mode)
    {
        SceneManager.sceneLoaded -= OnReturnedToGameView;
        isInDrop = false;

        foreach (FireObject fire in FlaggedFires())
        {
            // A successful drop puts its fires out; otherwise they burn on, no longer flagged.
            if (dropResult == DropState.SUCCESS)
            {
                Destroy(fire.gameObject);
            }
            else
            {
                fire.flaggedInDrop = false;
            }
        }

        UnitSelectManager unit = GameObject.Find(activeUnit).GetComponent<UnitSelectManager>();
        if (dropResult == DropState.CRASH)
        {
            unit.CrashNoCoroutine();
        }
        else
        {
            unit.SetPayload(activePayload);
            unit.OnSceneLoad();
        }
    }
}
