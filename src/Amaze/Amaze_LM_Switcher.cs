/*
 * One editor cell. SetState records the state and shows the child in stateGameObjects whose index
 * equals the state's enum value, hiding the others. Pressing the cell or dragging over it paints
 * it with whichever mouse button is held.
 */
using UnityEngine;

namespace Amaze {
	public class Amaze_LM_Switcher : MonoBehaviour {
		[Header("UI")]
		public UIWidget widget;

		[Header("State")]
		public Amaze_LM_Switcher_State state;

		[Header("Other")]
		public GameObject[] stateGameObjects;

		//Set State
		public void SetState (Amaze_LM_Switcher_State _state) {
			state = _state;
			for (int i = 0; i < stateGameObjects.Length; i++) {
				if (stateGameObjects [i] != null) {
					stateGameObjects [i].SetActive ((_state == ((Amaze_LM_Switcher_State)i)));
				}
			}
		}

		//On Press
		void OnPress () {
			SwitcherDrag ();
		}

		//On Drag Over
		void OnDragOver () {
			SwitcherDrag ();
		}

		//Switcher Drag
		public void SwitcherDrag () {
			// The checks run in order, so if several buttons are held, Start beats Wall and Wall
			// beats Floor.
			if (Input.GetMouseButton (0)) {
				SetState (Amaze_LM_Switcher_State.Floor);
			}
			if (Input.GetMouseButton (1)) {
				SetState (Amaze_LM_Switcher_State.Wall);
			}
			if (Input.GetMouseButton (2)) {
				SetState (Amaze_LM_Switcher_State.Start);
			}
		}
	}
}
