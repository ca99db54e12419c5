/*
 * Holds one maze level as a flat row-major cell array with its size, start cell and count of
 * non-space cells, and offers editor context-menu commands to transpose it or rotate it by 90
 * degrees. Both commands copy the flat array into a 2D buffer indexed [x, y], build the reshaped
 * buffer, swap the sizes and move the start cell, then call Save to flatten the buffer back and
 * recount the cells. Each command runs at most once, guarded by its own flag.
 */
using UnityEngine;

namespace Amaze {
    public class Amaze_Level : MonoBehaviour {

        [Header("Size")]
        public int sizeX;
        public int sizeY;

        [Header("Start Position")]
        public int startX;
        public int startY;

        [Header("Count Floor")]
        public int countFloor;

        /// <summary>
        /// Working buffer indexed [x, y] that Save reads, so it must match the current sizeX and
        /// sizeY before Save runs.
        /// </summary>
        public Amaze_CellState[,] tempCells;
        /// <summary>
        /// Cell (x, y) is stored at index y * sizeX + x, so a 3-wide level keeps cell (2, 1) at
        /// index 5.
        /// </summary>
        public Amaze_CellState[] cells;

        [Header("Is Transposed")]
        public bool isTransposed = false;
        public bool isRotated = false;

        [ContextMenu("Transpose")]
        public void Transpose() {
            if (isTransposed) {
                return;
            }

            tempCells = new Amaze_CellState[sizeX, sizeY];
            for (int y = 0; y < sizeY; y++) {
                for (int x = 0; x < sizeX; x++) {
                    tempCells[x, y] = cells[y * sizeX + x];
                }
            }

            Amaze_CellState[,] newCells = new Amaze_CellState[sizeY, sizeX];
            for (int y = 0; y < sizeY; y++) {
                for (int x = 0; x < sizeX; x++) {
                    newCells[y, x] = tempCells[x, y];
                }
            }

            tempInt = startX;
            startX = startY;
            startY = tempInt;

            tempInt = sizeX;
            sizeX = sizeY;
            sizeY = tempInt;



            tempCells = newCells;
            Save();

            isTransposed = true;
        }

        private int tempInt;
        [ContextMenu("Rotate90")]
        public void Rotate90() {
            if (isRotated) {
                return;
            }
            tempCells = new Amaze_CellState[sizeX, sizeY];
            for (int y = 0; y < sizeY; y++) {
                for (int x = 0; x < sizeX; x++) {
                    tempCells[x, y] = cells[y * sizeX + x];
                }
            }

            tempInt = sizeX;
            sizeX = sizeY;
            sizeY = tempInt;




            // New cell (x, y) reads old cell (y, oldSizeY - 1 - x), so the old start (sx, sy)
            // lands at (oldSizeY - 1 - sy, sx); sizeX already holds oldSizeY here.
            int newStartX = sizeX - 1 - startY;
            int newStartY = startX;
            startX = newStartX;
            startY = newStartY;

            Amaze_CellState[,] newCells = new Amaze_CellState[sizeX, sizeY];
            for (int y = 0; y < sizeY; y++) {
                for (int x = 0; x < sizeX; x++) {
                    newCells[x, y] = tempCells[y, (sizeX - 1 - x)];
                }
            }
            tempCells = newCells;


            Save();
            isRotated = true;
        }

        /// <summary>
        /// Rebuilds cells from tempCells with the current sizes and counts every cell that is not
        /// Space into countFloor, painted or not.
        /// </summary>
        public void Save() {
            countFloor = 0;
            cells = new Amaze_CellState[sizeY * sizeX];
            for (int y = 0; y < sizeY; y++) {
                for (int x = 0; x < sizeX; x++) {
                    cells[y * sizeX + x] = tempCells[x, y];
                    if (cells[y * sizeX + x] != Amaze_CellState.Space) {
                        countFloor++;
                    }
                }
            }
        }

        [ContextMenu("DebugCells")]
        public void DebugCells() {
            string _log = string.Empty;
            for (int i=0;i<cells.Length; i++) {
                if (cells[i] == Amaze_CellState.Space) {
                    _log += "1";
                } else {
                    _log += "0";
                }
                // Breaks the line after each full row, for example after indices 3 and 7 when
                // sizeX is 4; Space prints as 1 and any other state as 0.
                if ((i+1) % sizeX ==0) {
                    _log += "\n";
                }
            }
            Debug.Log(_log);
        }
    }
}
