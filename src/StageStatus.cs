namespace LORBEVIA
{
    /// <summary>ステージの状態 (ServerDataBaseFormat.StageData.status の値)</summary>
    public enum StageStatus
    {
        Locked = 0,         // 未開放
        Open = 1,           // 開放
        FrontCleared = 2,   // 表クリア
        Cleared = 3,        // クリア
    }
}
