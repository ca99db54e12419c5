/*
 * Turns pointer strokes into physics bodies. Each frame the pointer is mapped to world units. A
 * left-button press starts a curve object, and while the button is held each accepted point adds a
 * thin box collider along the last segment to that object's composite collider. Segment length is
 * paid from the ink budget curDistance. A stroke ends on release, in the top band, or when ink
 * runs out. It is then discarded if it has no segments, merged into a touched curve, or made a
 * dynamic body. Segments blocked by raycastMask are refused and previewed with the gray line.
 */
using UnityEngine;
using System.Collections.Generic;

public class HG_Draw : MonoBehaviour {
	public static HG_Draw Instance;

	public bool isDrawEnabled;

	[Header("Input")]
	public Vector2 mouse;
	public Vector2 oldMouse;
	public Vector2 worldSize;

	[Header("Prefab")]
	public GameObject colliderPrefab;
	public GameObject boxcColliderPrefab;

	private float tempFloat;
	private int tempInt;
	private Vector3 tempVec;

	private float screenWidth;
	private float screenHeight;

	[Header("Info")]
	public GameObject curCurve;
	public CompositeCollider2D curColl;

	public List<Vector2> curPoints = new List<Vector2> ();

	[Header("Distance Draw")]
	public float maxDistance;
	public float curDistance;
	public UI2DSprite distanceBar;
	public UILabel percentLabel;

	[Header("Pen")]
	public Transform pen;
	public float  penMaxRotation;
	private float tempRotation;
	private bool isPenRight;

	[Header("Curves (For Delete)")]
	public List<GameObject> curves = new List<GameObject> ();
	private List<Transform> boxColliders = new List<Transform> ();

	[Header("Gray Line")]
	public Transform grayLine;
	public LayerMask raycastMask;
	private RaycastHit2D raycastHit2D;
	private RaycastHit2D[] hits;

	[Header("Colors")]
	public HG_Colors[] colorsPresets;
	private Color[] curColors;
	int currentColorNum;

	[Header("Sound")]
	public AudioSource soundMel;

	//Set Color
	public void SetColor (int index) {
		// This must run before the first segment is drawn, because GetNextColor reads curColors.
		curColors = colorsPresets [index].colors;
	}

	//Get New Color
	Color GetNextColor () {
		// The counter is incremented before reading, so starting from 0 the first color returned
		// is index 1, wrapping to 0 after the last.
		currentColorNum++;
		if (currentColorNum >= curColors.Length) {
			currentColorNum = 0;
		}
		return curColors[currentColorNum];
	}

	//Awake
	void Awake () {
		Instance = this;
	}

	//Start
	void Start () {
		ResetDraw ();
		Input.simulateMouseWithTouches = true;
	}

	//Draw Set Enable
	public void DrawSetEnable (bool _isEnable) {
		isDrawEnabled = _isEnable;
		if (isDrawEnabled == false) {
			oldMouse = Vector2.zero;
		}
	}

	//Update
	void Update () {
		if (isDrawEnabled) {
			UpdateDraw ();
		} else {
			if (soundMel.isPlaying) {
				soundMel.Stop ();
			}
		}
	}

	//Update Pen
	void UpdatePen (Vector3 _newPos, float deltaRotation) {
		pen.transform.position = _newPos;
		tempRotation += deltaRotation;
		// tempRotation grows with the distance moved, so the pen swings up to 15 degrees either
		// side of -30 while the pointer travels and holds its angle when it stops.
		pen.transform.rotation = Quaternion.Euler(0, 0, -30f + Mathf.Sin (tempRotation) * 15f);
	}

	//Update Draw
	private void UpdateDraw () {
		screenWidth = Screen.width;
		screenHeight = Screen.height;
		mouse = Input.mousePosition;
		// Centres, normalises and scales the pointer: on 1920x1080 with worldSize (5, 5), pixel
		// (1440, 810) gives x = 0.25 * 1.78 * 5 ≈ 2.22 and y = 0.25 * 5 = 1.25.
		mouse.x -= screenWidth * 0.5f;
		mouse.y -= screenHeight * 0.5f;
		mouse.x /= screenWidth;
		mouse.y /= screenHeight;
		mouse.x *= screenWidth / screenHeight * worldSize.x;
		mouse.y *= worldSize.y;

		// The melody is checked only every 20th frame. It plays while the pen moves on an active
		// stroke and pauses otherwise.
		if (Time.frameCount % 20 == 0) {
			if (mouse != oldMouse && Input.GetMouseButton(0) && curCurve != null) {
				if (soundMel.isPlaying == false) {
					soundMel.Play ();
				}
			} else {
				soundMel.Pause ();
			}
		}

		if (mouse.y > 3.5f) {
			EndCurve ();
			oldMouse = mouse;
			return;
		}

		if (Input.GetMouseButtonDown (0)) {
			NewCurve ();
		}
		if (Input.GetMouseButtonUp (0)) {
			EndCurve ();
			oldMouse = mouse;
			return;
		}

		if (Input.GetMouseButton (0)) {
			if (curCurve != null) {
				UpdatePen (mouse, (mouse - oldMouse).magnitude);
				if (oldMouse != Vector2.zero) {
					if (mouse != oldMouse) {
						TryAddNewPoint (mouse);
					}
				} else {
					TryAddNewPoint (mouse);
				}
			}
			oldMouse = mouse;
		} else {
			oldMouse = Vector2.zero;
			oldMouse = mouse;
		}
	}

