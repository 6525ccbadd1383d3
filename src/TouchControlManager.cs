/*
 * Turns one pointer, read each frame from TouchControl, into a gesture state. Update records the
 * start position and time on touch-down. While the touch moves, the state is upgraded from Pressed
 * to Drag or LongPress. On release, a state still at Pressed becomes Click or Flick. Other code
 * polls Event, IsRunning and the position getters. Click and Flick normally last until the next
 * Update, where a phase of None resets the state to None. A nesting counter can switch input off.
 */
namespace LORBEVIA
{
    /// <summary>
    /// タッチコントロールマネージャ
    /// 
    /// タップ、ロングプレス、ドラッグ機能を含む
    /// </summary>
    public class TouchControlManager : SingletonMonoBehaviour<TouchControlManager>
    {
        /// <summary>
        /// このフレームのタッチのタイプ
        /// </summary>
        public enum EventType : int
        {
            /// <summary>
            /// The state after an idle frame, after a release that was not still Pressed, and right
            /// after touch control is disabled or re-enabled.
            /// </summary>
            None = 0, //プレスしていない
            Pressed = 1, //プレス中
            /// <summary>
            /// Set on release only if the touch never became Drag, LongPress or Flick.
            /// </summary>
            Click = 2, //プレス後にリリースした
            LongPress = 3, //押し続けている状態
            Drag = 4,
            Flick = 5,
        }

        /// <summary>
        /// IsFlick compares angles in degrees against these directions, with 0 pointing right and
        /// positive angles for positive y.
        /// </summary>
        public enum DirectionRad : int
        {
            Right = 0,
            Left = 1,
            Up = 2,
            Down = 3,
        }

        /// <summary>
        /// When false, a held touch that does not move far stays Pressed until release and becomes
        /// a Click.
        /// </summary>
        [UnityEngine.SerializeField]
        private bool isEnableLongPress;

        /// <summary>
        /// フリックを有効にする際はドラッグ判定に押下中時間が追加されます
        /// </summary>
        [UnityEngine.SerializeField, UnityEngine.Tooltip("フリックを有効にする際はドラッグ判定に押下中時間が追加されます")]
        private bool isEnableFlick;

        [UnityEngine.SerializeField]
        private bool isEnableDrag;

        /// <summary>
        /// Compared squared against the squared distance moved from startPos, so 30 becomes a
        /// threshold of 900. The same value gates both Drag and Flick.
        /// </summary>
        [UnityEngine.SerializeField]
        private float checkDragAndFlickDistance = 30f;

        /// <summary>
        /// Measured in seconds of Time.time, which follows Time.timeScale, so slowed or paused game
        /// time lengthens or stops the long-press wait.
        /// </summary>
        [UnityEngine.SerializeField]
        private float longPresssTime = 0.3f;

        /// <summary>
        /// この値はフリックを有効にした場合にのみ使用されます
        /// </summary>
        [UnityEngine.SerializeField, UnityEngine.Tooltip("この値はフリックを有効にした場合にのみ使用されます")]
        private float dragPresssTime = 0.3f;

        /// <summary>
        /// フリック角度の調整幅
        /// 度単位
        /// </summary>
        [UnityEngine.SerializeField]
        private float toleranceForAngle = 30f;

        /// <summary>
        /// タッチイベント無効化カウント
        /// </summary>
        [UnityEngine.SerializeField]
        private int disableTouchControlCount = 0;

        /// <summary>
        /// タッチイベント無効フラグ
        /// </summary>
        public bool IsDisableTouchControl
        {
            // Works as a nesting counter. Two disables followed by one enable leave input
            // disabled, and extra enables cannot push the count below 0.
            set
            {
                if (value)
                {
                    disableTouchControlCount++;
                }
                else
                {
                    disableTouchControlCount--;
                    disableTouchControlCount = UnityEngine.Mathf.Max(disableTouchControlCount, 0);
                }

                // Any change, in either direction, drops the touch in progress. A finger still
                // down when input is re-enabled stays at None until a new touch begins.
                isRunning = false;
                type = EventType.None;
            }
            get { return disableTouchControlCount > 0; }
        }

