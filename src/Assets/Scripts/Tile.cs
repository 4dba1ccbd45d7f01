/*
 * Makes a tile draggable with mouse or touch, lights up a slot under it and snaps it there on
 * release, and flips it over on a tap. Start finds the shared GameLogic and IO components and the
 * scene backlight. Update moves the tile while a drag is active and drives the flip. The mouse
 * callbacks set the move, isMoved, placed and canrotate flags that Update and Rotate read.
 * gl.Places supplies the slot rectangles and gl.Items the home positions.
 */
using UnityEngine;
using UnityEngine.UI;


public class Tile : MonoBehaviour {
	public bool move;
	public bool isMoved;
	public bool placed;
	public bool targeted;
	public bool rotated;
	public bool canrotate;
	public bool help;

	public int place;
	bool isUse = true;


	Vector2 mousePos;
	Vector2 deltaMousePos;
	Vector2 targetPos;
	Vector2 startPos;
	Vector2 endPos;

	GameObject backlight;
	GameObject shadow;

	GameLogic gl;
	IO Data;
	// Use this for initialization
	void Start () {
		Camera.main.ResetWorldToCameraMatrix();
		// Maps the object name to a zero-based slot index; any other name leaves place at 0.
		switch (transform.name) {
		case("tile1"):place = 0;break;
		case("tile2"):place = 1;break;
		case("tile3"):place = 2;break;
		case("tile4"):place = 3;break;
		case("tile5"):place = 4;break;
		case("tile6"):place = 5;break;
		}
		gl = GameObject.Find ("Main Camera").GetComponent<GameLogic>();
		Data = GameObject.Find ("Main Camera").GetComponent<IO>();
		backlight = GameObject.Find ("backlight");
		backlight.gameObject.GetComponent<Renderer>().enabled = false;
		shadow = transform.GetChild (0).GetChild (0).gameObject;

		move = false;
	
	}

