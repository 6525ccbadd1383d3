using UnityEngine;

namespace LORBEVIA
{
    /// <summary>アセットバンドル復号の設定 (Resources から読み込む)</summary>
    [CreateAssetMenu(menuName = "LORBEVIA/AESConfig")]
    public class AESConfig : ScriptableObject
    {
        public string Salt = string.Empty;
        public string Password = string.Empty;
    }
}