        /// <summary>
        /// タッチされたか
        /// </summary>
        private bool isRunning;

        /// <summary>
        /// タッチされたか
        /// </summary>
        public bool IsRunning
        {
            get { return isRunning; }
        }

        /// <summary>
        /// タッチのイベント種類
        /// </summary>
        private EventType type;

        /// <summary>
        /// タッチのイベント種類
        /// </summary>
        public EventType Event
        {
            get { return type; }
        }

        /// <summary>
        /// プレスを開始した座標
        /// </summary>
        private UnityEngine.Vector3 startPos;

        /// <summary>
        /// プレスを開始した座標
        /// </summary>
        /// <returns></returns>
        public UnityEngine.Vector3 GetStartPos()
        {
            return startPos;
        }

        /// <summary>
        /// プレスを開始した時刻
        /// </summary>
        private float startTime;

        /// <summary>
        /// 現在のプレス座標
        /// </summary>
        private UnityEngine.Vector3 currentPos;

        /// <summary>
        /// 一フレーム前のプレス座標
        /// </summary>
        private UnityEngine.Vector3 prevPos;

        /// <summary>
        /// フレーム内のプレス座標
        /// </summary>
        /// <returns></returns>
        public UnityEngine.Vector3 GetPosition()
        {
            return currentPos;
        }

        /// <summary>
        /// フレーム内のプレス座標移動量
        /// </summary>
        /// <returns></returns>
        public UnityEngine.Vector3 GetDeltaPosition()
        {
            // After a release, prevPos still holds the last moved position and currentPos the
            // release point, so this is the last step of the stroke, not the whole path from
            // startPos.
            return currentPos - prevPos;
        }

        /// <summary>
        /// フレーム内のプレス移動方向ベクトルを角度値で取得
        /// </summary>
        /// <returns></returns>
        public float GetDirection()
        {
            UnityEngine.Vector3 pos = GetDeltaPosition();
            // Atan2 gives -180 to 180 degrees: (1,0) is 0, (0,1) is 90, (-1,0) is 180. A zero
            // delta gives 0, which reads as right.
            return UnityEngine.Mathf.Atan2(pos.y, pos.x) * UnityEngine.Mathf.Rad2Deg;
        }

        /// <summary>
        /// 指定方向へのフリックか
        /// </summary>
        /// <returns></returns>
        public bool IsFlick(DirectionRad dir)
        {
            if(Event == EventType.Flick)
            {
                var direction = GetDirection();

                switch (dir)
                {
                    case DirectionRad.Left:
                        // With a tolerance of 30, left means an angle above 150 or below -150, a
                        // 60-degree window.
                        return UnityEngine.Mathf.Abs(direction) > (180 - toleranceForAngle);
                    case DirectionRad.Up:
                        // Up and down use half the tolerance on each side: 75 to 105 for up, and
                        // -105 to -75 after negating for down. That makes them half as wide as the
                        // left and right windows.
                        return (direction > (90 - toleranceForAngle * 0.5f)) && (direction < (90 + toleranceForAngle * 0.5f));
                    case DirectionRad.Down:
                        var inverseDir = -direction;
                        return (inverseDir > (90 - toleranceForAngle * 0.5f)) && (inverseDir < (90 + toleranceForAngle * 0.5f));
                    default:
                        // Right is the fallback for any other value: with a tolerance of 30,
                        // angles from -30 to 30.
                        return (UnityEngine.Mathf.Abs(direction) < toleranceForAngle);
                }
            }

            // Always false unless this frame's state is Flick, so a caller must check in the frame
            // the flick is recorded.
            return false;
        }

        private void Start()
        {
            // Resets the counter to 0, so any value set in the Inspector, and any disable
            // requested before Start, is discarded.
            disableTouchControlCount = 0;
        }

