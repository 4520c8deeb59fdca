using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Spawns, spreads and announces fires while the GameView scene is active, and points a warning
/// triangle at each new fire.
/// </summary>
public class FireController : MonoBehaviour
{
	public GameObject fireYellow;
	public List<GameObject> _fireObjects = new List<GameObject>();
	private float timeSinceLastSpreadCheck;
	public GameObject fireContainer;
	public GameObject townColliders;
	private float timeSinceLastNewFire;
	private float spreadCheckInterval = 15f;
	private float newFireInterval = 60f;
	public int maxFires = 100; // Maximum number of fires allowed
	private bool isFlashingTriangle = false;
	private GameObject[] warningZones;



	public void Start()
	{
		// Load the fire gameobject
		fireYellow = (GameObject)Resources.Load("Prefabs/FireYellow");
		fireContainer = new GameObject("FireContainer");
		fireContainer.transform.position = Vector3.zero;

		// The container outlives scene loads, so fires stay parented to an object that still
		// exists after a scene change.
		DontDestroyOnLoad(fireContainer);
		
		_fireObjects = new List<GameObject>();

		GameObject warningZonesParent = GameObject.Find("WarningZones");
		// GetComponentsInChildren includes the parent's own Transform, so it is filtered out to
		// leave only the zone objects.
		warningZones = warningZonesParent.GetComponentsInChildren<Transform>()
    .Where(t => t != warningZonesParent.transform)
    .Select(t => t.gameObject)
    .ToArray();

	}

	public void Begin()
	{
		// The first fire appears 5 s after Begin is called.
		Invoke(nameof(InstantiatePrologueFire), 5f);
	}
	

	private void InstantiatePrologueFire()
	{

		GameObject newFire = Instantiate(fireYellow, new Vector3(577, 740, -1f), Quaternion.identity);
        _fireObjects.Add(newFire);
		newFire.transform.SetParent(fireContainer.transform);
		Service.Instance.audioManager.PlayNewFire();

		StartCoroutine(FlashWarningTriangle(newFire.transform.position));

	}

	// Update is called every Frame
	void Update()
	{
		// Timers advance only in GameView, so time spent in other scenes does not count toward
		// spreads or new fires.
		if (SceneManager.GetActiveScene().name.Equals("GameView"))
		{
			timeSinceLastSpreadCheck += Time.deltaTime;
			timeSinceLastNewFire += Time.deltaTime;

			// Spread the fires if a certain amount of time has passed
			if (timeSinceLastSpreadCheck >= spreadCheckInterval)
			{
				SpreadFires();
				timeSinceLastSpreadCheck = 0f;
			}

			// Spawn new fires at a certain interval if the fire count is less than the limit
			if (timeSinceLastNewFire >= newFireInterval && _fireObjects.Count < maxFires)
			{
				InstantiateRandomFires();
				timeSinceLastNewFire = 0f;
			}
		}

	}


	/// <summary>
	/// Gives every fire that CanSpread one chance to add a neighbour, with spread checks 15 s
	/// apart.
	/// </summary>
	private void SpreadFires()
	{

		if (_fireObjects == null)
		{
			_fireObjects = new List<GameObject>();
		}

		// Iterate over the fire objects in the list
		// The loop walks a copy of the list, so each spread fire joins _fireObjects at once and
		// PositionIsOccupied sees it for the rest of the check.
		foreach (GameObject fireObject in _fireObjects.ToArray())
		{
			// Fires put out by water or a drop stay in the list as destroyed entries, so they are
			// skipped, as PositionIsOccupied does.
			if (fireObject == null)
			{
				continue;
			}

			FireObject fireObjectComponent = fireObject.GetComponent<FireObject>();


			// Check if the fire object can spread
			if (fireObjectComponent.CanSpread())
			{

				// Get a position for the fire object to spread
				Vector3 spreadPosition = fireObjectComponent.GetSpreadPosition();

				// If this position is not occupied, spawn a new fireObject
				if (!PositionIsOccupied(spreadPosition))
				{
					GameObject newFireObject = Instantiate(fireYellow, spreadPosition, Quaternion.identity);
					_fireObjects.Add(newFireObject);
					newFireObject.transform.SetParent(fireContainer.transform);
				}
			}
		}
	}


