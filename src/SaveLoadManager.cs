/*
 * Persists a single SaveData object through PlayerPrefs. Awake loads it, preferring the encrypted
 * text and its IV stored under two keys, then a plain JSON key, then fresh defaults. Saving
 * serializes with JsonUtility, encrypts the UTF-8 JSON with AES-256 in CBC mode using a fixed key
 * and a newly generated 16-character IV, and writes the Base64 ciphertext and the IV together.
 * When the app pauses, ApplyData first copies live settings, play time and battle state from other
 * singletons, and then the data is saved.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using static LORBEVIA.ServerDataBaseFormat;
using System.Collections.Generic;

namespace LORBEVIA
{
    public class SaveLoadManager : MonoBehaviour
    {
        /// <summary>
        /// Save writes only the two encrypted keys. The plain key is only read as a fallback on
        /// load and is removed by Delete.
        /// </summary>
        private const string PlayerPrefsKeyPlain = "PASD";
        private const string PlayerPrefsKeyEncrypt = "PASDE";
        private const string PlayerPrefsKeyEncryptPass = "PASDEP";
        private const uint MaxDisplayedSavedGames = 4;

        /// <summary>
        /// Serialized as one JSON object by JsonUtility. The static encryption settings below are
        /// not part of the JSON, because JsonUtility skips static fields.
        /// </summary>
        [System.Serializable]
        public class SaveData
        {
            /// <summary>
            /// Private, but still serialized because of SerializeField. The constructor sets it to
            /// false.
            /// </summary>
            [SerializeField]
            private bool initialized;

            [SerializeField]
            public string version;

            [SerializeField]
            public bool neverDemandedReview;

            [SerializeField]
            public float bgmVolume;

            [SerializeField]
            public float seVolume;

            [SerializeField]
            public float voiceVolume;

            [SerializeField]
            public float playSpeed;

            [SerializeField]
            public double playTime;

            [SerializeField]
            public long startDateTime;

            [SerializeField]
            public bool isFinishTutorial;

            [SerializeField]
            public bool isAgreeTermsOfServics;

            [SerializeField]
            public bool isSpecialMode;

            [SerializeField]
            public bool isNormalSplash;

            [SerializeField]
            public BattleSaveData battleSaveData;
            
            [SerializeField]
            public long serviceGachaLastAt;

            /// <summary>
            /// Its UTF-8 bytes are used directly as the AES key, so their length must be 32 to
            /// match KeySize 256.
            /// </summary>
            private static readonly string EncryptKey = "PLACEHOLDER_KEY_0123456789ABCDEF";
            /// <summary>
            /// Sixteen characters from the one-byte alphabet below give the 16 IV bytes that a
            /// 128-bit block size requires.
            /// </summary>
            private static readonly int EncryptPasswordCount = 16;
            /// <summary>
            /// 62 characters. CreatePassword picks from it by index, and every character encodes to
            /// one UTF-8 byte.
            /// </summary>
            private static readonly string PasswordChars = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
            private static readonly int PasswordCharsLength = PasswordChars.Length;

            /// <summary>
            /// Sets defaults for a new save: volumes and play speed at 1, flags false, timestamps
            /// 0, and empty server data containers.
            /// </summary>
            public SaveData()
            {
                initialized = false;
                version = "0.0.1";
                neverDemandedReview = false;
                bgmVolume = 1f;
                seVolume = 1f;
                voiceVolume = 1f;
                playSpeed = 1f;
                playTime = 0d;
                startDateTime = 0;
                isFinishTutorial = false;
                isAgreeTermsOfServics = false;
                isSpecialMode = false;
                isNormalSplash=false;
                battleSaveData = new BattleSaveData();
                serviceGachaLastAt = 0;

                // サーバーデータ
                serverDataUser = new UserData();
                serverDataSecret = string.Empty;
                serverDataMasterRewards = new List<MasterRewardData>();
                serverDataMasterUnits = new List<MasterUnitData>();
                serverDataMasterProducts = new List<MasterProductData>();
                serverDataMasterGachas = new List<MasterGachaData>();
                serverDataUnits = new List<UnitData>();
                serverDataCost = new CostData();
                serverDataItems = new List<ItemData>();
                serverDataStages = new List<ServerDataBaseFormat.StageData>();
                // デバッグ用ガチャテーブル状態
                debugPaidGachaCounts = new List<int>();
                // Each debug counter list starts as 30 zeros, so indexes 0 through 29 exist from
                // the start.
                for(int i = 0; i < 30; i++)
                {
                    debugPaidGachaCounts.Add(0);
                }
                debugFreeGachaCounts = new List<int>();
                for(int i = 0; i < 30; i++)
                {
                    debugFreeGachaCounts.Add(0);
                }
                debugShowAdCounts = new List<int>();
                for(int i = 0; i < 30; i++)
                {
                    debugShowAdCounts.Add(0);
                }
            }

            [SerializeField]
            public string serverDataSecret = string.Empty;

            [SerializeField]
            public UserData serverDataUser;

            [SerializeField]
            public List<MasterRewardData> serverDataMasterRewards;

            [SerializeField]
            public List<MasterUnitData> serverDataMasterUnits;

            [SerializeField]
            public List<MasterProductData> serverDataMasterProducts;

            [SerializeField]
            public List<MasterGachaData> serverDataMasterGachas;

            [SerializeField]
            public List<UnitData> serverDataUnits;

            [SerializeField]
            public CostData serverDataCost;

            [SerializeField]
            public List<ItemData> serverDataItems;

            [SerializeField]
            public List<ServerDataBaseFormat.StageData> serverDataStages;

            [SerializeField]
            public List<int> debugPaidGachaCounts;

            [SerializeField]
            public List<int> debugFreeGachaCounts;

            [SerializeField]
            public List<int> debugShowAdCounts;

            /// <summary>
            /// Copies only version, the review flag, play time and start time from other. Settings,
            /// server data and battle data are left as they are.
            /// </summary>
            public void MergeWith(SaveData other)
            {
                version = other.version;
                neverDemandedReview = other.neverDemandedReview;
                playTime = other.playTime;
                startDateTime = other.startDateTime;
            }

            /// <summary>
            /// A stored non-empty user_id that differs from the incoming one is reported through
            /// Utility.DebugLogAssertion. The incoming data replaces the stored data in every case.
            /// </summary>
            public void ApplyUserData( UserData userData )
            {
                if (serverDataUser != null && !string.IsNullOrEmpty(serverDataUser.user_id) && !serverDataUser.user_id.Equals(userData.user_id))
                {
                    if (string.IsNullOrEmpty(userData.user_id))
                    {
                        Utility.DebugLogAssertion("UserId conflict !! " + serverDataUser.user_id + " != " + userData.user_id);    
                    }
                    else
                    {
                        Utility.DebugLogAssertion("UserId conflict !! " + serverDataUser.user_id + " != null");
                    }
                }
                serverDataUser = userData;
            }

            /// <summary>
            /// Returns pretty-printed JSON of this object, which is the text that ToBytes and
            /// ToEncryptString work on.
            /// </summary>
            public override string ToString()
            {
                return ToString(this);
            }

            /// <summary>
            /// password receives the generated IV. It must be kept with the result, because
            /// FromEncryptString needs both.
            /// </summary>
            public string ToEncryptString(out string password)
            {
                return ToEncryptString(ToString(), out password);
            }

            public byte[] ToBytes()
            {
                return ToBytes(ToString());
            }

            public static string ToString(object obj)
            {
                return JsonUtility.ToJson(obj, true);
            }

            public static SaveData FromString(string str)
            {
                return JsonUtility.FromJson<SaveData>(str);
            }

            public static string ToEncryptString(string str, out string password)
            {
                string encryptStr = string.Empty;
                EncryptAesBase64(str, out password, out encryptStr);
                Utility.DebugLog("[Encrypt] encryptStr: " + encryptStr);
                Utility.DebugLog("[Encrypt] encryptPassStr: " + password);
                return encryptStr;
            }

            public static SaveData FromEncryptString(string encryptStr, string password)
            {
                string str = string.Empty;
                DecryptAesBase64(encryptStr, password, out str);
                Utility.DebugLog("[Decrypt] encryptPassStr: " + password);
                Utility.DebugLog("[Decrypt] encryptStr: " + encryptStr);
                return FromString(str);
            }

            /// <summary>
            /// Uses Encoding.Default, while the encrypted path uses UTF-8, so bytes from ToBytes
            /// must be read back with FromBytes.
            /// </summary>
            public static byte[] ToBytes(string str)
            {
                return System.Text.Encoding.Default.GetBytes(str);
            }

            public static SaveData FromBytes(byte[] bytes)
            {
                var str = System.Text.Encoding.Default.GetString(bytes);
                return FromString(str);
            }

            /// <summary>
            /// Turns the JSON text into UTF-8 bytes, encrypts them with AES, then produces Base64
            /// text that can be stored in PlayerPrefs. iv receives the freshly generated IV string.
            /// </summary>
            public static void EncryptAesBase64(string json, out string iv, out string base64)
            {
                var jsonBytes = System.Text.Encoding.UTF8.GetBytes(json);
                byte[] encryptBytes;
                EncryptAes(jsonBytes, out iv, out encryptBytes);
                base64 = System.Convert.ToBase64String(encryptBytes);
            }

            public static void DecryptAesBase64(string base64, string iv, out string json)
            {
                var encryptBytes = System.Convert.FromBase64String(base64);
                byte[] jsonBytes;
                DecryptAes(encryptBytes, iv, out jsonBytes);
                // The decrypted buffer is as long as the ciphertext, so the bytes after the
                // unpadded plaintext stay zero and are trimmed here. For example, 20 bytes of JSON
                // encrypt to 32, decrypt into a 32-byte buffer, and the last 12 zeros are removed.
                json = System.Text.Encoding.UTF8.GetString(jsonBytes).Trim('\0');
            }

            /// <summary>
            /// Each call makes a new IV, so encrypting the same data twice gives different output.
            /// </summary>
            public static void EncryptAes(byte[] src, out string iv, out byte[] dst)
            {
                iv = CreatePassword(EncryptPasswordCount);

                dst = null;

                using(var aes = new System.Security.Cryptography.RijndaelManaged())
                {
                    aes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                    aes.Mode = System.Security.Cryptography.CipherMode.CBC;
                    aes.KeySize = 256;
                    aes.BlockSize = 128;

                    var key = System.Text.Encoding.UTF8.GetBytes(EncryptKey);
                    var vec = System.Text.Encoding.UTF8.GetBytes(iv);

                    using(var encryptor = aes.CreateEncryptor(key, vec))
                    {
                        using(var stream = new System.IO.MemoryStream())
                        {
                            using(var crypto = new System.Security.Cryptography.CryptoStream(stream, encryptor, System.Security.Cryptography.CryptoStreamMode.Write))
                            {
                                crypto.Write(src, 0, src.Length);
                                // Writes the final PKCS7-padded block. Reading the stream before
                                // this would lose the last block.
                                crypto.FlushFinalBlock();
                                dst = stream.ToArray();
                            }
                        }
                    }
                }
            }

            public static void DecryptAes(byte[] src, string iv, out byte[] dst)
            {
                // PKCS7 adds 1 to 16 bytes, so the ciphertext length always leaves enough room for
                // the plaintext.
                dst = new byte[src.Length];

                using(var aes = new System.Security.Cryptography.RijndaelManaged())
                {
                    aes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                    aes.Mode = System.Security.Cryptography.CipherMode.CBC;
                    aes.KeySize = 256;
                    aes.BlockSize = 128;

                    var key = System.Text.Encoding.UTF8.GetBytes(EncryptKey);
                    var vec = System.Text.Encoding.UTF8.GetBytes(iv);

                    using(var decryptor = aes.CreateDecryptor(key, vec))
                    {

                        using(var stream = new System.IO.MemoryStream(src))
                        {
                            using(var crypto = new System.Security.Cryptography.CryptoStream(stream, decryptor, System.Security.Cryptography.CryptoStreamMode.Read))
                            {
                                int read = 0, count;
                                // CryptoStream.Read may return fewer bytes than asked for, so
                                // reading repeats until it returns 0.
                                while((count = crypto.Read(dst, read, dst.Length - read)) > 0) { read += count; }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Builds count characters. For each one, four random bytes become an unsigned integer
            /// taken modulo 62; for example, 100 gives index 38, which is 'C'. Only the number of
            /// loop iterations matters, not the descending index.
            /// </summary>
            public static string CreatePassword(int count)
            {
                var sb = new System.Text.StringBuilder(count);
                using(var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
                {
                    var buffer = new byte[4];
                    for(var i = count - 1; i >= 0; --i)
                    {
                        rng.GetBytes(buffer);
                        var idx = (int)(System.BitConverter.ToUInt32(buffer, 0) % (uint)PasswordCharsLength);
                        var c = PasswordChars[idx];
                        sb.Append(c);
                    }
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// The one live instance. It is set in Awake, replaced by Delete, and returned by reference
        /// through GetSaveData, so changes made by callers land in the next save.
        /// </summary>
        [SerializeField]
        private SaveData saveData;

        public SaveData GetSaveData
        {
            get { return saveData; }
        }

        /// <summary>
        /// ApplyData must come first, so the saved JSON holds the current volumes, flags, play time
        /// and battle state.
        /// </summary>
        public void SaveCurrentData()
        {
            ApplyData();
            Save();
        }

        /// <summary>
        /// Stores saveData exactly as it is, without pulling values from the other singletons.
        /// </summary>
        public void Save()
        {
            SaveToLocal();
            Utility.DebugLog("Save.");
        }

        /// <summary>
        /// Clears all three PlayerPrefs keys and resets memory to constructor defaults. Nothing is
        /// written again until the next save.
        /// </summary>
        public void Delete()
        {
            DeleteFromLocal();
            saveData = new SaveData();
            Utility.DebugLog("Delete SaveData.");
        }

        /// <summary>
        /// Loads before other components read GetSaveData. GameData reaches this component through
        /// GetComponent.
        /// </summary>
        void Awake()
        {
            saveData = LoadFromLocal();
        }

        /// <summary>
        /// true means the app is going to the background, so current state is gathered and saved.
        /// false means it has come back, and only the elapsed-time start is reset.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if(pauseStatus)
            {
                SaveCurrentData();
            }
            else
            {
                SingletonMonoBehaviour<ElapsedTimeManager>.Instance.ResetStartTime();
            }
        }

        void ApplyData()
        {
            // Adds the time measured since the last reset, then resets the timer, so the same span
            // is not counted again on the next save.
            saveData.playTime += SingletonMonoBehaviour<ElapsedTimeManager>.Instance.GetTime();
            SingletonMonoBehaviour<ElapsedTimeManager>.Instance.ResetStartTime();

            // Bgm
            saveData.bgmVolume = SingletonMonoBehaviour<BGMPlayer>.Instance.MasterVolume;

            // Se
            saveData.seVolume = SingletonMonoBehaviour<SEPlayer>.Instance.SEMasterVolume;

            // Voice
            saveData.voiceVolume = SingletonMonoBehaviour<SEPlayer>.Instance.VoiceMasterVolume;

            // PlaySpeed
            saveData.playSpeed = SingletonMonoBehaviour<UserDataHolder>.Instance.PlaySpeed;

            // IsFinishTutorial
            saveData.isFinishTutorial = SingletonMonoBehaviour<UserDataHolder>.Instance.IsFinishedTutorial;
            
            // IsAgreeTermsOfServics
            saveData.isAgreeTermsOfServics = SingletonMonoBehaviour<UserDataHolder>.Instance.IsAgreeTermsOfServics;

            // IsSpecialMode
            saveData.isSpecialMode = SingletonMonoBehaviour<UserDataHolder>.Instance.IsSpecialMode;

            // Battle data is refreshed only during a battle. Otherwise the stored battleSaveData
            // keeps its previous contents.
            var isOnBattle = SingletonMonoBehaviour<BattleConditionHolder>.Instance.IsOnBattle;
            if(isOnBattle)
            {
                // BattleSave
                BattleManager battleManager = SingletonMonoBehaviour<BattleConditionHolder>.Instance.Manager;
                saveData.battleSaveData.SetData(battleManager, SingletonMonoBehaviour<BattleConditionHolder>.Instance.IsSendResult);
            }
        }

        /// <summary>
        /// Uses the encrypted pair only when both keys are non-empty. Otherwise it tries the plain
        /// JSON key, and with nothing stored it returns a new SaveData. Base64 or decryption errors
        /// are not caught here, so they surface from Awake.
        /// </summary>
        SaveData LoadFromLocal()
        {
            var encryptStr = PlayerPrefs.GetString(PlayerPrefsKeyEncrypt, string.Empty);
            var encryptPassStr = PlayerPrefs.GetString(PlayerPrefsKeyEncryptPass, string.Empty);

            if(string.IsNullOrEmpty(encryptStr) || string.IsNullOrEmpty(encryptPassStr))
            {
                var str = PlayerPrefs.GetString(PlayerPrefsKeyPlain, string.Empty);
                if(!string.IsNullOrEmpty(str))
                {
                    return SaveData.FromString(str);
                }

                return new SaveData();
            }
            return SaveData.FromEncryptString(encryptStr, encryptPassStr);
        }

        /// <summary>
        /// A fresh IV is generated on each save, so the ciphertext and its IV are always rewritten
        /// together. PlayerPrefs.Save then writes them to disk.
        /// </summary>
        void SaveToLocal()
        {
            var encryptPassStr = string.Empty;
            var encryptStr = saveData.ToEncryptString(out encryptPassStr);
            PlayerPrefs.SetString(PlayerPrefsKeyEncrypt, encryptStr);
            PlayerPrefs.SetString(PlayerPrefsKeyEncryptPass, encryptPassStr);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Removes the plain key too, so LoadFromLocal finds nothing and returns defaults.
        /// </summary>
        void DeleteFromLocal()
        {
            PlayerPrefs.DeleteKey(PlayerPrefsKeyEncrypt);
            PlayerPrefs.DeleteKey(PlayerPrefsKeyEncryptPass);
            PlayerPrefs.DeleteKey(PlayerPrefsKeyPlain);
            PlayerPrefs.Save();
        }
    }
}
