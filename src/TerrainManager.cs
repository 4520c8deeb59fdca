/*
 * Builds the line of fire tiles that the aircraft douses and whose alpha Aircraft sums to judge
 * the run. Start reads the active fire size from the game manager and lays out one segment per
 * row: SMALL 1, MEDIUM 2, LARGE 4. Each segment places a tile for every left sprite and then every
 * right sprite, and each tile starts either fully lit or invisible. GetTerrObj returns the list
 * itself, not a copy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class TerrainManager : MonoBehaviour
{
    public Sprite[] leftSprites;
    public Sprite[] rightSprites;
    [FormerlySerializedAs("prefab")]
    public GameObject terrainPrefab;
    [FormerlySerializedAs("canvasTransform")]
    public Transform parentCanvas;
    private List<GameObject> objects;
    private Vector3 startPosition = new Vector3(-1900f, -424f, 0);

    public enum Size
    {
        SMALL,    
        MEDIUM,   
        LARGE    
    }

    void Start()
    {
        objects = new List<GameObject>();
        GenerateTerrainObjects(Service.Instance.gameManager.activeFireSize);
    }

    void GenerateTerrainObjects(Size size)
    {
        Vector3 startPosition = new Vector3(-1288f, -424f, 0);

        float terrainSpacing = 34;

        int complexity;
        switch (size)
        {
            case Size.LARGE:
                complexity = 4;
                break;
            case Size.MEDIUM:
                complexity = 2;
                break;
            case Size.SMALL:
                complexity = 1;
                break;
            default:
                complexity = 1;
                break;
        }

        int rows = complexity; 
        int maxHighAlphaPerRow = 4;

        for (int i = 0; i < rows; i++)
        {
            int highAlphaCount = 0;

            // Tile j sits 34 units right of the segment start; from -1288, tile 10 lands at -948.
            for (int j = 0; j < leftSprites.Length + rightSprites.Length; j++)
            {
                Sprite selectedSprite = j < leftSprites.Length
                    ? leftSprites[j]
                    : rightSprites[j - leftSprites.Length];

                bool isHighAlpha = false;
                float randomValue = Random.value;

                // Random.value is at least 0, so once a tile is lit the +0.4 always clears 0.3,
                // and tiles stay lit until four are in a row. The count then resets, and each new
                // run starts with a 20 percent chance. Lit runs of four can sit back to back or be
                // cut short at the row's end.
                if (highAlphaCount > 0 && highAlphaCount < maxHighAlphaPerRow)
                {
                    randomValue += 0.4f;
                    isHighAlpha = randomValue >= 0.3f;
                }
                else
                {
                    highAlphaCount = 0;
                    isHighAlpha = randomValue >= 0.8f;
                }

                GameObject newObj = Instantiate(terrainPrefab, parentCanvas);
                objects.Add(newObj);
                
                Image image = newObj.GetComponent<Image>();

                image.sprite = selectedSprite;
                image.SetNativeSize();

                RectTransform rectTransform = newObj.GetComponent<RectTransform>();
                rectTransform.anchoredPosition3D = startPosition + new Vector3(j * terrainSpacing, 0, 0);

                // Tiles whose x passes 1900 are dropped from the list and destroyed, so they never
                // count toward the alpha total.
                if (rectTransform.anchoredPosition3D.x > 1900)
                {
                    objects.Remove(newObj);
                    Destroy(newObj);
                }

                CanvasGroup cg = newObj.GetComponent<CanvasGroup>();
                if (isHighAlpha)
                {
                    cg.alpha = 1f;
                    highAlphaCount++;
                }
                else
                {
                    cg.alpha = 0f;
                }
            }

            // Advancing by the full segment width places each further row beside the last one
            // along x, at the same height.
            startPosition.x += (leftSprites.Length + rightSprites.Length) * terrainSpacing;
        }
    }

    private void ClearObjectsOffScreen()
    {
        foreach(GameObject obj in objects.ToArray())
        {
            if (obj.transform.position.x > 1900)
            {
                objects.Remove(obj);
                Destroy(obj);
            }
        }
    }

    public List<GameObject> GetTerrObj()
    {
        return objects;
    }
}
