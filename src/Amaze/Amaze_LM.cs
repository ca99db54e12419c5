/*
 * Drives a grid level editor. Start builds a pool of 400 switcher cells and maps them into a 20 by
 * 20 array. The size sliders pick a width and height from 4 to 20, and BtnGenerate shows only the
 * top-left block of that size, resets it to walls and fits the grid to it. After the user paints
 * the cells, BtnSave copies their states into a new level object's cell array and calls its Save.
 * BtnGenerate must run before BtnSave, which reads switchers only inside the current size.
 */
using UnityEngine;

namespace Amaze {
	public class Amaze_LM : MonoBehaviour {
		[Header("Level Size")]
		public int levelSizeX;
		public int levelSizeY;
		private int square;

		[Header("Switchers")]
		public GameObject switcherPrefab;
		public Amaze_LM_Switcher[] allSwitchers;
		public Amaze_LM_Switcher[,] switchers;
		public UIGrid gridSwitchers;

		[Header("UI")]
		public GameObject btnGenerate;
		public GameObject btnSave;
		public UISlider sliderSizeX;
		public UISlider sliderSizeY;
		public UILabel textSize;

		[Header("Level")]
		public GameObject levelPrefab;
		Amaze_Level level;

		//Start
		void Start () {
			allSwitchers = new Amaze_LM_Switcher[400];
			for (int i = 0; i < 400; i++) {
				allSwitchers [i] = Instantiate (switcherPrefab, gridSwitchers.transform).GetComponent<Amaze_LM_Switcher> ();
			}
			gridSwitchers.gameObject.SetActive (false);

			switchers = new Amaze_LM_Switcher[20,20];
			// k walks the pool row by row, so switchers[x, y] is allSwitchers[y * 20 + x]; for
			// example, cell (3, 1) is pool entry 23.
			int k = 0;
			for (int y = 0; y < 20; y++) {
				for (int x = 0; x < 20; x++) {
					switchers [x, y] = allSwitchers [k];
					k++;
				}
			}

			btnSave.SetActive (false);
		}

		//Btn Generate
		public void BtnGenerate () {
			gridSwitchers.gameObject.SetActive (true);
			btnSave.SetActive (true);

			// The cell side fits one row into 440 units and is truncated, so a width of 12 gives
			// 36.
			int square = (int)(440f / levelSizeX);

			for (int y = 0; y < 20; y++) {
				for (int x = 0; x < 20; x++) {
					if (x < levelSizeX && y < levelSizeY) {
						switchers [x, y].gameObject.SetActive (true);
						switchers [x, y].widget.width = square;
						switchers [x, y].SetState(Amaze_LM_Switcher_State.Wall);
					} else {
						switchers [x, y].gameObject.SetActive (false);
					}
				}
			}

			gridSwitchers.cellWidth = square;
			gridSwitchers.cellHeight = square;
			gridSwitchers.maxPerLine = levelSizeX;
			gridSwitchers.enabled = true;
		}

		//Btn Save
		public void BtnSave () {
			level = Instantiate(levelPrefab).GetComponent<Amaze_Level>();
			level.gameObject.name = "Amaze_Level_";

			level.sizeX = levelSizeX;
			level.sizeY = levelSizeY;

			level.tempCells = new Amaze_CellState[levelSizeX,levelSizeY];
			for (int y = 0; y < levelSizeY; y++) {
				for (int x = 0; x < levelSizeX; x++) {
					// A Start cell is saved as floor and also sets the start coordinates. The scan
					// runs row by row, so if several cells are Start the last one wins.
					if (switchers [x, y].state == Amaze_LM_Switcher_State.Wall) {
						level.tempCells [x, y] = Amaze_CellState.Wall;
					} else if (switchers [x, y].state == Amaze_LM_Switcher_State.Floor) {
						level.tempCells [x, y] = Amaze_CellState.Floor;
					} else if (switchers [x, y].state == Amaze_LM_Switcher_State.Start) {
						level.tempCells [x, y] = Amaze_CellState.Floor;
						level.startX = x;
						level.startY = y;
					}
				}
			}

			level.Save ();
		}

		//On Value Changed
		public void OnSliderValueChanged () {
			// A slider value of 0 gives 4, 1 gives 20 and 0.5 gives 12.
			levelSizeX = 4 + (int)(sliderSizeX.value * 16f);
			levelSizeY = 4 + (int)(sliderSizeY.value * 16f);

			textSize.text = string.Format("({0}x{1})", levelSizeX, levelSizeY);
			// A width to height ratio at or below 0.6, or at or above 1.66, adds the warning
			// marks: 4x12 (0.33) and 20x12 (1.67) both get them.
			if (((float)levelSizeX / (float)levelSizeY) <= 0.6f) {
				textSize.text = string.Format("! ({0}x{1}) !", levelSizeX, levelSizeY);
			}
			if (((float)levelSizeX / (float)levelSizeY) >= 1.66f) {
				textSize.text = string.Format("! ({0}x{1}) !", levelSizeX, levelSizeY);
			}
		}
	}
}
