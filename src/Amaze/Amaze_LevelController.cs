/*
 * Builds and draws the playable board: it picks colors, instantiates the level prefab, paints a
 * 460x760 border mask along edges between floor and wall, and renders one square per cell into a
 * runtime texture shown by a UI texture. Init(int) loads the level and then Init(Amaze_Level)
 * builds the mask and the sprite from level.cells. During play PaintBlock recolors one cell,
 * updates the level's cells and remaining floor count, and ends the level through the main
 * controller once that count reaches zero.
 */
using UnityEngine;

namespace Amaze {
    public class Amaze_LevelController : MonoBehaviour {

        [Header("Main Controller")]
        public Amaze_MainController mc;

        [Header("Levels")]
        public Amaze_Level level;
        /// <summary>
        /// Width in mask pixels of one cell, 440 divided by level.sizeX; the ball also reads it as
        /// its scale per cell.
        /// </summary>
        public float _size;

        [Header("Textures")]
        public Texture2D borderMask;
        public Texture2D gameSprite;

        [Header("Colors")]
        public Color colorWall;
        public Color colorFloor;
        public Color colorFloorPainted;

        [Space(5)]
        public Color colorCell_Floor;
        public Color colorCell_FloorPainted;

        [Header("UI")]
        public UITexture gameSpriteUI;
        public UI2DSprite backGoundUI;

        [Header("Border")]
        public UI2DSprite borderSpriteUI;
        public Sprite[] borderSprites;
        
        public float maxBackGoundSimilarity;

        /// <summary>
        /// Vertical pixel margin that centers the grid inside the mask, set by GenerateBorderMask.
        /// </summary>
        private int offsetY;

        [Header("Other")]
        public int squareSize = 10;

        /// <summary>
        /// Sums the absolute RGB differences between wall and painted colors; while the sum is at
        /// or below maxBackGoundSimilarity it picks a random background (index 0 to 99, wrapped by
        /// the color array length) and checks again, so it returns only once the two colors differ
        /// enough.
        /// </summary>
        public void CheckBackGoundColor() {
            float colorsSimilarity = 0f;

            colorsSimilarity += Mathf.Abs(colorWall.r - colorFloorPainted.r);
            colorsSimilarity += Mathf.Abs(colorWall.g - colorFloorPainted.g);
            colorsSimilarity += Mathf.Abs(colorWall.b - colorFloorPainted.b);

            if (colorsSimilarity <= maxBackGoundSimilarity) {
                mc.ballSettings.SetBackGroundColor(UnityEngine.Random.Range(0, 100));
                colorWall = mc.ballSettings.GetCurrent_BackGoundColor();
                CheckBackGoundColor();
            }
        }

        public void UpdateColors() {
            colorFloorPainted = mc.ballSettings.GetCurrent_Color();
            colorWall = mc.ballSettings.GetCurrent_BackGoundColor();

            CheckBackGoundColor();

            backGoundUI.color = colorWall;
            // Painted cells get an outline at 70 percent of the painted color, so a red of 0.8
            // becomes 0.56.
            colorCell_FloorPainted.r = Mathf.Clamp01(colorFloorPainted.r * 0.7f);
            colorCell_FloorPainted.g = Mathf.Clamp01(colorFloorPainted.g * 0.7f);
            colorCell_FloorPainted.b = Mathf.Clamp01(colorFloorPainted.b * 0.7f);
            colorCell_FloorPainted.a = 1;
        }