        /// <summary>
        /// フレームごとの処理
        /// 入力を取得して各イベント記録
        /// </summary>
        private void Update()
        {
            // 各画面ごとに有効/無効を設定
            if (IsDisableTouchControl)
            {
                // While disabled, nothing is read, so Event stays None and the positions stay
                // frozen.
                return;
            }

            // タッチ状態取得
            var inputChange = TouchControl.GetPhase();
            // A new touch always restarts the gesture, whatever state the previous one ended in.
            if (inputChange == TouchControl.TouchControlPhase.Began)
            {
                isRunning = true;
                type = EventType.Pressed;
                startPos = TouchControl.GetPosition();
                startTime = UnityEngine.Time.time;
                // Setting prevPos and currentPos to the start makes the first delta zero.
                prevPos = currentPos = startPos;
            }
            else
            {
                if (inputChange == TouchControl.TouchControlPhase.Ended || inputChange == TouchControl.TouchControlPhase.Canceled)
                {
                    // Only a touch still at Pressed produces a result on release; releasing after
                    // a LongPress or Drag gives None and no click.
                    if (type == EventType.Pressed)
                    {
                        UnityEngine.Vector3 pos = TouchControl.GetPosition();
                        if(isEnableFlick)
                        {
                            // フリックチェック
                            float sqrDistance = UnityEngine.Vector2.SqrMagnitude(pos - startPos);
                            // Flick on release depends only on distance, not on time. A release 40
                            // units from the start becomes Flick, while one 20 units away becomes
                            // Click.
                            if (sqrDistance > checkDragAndFlickDistance * checkDragAndFlickDistance)
                            {
                                type = EventType.Flick;
                            }
                        }
                        // フリックチェックを行ってたらタイプが変わってるはず
                        if (type == EventType.Pressed)
                        {
                            type = EventType.Click;
                        }
                        // Only currentPos moves to the release point; prevPos keeps the last moved
                        // position.
                        currentPos = pos;
                    }
                    else
                    {
                        type = EventType.None;
                    }
                    isRunning = false;
                }
                else if( inputChange != TouchControl.TouchControlPhase.None)
                {
                    UnityEngine.Vector3 pos = TouchControl.GetPosition();

                    // スタートタイプからロングプレス、ドラッグチェック
                    if (type == EventType.Pressed )
                    {
                        float sqrDistance = UnityEngine.Vector2.SqrMagnitude(pos - startPos);
                        float time = UnityEngine.Time.time - startTime;
                        // With flick enabled and dragPresssTime at 0.3, moving 50 units and
                        // releasing within 0.1 s stays Pressed and later gives a Flick. Holding
                        // past 0.3 s while still far from the start gives Drag. With flick
                        // disabled, the distance alone gives Drag.
                        if (isEnableDrag && sqrDistance > checkDragAndFlickDistance * checkDragAndFlickDistance)
                        {
                            if (false == isEnableFlick || time > dragPresssTime)
                            {
                                type = EventType.Drag;
                            }
                        }
                        else if(isEnableLongPress && time > longPresssTime)
                        {
                            type = EventType.LongPress;
                        }
                    }

                    // prevPos advances only while a gesture is active; for a touch cleared to None
                    // it stays put while currentPos still follows the finger.
                    if (type != EventType.None)
                    {
                        prevPos = currentPos;
                    }

                    currentPos = pos;
                }
                else
                {
                    // A frame with no touch clears the state, which ends a Click or Flick one
                    // frame after it was set.
                    type = EventType.None;
                }
            }
        }

        /// <summary>
        /// ピクセルをインチに変換
        /// </summary>
        /// <param name="pos"></param>
        public UnityEngine.Vector2 ToInch(UnityEngine.Vector2 pos)
        {
            // Divides each axis by the screen's dots per inch: 320 pixels at 160 dpi give 2
            // inches.
            return new UnityEngine.Vector2(pos.x / UnityEngine.Screen.dpi, pos.y / UnityEngine.Screen.dpi);
        }
    }
}