	private void InstantiateRandomFires()
	{
		// Vector3.zero is the "nothing found" result from GetRandomPosition, so a zero result
		// spawns nothing this interval. The timer still resets.
		Vector3 randomPosition = GetRandomPosition();

		if (randomPosition != Vector3.zero) // Check if a valid position was found
		{
			GameObject newFire = Instantiate(fireYellow, randomPosition, Quaternion.identity);
			_fireObjects.Add(newFire);
			newFire.transform.SetParent(fireContainer.transform);

			Service.Instance.audioManager.PlayNewFire();
			// Flash warning triangles
			StartCoroutine(FlashWarningTriangle(newFire.transform.position));

		}

	}
	// Gets a random position within an inclusive range
	private Vector3 GetRandomPosition()
	{
		// Find the townColliders, used as the hitbox for when fire should spawn. They are found
		// for each new fire, as GameView is rebuilt after every drop.
		townColliders = GameObject.Find("TownColliders");
		// At most 10 attempts, so a crowded map cannot stall the frame.
		for (int i = 0; i < 10; i++)
		{   // Random point inside the bounds
			// x is in [-1500, 500] and y is in [-1800, 1000]. z = -1 draws the fire in front of
			// the map at z = 0.
			Vector3 randomPosition = new Vector3(Random.Range(-1500f, 500f), Random.Range(-1800f, 1000f), -1f);

			// Check if position is occupied or is too close to a town and return it if not
			if (!PositionIsOccupied(randomPosition) && IsFarFromTownColliders(randomPosition))
			{
				return randomPosition;
			}
		}
		return Vector3.zero;
	}

	// Returns true if a fire is already at this position, false if not
	private bool PositionIsOccupied(Vector3 position)
	{
		foreach (GameObject fire in _fireObjects)
		{
			// Null entries are skipped so destroyed fires left in the list do not count. Within
			// 0.22 units counts as the same spot.
			if (fire != null && Vector3.Distance(fire.transform.position, position) < 0.22f)
			{
				return true;
			}
		}
		return false;
	}

	// Checks if a given position is far enough away from any town collider
	private bool IsFarFromTownColliders(Vector3 position)
	{

		// With no TownColliders object in the scene, every position passes this check.
		if (townColliders == null)
		{
			return true;
		}

		// Iterating a Transform visits its direct children only.
		foreach (Transform townCollider in townColliders.transform)
		{
			if (Vector3.Distance(townCollider.position, position) < 200f) // Too close
			{
				return false;
			}
		}
		return true;
	}

	// Function to flash the warning triangle at a given position
	private IEnumerator FlashWarningTriangle(Vector3 firePosition)
	{
		// UpdateTriangle keeps tracking the fire for as long as this flag is true.
		isFlashingTriangle = true; // Set flag to true
		GameObject triangle = GameObject.Find("WarningTriangle");
		CanvasGroup cg = triangle.GetComponent<CanvasGroup>();

		// Start a coroutine to update the position continuously
		StartCoroutine(UpdateTriangle(triangle, firePosition));

		// Flash the triangle on and off
		CanvasGroupDisplayer.Show(cg);
		// Six show/hide cycles of 0.5 s each, so the triangle is active for about 5.5 s.
		yield return new WaitForSeconds(0.5f);
		CanvasGroupDisplayer.Hide(cg);
		yield return new WaitForSeconds(0.5f);
		CanvasGroupDisplayer.Show(cg);
		yield return new WaitForSeconds(0.5f);
		CanvasGroupDisplayer.Hide(cg);
		yield return new WaitForSeconds(0.5f);
		CanvasGroupDisplayer.Show(cg);
		yield return new WaitForSeconds(0.5f);
		CanvasGroupDisplayer.Hide(cg);
		yield return new WaitForSeconds(0.5f);
		CanvasGroupDisplayer.Show(cg);
		yield return new WaitForSeconds(0.5f);
		CanvasGroupDisplayer.Hide(cg);
		yield return new WaitForSeconds(0.5f);
		CanvasGroupDisplayer.Show(cg);
		yield return new WaitForSeconds(0.5f);
		CanvasGroupDisplayer.Hide(cg);
		yield return new WaitForSeconds(0.5f);
		CanvasGroupDisplayer.Show(cg);
		yield return new WaitForSeconds(0.5f);
		CanvasGroupDisplayer.Hide(cg);

		// Stop the coroutine
		isFlashingTriangle = false;
	}