        public void Init(int _level) {
            UpdateColors();

            // The border sprite cycles with the level number, wrapping by the array length.
            borderSpriteUI.sprite2D = borderSprites[_level % borderSprites.Length];

            if (level != null) {
                Destroy(level.gameObject);
            }

            // Levels past minLevelRandom use one random prefab index from [minLevelRandom,
            // maxlevelRandom), stored in PlayerPrefs so a restart shows the same level until a win
            // stores -1 again.
            if (_level > mc.minLevelRandom) {
                if (PlayerPrefs.GetInt("Amaze_CurrentRandomLevel", -1) == -1) {
                    _level = UnityEngine.Random.Range(mc.minLevelRandom, mc.maxlevelRandom);
                    PlayerPrefs.SetInt("Amaze_CurrentRandomLevel", _level);
                } else {
                    _level = PlayerPrefs.GetInt("Amaze_CurrentRandomLevel");
                }
            }

            // Needs a resource named Amaze_Level_ followed by the number, with an Amaze_Level
            // component on its root.
            level = Instantiate(ResourcesLoader.LoadGameObject("Amaze_Level_" + _level), transform).GetComponent<Amaze_Level>();
            Init(level);
        }

        private void Init(Amaze_Level _level) {
            level = _level;

            GenerateBorderMask();

            GenerateGameSprite();
        }

        /// <summary>
        /// Paints a white rectangle centered on a grid point; x is shifted 10 pixels for the side
        /// margin and y is flipped and offset so grid row 0 sits near the top of the texture.
        /// Inputs are truncated first and both loop ends are included, so a size of 6 fills 7
        /// pixels.
        /// </summary>
        private void BorderMask_SetPixels(float _centerX, float _centerY, float _sizeX, float _sizeY) {
            int centerX = (int)_centerX;
            int centerY = (int)_centerY;
            int sizeX = (int)_sizeX;
            int sizeY = (int)_sizeY;

            int halfSizeX = sizeX / 2;
            int halfSizeY = sizeY / 2;

            for (int x = -halfSizeX; x <= halfSizeX; x++) {
                for (int y = -halfSizeY; y <= halfSizeY; y++) {
                    borderMask.SetPixel(10 + centerX + x, borderMask.height - offsetY - (centerY + y), Color.white);
                }
            }
        }

        private void GenerateBorderMask() {
            // The mask is cleared to transparent on each call so edges from the previous level do
            // not remain.
            borderMask.Resize(460, 760);

            Color emptyColor = new Color(0, 0, 0, 0);
            for (int x = 0; x < borderMask.width; x++) {
                for (int y = 0; y < borderMask.height; y++) {
                    borderMask.SetPixel(x, y, emptyColor);
                }
            }

            // For an 8x12 level, _size is 55 and offsetY is (760 - 660) / 2 = 50.
            _size = 440f / level.sizeX;
            offsetY = (int)((760 - level.sizeY * _size) / 2 );

            int addSizeSide = 2;
            int borderWidth = 6;

            // A border segment goes on each outer edge of a Floor cell and between horizontal or
            // vertical neighbours whose states differ.
            for (int x = 0; x < level.sizeX; x++) {
                for (int y = 0; y < level.sizeY; y++) {
                    // Left
                    if (x == 0) {
                        if (level.cells[y * level.sizeX + x] == Amaze_CellState.Floor) {
                            BorderMask_SetPixels(0, _size * y + _size / 2, borderWidth, _size + addSizeSide);
                        }
                    }
                    // Right
                    if (x == level.sizeX - 1) {
                        if (level.cells[y * level.sizeX + x] == Amaze_CellState.Floor) {
                            BorderMask_SetPixels(_size * (x + 1), _size * y + _size / 2, borderWidth, _size + addSizeSide);
                        }
                    } else if (level.cells[y * level.sizeX + x] != level.cells[y * level.sizeX + (x + 1)]) {
                        BorderMask_SetPixels(_size * (x + 1), _size * y + _size / 2, borderWidth, _size + addSizeSide);
                    }
                    // Bottom
                    if (y == 0) {
                        if (level.cells[y * level.sizeX + x] == Amaze_CellState.Floor) {
                            BorderMask_SetPixels(_size * x + _size / 2, 0, _size + borderWidth - 1, borderWidth);
                        }
                    }
                    // Top
                    if (y == level.sizeY - 1) {
                        if (level.cells[y * level.sizeX + x] == Amaze_CellState.Floor) {
                            BorderMask_SetPixels(_size * x + _size / 2, _size * (y + 1), _size + addSizeSide, borderWidth);
                        }
                    } else if (level.cells[y * level.sizeX + x] != level.cells[(y + 1) * level.sizeX + x]) {
                        BorderMask_SetPixels(_size * x + _size / 2, _size * (y + 1), _size + addSizeSide, borderWidth);
                    }
                }
            }

            // Uploads the SetPixel changes; until this runs the mask shown on screen stays
            // unchanged.
            borderMask.Apply();
        }