	//New Curve
	void NewCurve () {
		// With no ink left no curve object is made, so curCurve stays null and the held-button
		// code adds nothing.
		if (curDistance <= 0) {
			return;
		}

		curPoints.Clear ();

		curCurve = Instantiate (colliderPrefab);
		curves.Add (curCurve);
		curColl = curCurve.GetComponent<CompositeCollider2D> ();

		boxColliders.Clear ();
	}

	//End Curve
	void EndCurve () {
		if (curCurve != null) {
			// A press with no accepted segment leaves an empty object, which is removed here.
			if (boxColliders.Count == 0) {
				curves.Remove (curCurve);
				Destroy (curCurve);
			} else {
				// curves already holds this stroke, so a count of 1 means it is the first one
				// kept.
				if (curves.Count == 1) {
					HG_Controller.Instance.FirstCurveWasCreated ();
				}

				if (CheckEndCurve () == false) {
					ActivateCollider ();
				}
			}

			curCurve = null;
			pen.gameObject.SetActive (false);
			SetActiveGrayLine (false);
		}
	}

	//Check End Curve
	bool CheckEndCurve () {
		// If any segment touches an existing curve, the new boxes are moved into that curve's
		// composite and it is rebuilt as one body, its old boxes counted with the new ones.
		for (int i = 0; i < curPoints.Count - 1; i++) {
			// The first segment whose ray hits a collider tagged HG_Curve decides the merge. The
			// stroke's own composite is destroyed, but its emptied object stays in curves until
			// ResetDraw.
			if (RayCast (curPoints [i], curPoints [i + 1])) {
				if (raycastHit2D.collider.CompareTag ("HG_Curve")) {
					for (int j = 0; j < boxColliders.Count; j++) {
						boxColliders [j].transform.SetParent (raycastHit2D.transform);
					}
					boxColliders.Clear ();
					foreach (Transform box in raycastHit2D.transform) {
						boxColliders.Add (box);
					}
					Destroy (curColl);
					curColl = raycastHit2D.collider.gameObject.GetComponent<CompositeCollider2D> ();
					ActivateCollider ();
					return true;
				}
			}
		}
		return false;
	}

	//Try Add New Point
	void TryAddNewPoint (Vector2 _vec) {
		if (curPoints.Count == 0) {
			// The first point is refused if it lies inside any collider hit by a downward ray cast
			// from 10 units above it.
			hits = Physics2D.RaycastAll (_vec + Vector2.up * 10, Vector2.down, 10f, raycastMask);
			for (int i = 0; i < hits.Length; i++) {
				if (hits [i].collider.OverlapPoint (_vec)) {
					return;
				}
			}
			curPoints.Add (_vec);
			pen.gameObject.SetActive (true);
		} else {
			// Moves under 0.1 units are ignored. For example, accepting (0.3, 0.4) after (0, 0)
			// adds a box 0.53 long and spends 0.5 of ink.
			if ((curPoints [curPoints.Count - 1] - _vec).magnitude < 0.1f) {
				return;
			}
			if (CheckGrayLine (curPoints[curPoints.Count - 1], _vec)) {
				return;
			}
			Add2DCollider (curPoints [curPoints.Count - 1], _vec);
			curPoints.Add (_vec);

			tempFloat = (curPoints [curPoints.Count - 1] - curPoints [curPoints.Count - 2]).magnitude;
			ReduceDistance (tempFloat);
		}
	}