	private IEnumerator UpdateTriangle(GameObject triangle, Vector3 firePosition)
	{
		// The scene is checked once, on entry. A scene change mid-flash does not stop the loop.
		if (SceneManager.GetActiveScene().name.Equals("GameView"))
		{


			// Screen-pixel margins applied only to an edge-clamped triangle.
			float leftPadding = 600f;   // Large left padding to accommodate the wind indicator
			float rightPadding = 300f;  // Medium right padding to accommodate the scroll bar
			float bottomPadding = 100f; // Slight bottom padding
			float topPadding = 50f;     // Slight top padding

			// Find the Arrow GameObject within the WarningTriangle
			Transform arrowTransform = triangle.transform.Find("Arrow");

			// Update the triangle position to match the fire position
			while (isFlashingTriangle)
			{
				// Convert the world position of the fire to viewport space
				Vector3 viewportPos = Camera.main.WorldToViewportPoint(firePosition);

				// Check if the fire is within the camera's view
				if (viewportPos.x >= 0f && viewportPos.x <= 1f && viewportPos.y >= 0f && viewportPos.y <= 1f && viewportPos.z > 0f)
				{
					// Fire is in view, ensure the triangle is positioned on the fire and arrow is not displayed
					triangle.transform.position = firePosition;
					arrowTransform.gameObject.SetActive(false);
				}
				else
				{
					// Fire is out of view, position triangle along the edge of the screen and display the arrow
					Vector3 screenPos = Camera.main.WorldToScreenPoint(firePosition);
					// Keeps the triangle 15 px inside the screen. This also covers fires behind
					// the camera.
					screenPos.x = Mathf.Clamp(screenPos.x, 15, Screen.width - 15);
					screenPos.y = Mathf.Clamp(screenPos.y, 15, Screen.height - 15);

					// Add paddings to prevent the triangle from overlapping UI elements
					if (screenPos.x <= leftPadding)
					{
						// The padding is added to the clamped coordinate, not set as a minimum. A
						// point at x = 15 moves to x = 615.
						screenPos.x += leftPadding;
					}
					else if (screenPos.x >= Screen.width - rightPadding)
					{
						screenPos.x -= rightPadding;
					}

					if (screenPos.y <= bottomPadding)
					{
						screenPos.y += bottomPadding;
					}
					else if (screenPos.y >= Screen.height - topPadding)
					{
						screenPos.y -= topPadding;
					}

					// Convert screen space back to world space
					Vector3 worldPos = Camera.main.ScreenToWorldPoint(screenPos);
					// z is reset to -1 because ScreenToWorldPoint returns the camera plane's
					// depth, which would put the triangle at the camera.
					worldPos.z = -1f;

					triangle.transform.position = worldPos;
					arrowTransform.gameObject.SetActive(true);

					// Calculate the direction from the triangle to the fire
					Vector2 direction = (firePosition - triangle.transform.position).normalized;

					// Calculate the angle based on the direction
					float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + 90f;

					// Update the rotation of the arrow
					arrowTransform.rotation = Quaternion.Euler(0f, 0f, angle);
				}

				// Repositioned every frame, so the marker follows camera pans during the flash.
				yield return null;
			}
		}
	}
}