	// Update is called once per frame
	void Update () {
		// Touch input is read when isUse is false, mouse input otherwise; both branches do the
		// same work.
		if (!isUse) {
			Touch touch = Input.GetTouch (0);

			if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved) {
				mousePos = Camera.main.ScreenToWorldPoint (new Vector3 (touch.position.x,touch.position.y,0));
				// While dragging, the tile follows the pointer at the grab offset, moving at most
				// 1 world unit per frame; otherwise the pointer-to-tile offset is stored for the
				// next drag.
				if (move) {
					transform.position = Vector2.MoveTowards (transform.position, mousePos - deltaMousePos, 1F);
				} else {
					startPos = new Vector2 (transform.position.x, transform.position.y);
					endPos = new Vector2 (transform.position.x, transform.position.y);				
					deltaMousePos = mousePos - endPos;
				}
			}
		}else if(Input.GetMouseButton(0)) {
			mousePos = Camera.main.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 0));
			if (move) {
				transform.position = Vector2.MoveTowards (transform.position, mousePos - deltaMousePos, 1F);
			} else {
				startPos = new Vector2 (transform.position.x, transform.position.y);
				endPos = new Vector2 (transform.position.x, transform.position.y);				
				deltaMousePos = mousePos - endPos;
			}
				
		
		}
		if (placed && rotated) {
			shadow.GetComponent<Renderer> ().enabled = false;
		} else {
			shadow.GetComponent<Renderer> ().enabled = true;
		}
		if (!placed) {
			// Any tile that is not placed clears the shared Builded flag each frame.
			gl.Builded = false;
		}

		// A tap sets canrotate; Rotate then runs every frame toward the opposite face until it
		// clears canrotate.
		if (canrotate) {
			if (!rotated) {
				Rotate (true);
			} else {
				Rotate (false);
			}
		}
		
		}
	void OnMouseDown()
	{		
			startPos = transform.position;
			// Passes the one-based tile number, so tile3 gives 3.
			gl.LayersSort (place + 1);
	}



	void OnMouseUp()
	{
		move = false;
		endPos = transform.position;

		// A release without moving more than 0.05 counts as a tap and starts a flip.
		if (isMoved == false) {
			canrotate = true;
			if (placed) {
				placed = true;
			}
			Data.PlaySound (5);
		} else {
			canrotate = false;
		}
		// Outside help mode, placed is false after a drag, so a visible backlight snaps the tile
		// onto the lit slot.
		if (!placed && backlight.gameObject.GetComponent<Renderer>().enabled) {
			transform.position = backlight.transform.position;
			placed = true;
			Data.PlaySound (8);
		}
		isMoved = false;

		// In help mode the tile either snaps to its own lit slot or goes back to its home
		// position.
		if (help) {
			if (backlight.gameObject.GetComponent<Renderer>().enabled) {
				transform.position = backlight.transform.position;
			} else {
				transform.position = gl.Items [place];
			}
		}
		backlight.gameObject.GetComponent<Renderer>().enabled = false;

	}
	void OnMouseDrag()
	{
		if (isMoved == false) {
			// isMoved stays set once the tile drifts more than 0.05 on either axis from where it
			// was grabbed.
			if (Mathf.Abs (startPos.x - transform.position.x) > 0.05 || Mathf.Abs (startPos.y - transform.position.y) > 0.05) {
				isMoved = true;
			} else {
				isMoved = false;
			}
		}
		move = true;
		placed = false;
		int count = 0;
		// count is the rect index; in help mode only the rect whose index equals place lights the
		// backlight. A later rect that misses the tile turns it off again, so only a break keeps
		// it lit.
		foreach (Rect p in gl.Places) {
			if (p.Contains (transform.position)) {
				if (help) {
					backlight.transform.position = new Vector2 (p.center.x, p.center.y );
					if (place == count) {
						backlight.gameObject.GetComponent<Renderer> ().enabled = true;
						placed = true;
						break;
					} else {
						backlight.gameObject.GetComponent<Renderer> ().enabled = false;
						placed = false;
					}
				} else {
					backlight.transform.position = new Vector2 (p.center.x, p.center.y);
					backlight.gameObject.GetComponent<Renderer> ().enabled = true;
					break;
				}
			} else {
				backlight.gameObject.GetComponent<Renderer> ().enabled = false;
				placed = false;
			}
			count++;
		}
	}
	public void Rotate(bool Side)
	{
		// UpSide is about 90 degrees around X but not unit length (0.7²+0.7²=0.98), so a full
		// match gives an absolute dot of about 0.98995, not 1.
		Quaternion UpSide = new Quaternion (0.7F, 0, 0, 0.7F);
		Quaternion DownSide = new Quaternion (0, 0, 0, 1);
		if (rotated != Side) {
			// Phase one turns up to 10 degrees per call until the tile is edge-on, then swaps
			// which child renders; phase two turns back to identity and records the side, taking
			// about 9 calls each way.
			if (transform.GetChild (0).gameObject.GetComponent<Renderer> ().enabled == Side) {
				transform.rotation = Quaternion.RotateTowards (transform.rotation, UpSide, 10);
				if (Mathf.Approximately (Mathf.Abs (Quaternion.Dot (transform.rotation, UpSide)), 0.9899495F)) {
					transform.GetChild (0).gameObject.GetComponent<Renderer> ().enabled = !Side;
					transform.GetChild (1).gameObject.GetComponent<Renderer> ().enabled = Side;
				}
			}
			if (transform.GetChild (0).gameObject.GetComponent<Renderer> ().enabled == !Side) {
				transform.rotation = Quaternion.RotateTowards (transform.rotation, DownSide, 10);
				if (Mathf.Approximately (Mathf.Abs (Quaternion.Dot (transform.rotation, DownSide)), 1F)) {	
					rotated = Side;
					canrotate = false;
				}
			}
		}

	}

  	
}
