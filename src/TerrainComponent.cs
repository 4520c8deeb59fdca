/*
 * Makes one fire tile fade as particles hit it. Each particle collision lowers a counter from 25,
 * sets the tile's CanvasGroup alpha to the counter over 25, and leaves a sprite stuck at a random
 * point on the tile.
 */
using UnityEngine;

public class TerrainComponent : MonoBehaviour
{
    CanvasGroup canvasGroup;
    RectTransform rectTransform;
    float collisionCount = 25;
    [SerializeField] private GameObject particlePrefab;

    void Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        rectTransform = GetComponent<RectTransform>();
    }

    void OnParticleCollision(GameObject other)
    {
        collisionCount--;
        SpawnStuckParticle();

        float maxCollisions = 25;

        // A tile at alpha 0 stays at 0. After 5 hits a lit tile shows 20/25 = 0.8, and past 25
        // hits Lerp clamps the alpha to 0.
        if (canvasGroup.alpha != 0)
        {
            float newAlpha = Mathf.Lerp(0f, 1f, collisionCount / maxCollisions);

            canvasGroup.alpha = newAlpha;
        }
    }

    void OnParticleTrigger()
    {
        print("trigger!");
    }

    private void SpawnStuckParticle()
    {
        GameObject particleObj = Instantiate(particlePrefab, transform);

        // Picks a random local point inside the rect at z -1, then converts it to world space.
        Vector3 randomPosition = new Vector3(
            Random.Range(rectTransform.rect.xMin, rectTransform.rect.xMax), 
            Random.Range(rectTransform.rect.yMin, rectTransform.rect.yMax),
            -1f);
        particleObj.transform.position = rectTransform.TransformPoint(randomPosition);

        particleObj.GetComponent<SpriteRenderer>().sortingOrder = 2;
    }
}
