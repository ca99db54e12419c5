/*
 * Moves the player ball across the level grid: a one-finger swipe picks a direction, and the ball
 * slides one cell per tween, painting each cell it lands on, until the next cell is a wall or off
 * the grid. Move starts a position tween, EndTweenMove paints the cell and calls MoveInDirection
 * again with the last direction, and CanMove ends the chain. The ball also stretches or rotates
 * toward its motion, shrinks as floor runs out, and plays its trail and sound only while moving.
 * Vec2 is the integer grid coordinate, with y growing downward.
 */
using UnityEngine;

namespace Amaze {
    public class Amaze_Ball : MonoBehaviour {

        //==============================
        #region Variables
        public static Vec2 DirLeft = new Vec2(-1, 0);
        public static Vec2 DirRight = new Vec2(1, 0);
        public static Vec2 DirDown = new Vec2(0, 1);
        public static Vec2 DirUp = new Vec2(0, -1);
        public static Vec2 DirZero = new Vec2(0, 0);
        public static Vec2 DirOne = new Vec2(1, 1);

        //===============
        [Header("Main Controller")]
        public Amaze_MainController mc;

        //===============
        [Header("Model")]
        public GameObject model;
        public float baseSize;
        public float levelSizeMultiplier;
        public float stretchMultiplier;
        /// <summary>
        /// Drops from 1 toward 0.75 as floor cells get painted.
        /// </summary>
        public float currentSizeMultiplier = 1f;

        //===============
        [Header("Level")]
        public Amaze_Level Level;

        private float levelSize;
        private float halfSizeX;
        private float halfSizeY;
        public int maxCountFloor;

        public float moveDuration = 0.08f;
        private bool __isMoving = false;
        /// <summary>
        /// Setting it also switches the trail emission and the move sound; the sound resumes with
        /// UnPause because Awake starts and then pauses it.
        /// </summary>
        public bool isMoving {
            get {
                return __isMoving;
            }
            set {
                __isMoving = value;
                particleMove_Emission.enabled = value;
                if (value) {
                    if (!soundMove.isPlaying) {
                        soundMove.UnPause();
                    }
                } else {
                    soundMove.Pause();
                }
            }
        }

        //===============
        [Header("Position On Level")]
        public Vec2 ballPos;
        public Vec2 lastDir;


        //===============
        [Header("Tweens")]
        public TweenPosition moveTween;
        public TweenScale tweenScale;

        //===============
        [Header("Ball Setting")]
        public SpriteRenderer ballSprite;
        public bool isRotateSprite;

        //===============
        [Header("Particles")]
        public ParticleSystem particleMove;
        public ParticleSystem.MainModule particleMove_Main;
        public ParticleSystem.EmissionModule particleMove_Emission;

        //===============
        [Header("Sounds")]
        public AudioSource soundMove;

        public bool canInput = true;
        #endregion

        //==============================
        #region Hooks
        void OnEnable() {
            CVAC.CustomVideoAdsController.OnCustomVideoShown += OnCVShow;
            CVAC.CustomVideoAdsController.OnCustomVideoClose += OnCVClose;
        }
        void OnDisable() {
            CVAC.CustomVideoAdsController.OnCustomVideoShown -= OnCVShow;
            CVAC.CustomVideoAdsController.OnCustomVideoClose -= OnCVClose;
        }
        void OnCVShow() {
            canInput = false;
        }
        void OnCVClose() {
            canInput = true;
        }

        /// <summary>
        /// Tweens the model scale from its current value: stretched along the move axis, uniform
        /// for DirOne, or down to zero for DirZero, all scaled by base size, cell size and
        /// currentSizeMultiplier.
        /// </summary>
        public void ResizeBall(Vec2 _dirMove) {
            //resize
            tweenScale.enabled = false;
            tweenScale.from = model.transform.localScale;

            tempVec = Vector3.one;
            if (_dirMove == DirLeft || _dirMove == DirRight) {
                tempVec.x *= stretchMultiplier;
            }
            if (_dirMove == DirUp || _dirMove == DirDown) {
                tempVec.y *= stretchMultiplier;
            }
            if (_dirMove == DirZero) {
                tempVec = Vector3.zero;
            }
            
            tweenScale.to = baseSize * levelSizeMultiplier * currentSizeMultiplier * tempVec;
            tweenScale.ResetToBeginning();
            tweenScale.PlayForward();
        }

