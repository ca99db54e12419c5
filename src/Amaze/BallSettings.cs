/*
 * Holds the ball skins and background colors and tracks the current skin set, the sprite within it
 * and the background; the getters read these indices, and sprites, colors and brightColors within
 * a set are indexed in parallel.
 */
using UnityEngine;

namespace Amaze {
    public class Amaze_BallSettings : MonoBehaviour {

        [Header("Sprites And Colors Settings")]
        public BallSetting[] ballSettings;

        [Header("Current Setting Index")]
        public int curIndexSetting;
        public int curIndexSprite;

        [Header("BackGround Colors")]
        public Color[] backGroundColors;
        public Color curBackGroundColor;

        public void SetBackGroundColor(int _index) {
            // Wraps any index into the array, so 7 with 5 colors picks index 2.
            curBackGroundColor = backGroundColors[_index % backGroundColors.Length];
        }

        public void SetCurIndexSetting(int _index) {
            curIndexSetting = _index;
            RandomizeSpriteIndex();
        }

        /// <summary>
        /// Picks a random sprite other than the current one when there is more than one: a repeat
        /// moves to the next index and wraps to 0, so with 3 sprites a roll of 2 on current 2
        /// becomes 0.
        /// </summary>
        public void RandomizeSpriteIndex() {
            int rand = UnityEngine.Random.Range(0, ballSettings[curIndexSetting].sprites.Length);
            if (rand == curIndexSprite) {
                rand += 1;
                if (rand >= ballSettings[curIndexSetting].sprites.Length) {
                    rand = 0;
                }
            }
            curIndexSprite = rand;
        }

        public Sprite GetCurrent_Sprite() {
            return ballSettings[curIndexSetting].sprites[curIndexSprite];
        }

        public Color GetCurrent_Color() {
            return ballSettings[curIndexSetting].colors[curIndexSprite];
        }

        public Color GetCurrent_BrightColor() {
            return ballSettings[curIndexSetting].brightColors[curIndexSprite];
        }

        public bool GetCurrent_IsRotate() {
            return ballSettings[curIndexSetting].isRotate;
        }

        public Color GetCurrent_BackGoundColor() {
            return curBackGroundColor;
        }

    }

    [System.Serializable]
    public class BallSetting {
        public Sprite[] sprites;
        public Color[] colors;
        public Color[] brightColors;
        public bool isRotate;
    }

}
