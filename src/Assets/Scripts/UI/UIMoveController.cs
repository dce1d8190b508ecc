/*
 * Turns touch, keyboard or mouse input into virtual stick state that other code reads from the
 * public fields. Refresh uses the keyboard path in the editor or web player and the touch path
 * everywhere else. A touch is captured by its fingerId only if it begins inside areaTouch and
 * outside every noneTouchArea. Its positions are then taken relative to the centre of areaTouch.
 * TouchMove records the change since the last position in moveDir and moveLength, and the offset
 * from the centre in currentPos and currentLength. Releasing calls Reset, which clears isTouch,
 * moveDir and moveLength but keeps currentPos.
 */
using UnityEngine;
using System.Collections.Generic;


public class UIMoveController : MonoBehaviour {
	public Vector3 moveDir = Vector3.zero;
	public Vector3 currentPos = Vector3.zero;
	public Bounds areaTouch = new Bounds(Vector3.zero, Vector3.zero);
	public List<Bounds> noneTouchArea = new List<Bounds>();
	public bool isTouch = false;
	public float moveLength = 0f;
	public float currentLength = 0f;
	public int fingerID = -1;
	/// <summary>
	/// 0 reads the Horizontal and Vertical axes, 1 reads the mouse axes, and any other value reads
	/// no input.
	/// </summary>
	public int keyboardVirtualID = 0;
	public Camera uiCamera;

	private int touchID = 0;

	public void Reset() {
		isTouch = false;
		moveDir = Vector3.zero;
		moveLength = 0f;
	}

	public void Refresh() {
		if (Application.isEditor || Application.isWebPlayer) {
			RefreshKeyboard();
		}
		else {
			RefreshMobile();
		}
	}

	private void RefreshKeyboard() {
		if (uiCamera == null) {
			return;
		}

		if (keyboardVirtualID == 0) {
			// The axis values are used directly as the position, so full right gives (1, 0, 0) and
			// a currentLength of 1.
			float x = Input.GetAxis("Horizontal");
			float y = Input.GetAxis("Vertical");
			
			if (x == 0 && y == 0) {
				TouchEnd();
			}
			else {
				Vector3 touchPos = new Vector3(x, y, 0);
				if (isTouch) {
					TouchMove(touchPos);
				}
				else {
					TouchStart(0, touchPos);
				}
			}
		}
		else if (keyboardVirtualID == 1) {
			float x = Input.GetAxis("Mouse X");
			float y = Input.GetAxis("Mouse Y");
			
			if (x == 0 && y == 0) {
				TouchEnd();
			}
			else {
				Vector3 touchPos = new Vector3(x, y, 0);
				if (isTouch) {
					// Mouse deltas add up in currentPos, while moveDir and moveLength describe
					// only this frame's delta.
					currentPos += touchPos;
					moveDir = touchPos;
					currentLength = Vector3.Distance(currentPos, Vector3.zero);
					moveLength = Vector3.Distance(touchPos, Vector3.zero);
				}
				else {
					TouchStart(0, touchPos);
				}
			}
		}
	}

	private void TouchEnd() {
		Reset();
	}

	private void TouchStart(int id, Vector3 touchPos) {
		fingerID = id;
		isTouch = true;

		// TouchMove sets the starting position; the movement fields are then zeroed, so the first
		// frame reports no motion.
		TouchMove(touchPos);
		moveDir = Vector3.zero;
		moveLength = 0f;
	}

	private void TouchMove(Vector3 touchPos) {
		moveDir = touchPos - currentPos;
		moveLength = Vector3.Distance(moveDir, Vector3.zero);
		currentPos = touchPos;
		currentLength = Vector3.Distance(currentPos, Vector3.zero);
	}

	private void RefreshMobile() {
		if (uiCamera == null) {
			return;
		}
	
		bool refreshed = false;
		
		foreach (Touch touch in Input.touches) {
			// While a finger is held, only that fingerId is followed. An ended or cancelled phase
			// leaves refreshed false, so the check below releases it.
			if (isTouch) {
				if (touch.fingerId == fingerID) {
					if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled) {
						Vector3 touchPos = touch.position;
						touchPos = uiCamera.ScreenToWorldPoint(touchPos);
						touchPos.z = 0;
						
						TouchMove(touchPos - areaTouch.center);

						refreshed = true;
					}
					break;
				}
			}
			else {
				Vector3 touchPos = touch.position;
				touchPos = uiCamera.ScreenToWorldPoint(touchPos);
				touchPos.z = 0;
					
				// A new capture needs the Began phase inside areaTouch. A touch already moving
				// when it enters the area is ignored.
				if (touch.phase == TouchPhase.Began && CheckPosOnArea(touchPos, areaTouch)) {
					bool success = true;

					// 다른 텝입력 방지 영역과 중복 체크
					foreach (Bounds i in noneTouchArea) {
						if (CheckPosOnArea(touchPos, i)) {
							success = false;
							break;
						}
					}

					if (success) {
						TouchStart(touch.fingerId, touchPos - areaTouch.center);
						refreshed = true;
						break;
					}
				}
			}
		}

		// The touch is released when the tracked finger is gone from Input.touches or has ended.
		if (!refreshed && isTouch) {
			TouchEnd();
		}
	}

	/// <summary>
	/// Only x and y are compared, edges included, so z never matters. For a 2x2 area centred at the
	/// origin, (1, 0.5) is inside.
	/// </summary>
	private bool CheckPosOnArea(Vector3 pos, Bounds area) {
		if (pos.x >= area.min.x && pos.x <= area.max.x) {
			if (pos.y >= area.min.y && pos.y <= area.max.y) {
				return true;
			}
		}
		return false;
	}
}