	//Check Gray Line
	bool CheckGrayLine (Vector2 v1, Vector2 v2) {
		// This is the perpendicular in the XY plane: for a segment along +x it is (0, -0.07), so
		// the three parallel rays span the 0.08-wide box.
		tempVec = Vector3.Cross (v2 - v1, Vector3.forward).normalized * 0.07f;

		if (RayCast (v1, v2)) {
			UpdateGrayLine (v1, v2);
			return true;
		}
		if (RayCast (v1 + (Vector2)tempVec, v2 + (Vector2)tempVec)) {
			UpdateGrayLine (v1, v2);
			return true;
		}
		if (RayCast (v1 - (Vector2)tempVec, v2 - (Vector2)tempVec)) {
			UpdateGrayLine (v1, v2);
			return true;
		}
		SetActiveGrayLine(false);
		return false;
	}

	//Set Active Gray Line
	void SetActiveGrayLine (bool _active) {
		grayLine.gameObject.SetActive (_active);
	}
		
	//Update Gray Line
	void UpdateGrayLine (Vector2 v1, Vector2 v2) {
		SetActiveGrayLine(true);
		grayLine.transform.position = v1 + (v2 - v1) * 0.5f;
		grayLine.transform.localScale = new Vector3 ((v2 - v1).magnitude, 0.08f, 1);
		// Vector2.Angle is unsigned, so the sign comes from which end is higher. From (0, 0) to
		// (1, 1) the angle is 135 and the rotation -135, which lies along the segment.
		tempFloat = Vector2.Angle (v1 - v2, Vector2.right);
		grayLine.transform.rotation = Quaternion.identity;
		grayLine.transform.Rotate (Vector3.forward, v1.y > v2.y ? tempFloat : -tempFloat);
	}

	//Add 2d Collider
	public void Add2DCollider (Vector2 v1, Vector2 v2) {
		GameObject box = Instantiate (boxcColliderPrefab);
		box.transform.SetParent (curColl.transform);
		BoxCollider2D col = box.GetComponent<BoxCollider2D> ();
		box.transform.position = v1 + (v2 - v1) * 0.5f;
		// The extra 0.03 makes neighbouring boxes overlap at the joints, and usedByComposite folds
		// each box into the parent's shape.
		box.transform.localScale = new Vector3 ((v2 - v1).magnitude + 0.03f, 0.08f, 1);
		box.GetComponent<HG_Mel> ().Init (GetNextColor());
		col.usedByComposite = true;
		tempFloat = Vector2.Angle (v1 - v2, Vector2.right);
		box.transform.Rotate (Vector3.forward, v1.y > v2.y ? tempFloat : -tempFloat);
		boxColliders.Add (box.transform);
	}

	//Activate Collider
	public void ActivateCollider () {
		curColl.isTrigger = false;
		curColl.GetComponent<Rigidbody2D> ().bodyType = RigidbodyType2D.Dynamic;
		curColl.GenerateGeometry ();

		// The boxes are detached with their world positions kept, the parent is moved to the
		// body's centre of mass, and the boxes are reattached. This puts the pivot at the mass
		// centre, and the geometry is rebuilt for the new offsets.
		for (int i = 0; i < boxColliders.Count; i++) {
			boxColliders [i].SetParent (null);
		}
		curColl.transform.position = curColl.GetComponent<Rigidbody2D>().worldCenterOfMass;
		for (int i = 0; i < boxColliders.Count; i++) {
			boxColliders [i].SetParent (curColl.transform);
		}

		curColl.GenerateGeometry ();
	}

	//Reduce Distance
	public void ReduceDistance (float _value) {
		curDistance -= _value;
		UpdateDistance ();

		if (curDistance <= 0) {
			// EndCurve clears curCurve, so any later held frames add nothing to this stroke.
			EndCurve ();
		}
	}

	//Update Distance
	public void UpdateDistance () {
		distanceBar.fillAmount = curDistance / maxDistance;
		percentLabel.text = GetPercent().ToString() + "%";
	}

	//Ray Cast
	bool RayCast (Vector2 v1, Vector2 v2) {
		// The ray runs 0.05 past the segment end, and the hit is kept in raycastHit2D for
		// CheckEndCurve to use.
		raycastHit2D = Physics2D.Raycast (v1, (v2 - v1), (v2 - v1).magnitude + 0.05f, raycastMask);
		if (raycastHit2D.transform != null) {
			return true;
		}
		return false;
	}

	//Reset Draw
	public void ResetDraw () {
		isDrawEnabled = true;

		pen.gameObject.SetActive (false);

		curDistance = maxDistance;
		UpdateDistance ();

		for (int i = 0; i < curves.Count; i++) {
			Destroy (curves [i]);
		}
		curves.Clear ();
	}

	//Get Percent
	public int GetPercent () {
		// The fill is clamped and truncated: 3.7 ink out of 10 gives 37, and negative ink gives 0.
		return (int)(Mathf.Clamp01 (distanceBar.fillAmount) * 100f);
	}
}