        private void Awake() {
            particleMove_Main = particleMove.main;
            particleMove_Emission = particleMove.emission;

            soundMove.Play();
            soundMove.Pause();

            canInput = true;
        }


        public void UpdateBallSetting() {
            ballSprite.sprite = mc.ballSettings.GetCurrent_Sprite();
            isRotateSprite = mc.ballSettings.GetCurrent_IsRotate();

            Color brightColor = mc.ballSettings.GetCurrent_BrightColor();
            particleMove_Main.startColor = brightColor;

            model.transform.localRotation = Quaternion.identity;
        }

        #endregion

        //==============================
        #region Init
        public void Init() {
            // Reads the level from the level controller, so levelController.Init must have run
            // first.
            Level = mc.levelController.level;

            ballPos.x = Level.startX;
            ballPos.y = Level.startY;

            levelSize = mc.levelController._size;
            halfSizeX = Level.sizeX / 2f;
            halfSizeY = Level.sizeY / 2f;

            maxCountFloor = Level.countFloor;
            currentSizeMultiplier = 1;

            // Ball scale follows the cell size, for example 55 for an 8-wide level.
            levelSizeMultiplier = levelSize;
            ResizeBall(DirOne);

            // Puts the ball on the start cell with a zero-length tween.
            Move(ballPos, true);


            // Clearing the stored position makes the next touch frame only record a position.
            oldMousePosX = 0;
            oldMousePosY = 0;

            UpdateBallSetting();
        }
        #endregion

        //==============================
        #region Update
        void Update() {
            if (mc.isStart) {
                UpdateTouch();
            }
        }

        private float mousePosX;
        private float mousePosY;
        private float oldMousePosX;
        private float oldMousePosY;
        private Vector3 tempVec;

        float deltaMouseX;
        float deltaMouseY;

        void UpdateTouch() {
            if (canInput) {
                // Only exactly one touch counts; any other count resets tracking.
                if (Input.touches.Length != 1) {
                    oldMousePosX = 0;
                    oldMousePosY = 0;
                    return;
                }

                mousePosX = Input.mousePosition.x;
                mousePosY = Input.mousePosition.y;

                // Zero stored coordinates mean there was no previous frame, so the first frame of
                // a touch records its position without moving.
                if (oldMousePosX != 0 && oldMousePosY != 0) {

                    deltaMouseX = mousePosX - oldMousePosX;
                    deltaMouseY = mousePosY - oldMousePosY;

                    // A move needs at least 6 pixels of change since the last frame on either
                    // axis; the larger axis decides the direction, and screen up maps to DirUp.
                    if (Mathf.Abs(deltaMouseX) >= 6 || Mathf.Abs(deltaMouseY) >= 6) {


                        if (Mathf.Abs(deltaMouseX) > Mathf.Abs(deltaMouseY)) {
                            if (deltaMouseX > 0) {
                                MoveInDirection(DirRight);

                            } else {
                                MoveInDirection(DirLeft);

                            }
                        } else {
                            if (deltaMouseY > 0) {
                                MoveInDirection(DirUp);
                            } else {
                                MoveInDirection(DirDown);
                            }
                        }
                    }



                }

                oldMousePosX = mousePosX;
                oldMousePosY = mousePosY;
            }


        }
        #endregion