        /// <summary>
        /// Fills one cell square with y flipped so row 0 is at the top. Outer pixels of floor and
        /// painted squares take the darker cell colors, chosen by exact color match; wall squares
        /// are filled solid.
        /// </summary>
        private void GameSprite_DrawSquare(int _centerX, int _centerY, int _sizeX, int _sizeY, Color _color) {
            for (int x = 0; x < _sizeX; x++) {
                for (int y = 0; y < _sizeY; y++) {
                    if ((x == 0 || y == 0 || x == _sizeX - 1 || y == _sizeY - 1) && _color != colorWall) {
                        if (_color == colorFloor) {
                            gameSprite.SetPixel(_centerX + x, gameSprite.height - (_centerY + y) - 1, colorCell_Floor);
                        } else if (_color == colorFloorPainted) {
                            gameSprite.SetPixel(_centerX + x, gameSprite.height - (_centerY + y) - 1, colorCell_FloorPainted);
                        }
                    } else {
                        gameSprite.SetPixel(_centerX + x, gameSprite.height - (_centerY + y) - 1, _color);
                    }
                }
            }
        }

        private void GenerateGameSprite() {
            // squareSize pixels per cell, and point filtering keeps cell edges sharp. The last
            // level's texture is released first.
            if (gameSprite != null)
                Destroy(gameSprite);
            gameSprite = new Texture2D(level.sizeX * squareSize, level.sizeY * squareSize);
            gameSprite.filterMode = FilterMode.Point;
            gameSprite.wrapMode = TextureWrapMode.Clamp;

            for (int x = 0; x < level.sizeX; x++) {
                for (int y = 0; y < level.sizeY; y++) {
                    if (level.cells[y * level.sizeX + x] == Amaze_CellState.Space) {
                        GameSprite_DrawSquare(x * squareSize, y * squareSize, squareSize, squareSize, colorWall);
                    } else {
                        GameSprite_DrawSquare(x * squareSize, y * squareSize, squareSize, squareSize, colorFloor);
                    }
                }
            }
            gameSprite.Apply();
            gameSpriteUI.mainTexture = gameSprite;

            gameSpriteUI.width = 440;
            // Width is fixed at 440 and height keeps the texture aspect, so an 80x120 texture gets
            // a height of 440 / (80 / 120) = 660.
            gameSpriteUI.height = (int)(440 / ((float)gameSpriteUI.mainTexture.width / (float)gameSpriteUI.mainTexture.height));
        }

        /// <summary>
        /// Returns true for Floor or FloorPainted cells and redraws them as painted; only the first
        /// visit to a Floor cell lowers countFloor, and the win fires when it reaches zero. Space
        /// cells return false and change nothing.
        /// </summary>
        public bool PaintBlock(int x, int y) {
            if (level.cells[y * level.sizeX + x] == Amaze_CellState.Floor ||
                level.cells[y * level.sizeX + x] == Amaze_CellState.FloorPainted) {

                if (level.cells[y * level.sizeX + x] == Amaze_CellState.Floor) {
                    level.countFloor--;
                    if (level.countFloor <= 0) {
                        mc.GameOverWin();
                    }
                }

                GameSprite_DrawSquare(x * squareSize, y * squareSize, squareSize, squareSize, colorFloorPainted);
                // Uploads the one-square change at once so it shows on the next frame.
                gameSprite.Apply();

                level.cells[y * level.sizeX + x] = Amaze_CellState.FloorPainted;

                return true;
            }

            return false;
        }

    }
}