        //==============================
        #region Move
        public void Move(Vec2 _newPos, bool isImmediate = false) {
            ballPos = _newPos;

            moveTween.from = moveTween.transform.localPosition;
            // Converts the cell to a local position centered on the grid with y flipped: for an
            // 8x12 level with 55-unit cells, cell (0, 0) goes to (-192.5, 302.5).
            moveTween.to = new Vector3((_newPos.x - halfSizeX), (Level.sizeY - _newPos.y - halfSizeY), 0) * levelSize +
                new Vector3(1, -1, 0) * levelSize * 0.5f;
            if (isImmediate) {
                moveTween.duration = 0;
            } else {
                // The tiny random addition keeps the duration above zero even when moveDuration is
                // 0, which EndTweenMove uses to tell a step from an immediate placement.
                moveTween.duration = moveDuration + UnityEngine.Random.Range(0.00001f, 0.00002f);
            }
            moveTween.ResetToBeginning();
            moveTween.PlayForward();

        }

        /// <summary>
        /// Paints the reached cell and, if it was floor, shrinks the ball by the share of floor
        /// left: 20 of 40 cells left gives 0.875. After a real step it tries to continue in
        /// lastDir; if that is blocked, isMoving stays false and the ball returns to its round
        /// size, or to zero once no floor remains.
        /// </summary>
        public void EndTweenMove() {
            isMoving = false;
            if (mc.levelController.PaintBlock(ballPos.x, ballPos.y)) {
                currentSizeMultiplier = (0.75f + 0.25f * ((float)Level.countFloor / (float)maxCountFloor));
            }
            if (moveTween.duration != 0.0f) {
                MoveInDirection(lastDir);
            }

            if (!isMoving) {
                if (Level.countFloor <= 0) {
                    ResizeBall(DirZero);
                } else {
                    ResizeBall(DirOne);
                }
            }
        }

        /// <summary>
        /// Resets the rotation and turns the model about z toward the move; DirUp needs no turn.
        /// </summary>
        public void RotateSprite(Vec2 dir) {
            model.transform.localRotation = Quaternion.identity;
            if (dir == DirLeft) {
                model.transform.Rotate(Vector3.forward, 90, Space.World);

            } else if (dir == DirRight) {
                model.transform.Rotate(Vector3.forward, -90, Space.World);

            } else if (dir == DirUp) {

            } else if (dir == DirDown) {
                model.transform.Rotate(Vector3.forward, 180, Space.World);
            }
        }

        /// <summary>
        /// Rotates or stretches the ball depending on the skin, then tweens one cell further.
        /// </summary>
        public void MoveInDirection(Vec2 dir) {
            if (!CanMove(dir)) {
                return;
            }
            isMoving = true;
            lastDir = dir;
            if (isRotateSprite) {
                RotateSprite(dir);
            } else {
                ResizeBall(dir);
            }
            Move(ballPos + dir);
        }

        /// <summary>
        /// Rejects moves while a tween runs, diagonal or zero directions, targets outside the grid
        /// and Space cells; FloorPainted cells can still be entered.
        /// </summary>
        private bool CanMove(Vec2 dir) {
            if (isMoving) {
                return false;
            }
            if (dir.x != 0 && dir.y != 0) {
                return false;
            }
            if (dir.x == 0 && dir.y == 0) {
                return false;
            }

            Vec2 pos = ballPos + dir;
            if (pos.x < 0 || pos.x >= Level.sizeX) {
                return false;
            }
            if (pos.y < 0 || pos.y >= Level.sizeY) {
                return false;
            }
            if (Level.cells[pos.y * Level.sizeX + pos.x] == Amaze_CellState.Space) {
                return false;
            }

            return true;
        }
        #endregion
    }

    [System.Serializable]
    public class Vec2 {
        public int x;
        public int y;
        public Vec2(int x, int y) {
            this.x = x;
            this.y = y;
        }

        //==============================
        #region Operators
        public static Vec2 operator +(Vec2 v1, Vec2 v2) {
            // Each operator returns a new instance, so a result never equals the static direction
            // fields under ==.
            return new Vec2(v1.x + v2.x, v1.y + v2.y);
        }

        public static Vec2 operator -(Vec2 v1, Vec2 v2) {
            return new Vec2(v1.x - v2.x, v1.y - v2.y);
        }
        #endregion
    }
}
