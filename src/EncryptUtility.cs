/*
 * Encryption helpers for the server protocol. A request's json and a response's json travel as
 * AES-CBC (PKCS7) cipher text in Base64; the key is the player's secret (or InitEncryptKey before
 * the server has issued one) and the IV is the first 16 characters of an MD5 hex string, both
 * taken as UTF-8 bytes, as SaveLoadManager.SaveData does for the local save.
 */
using System.Security.Cryptography;
using System.Text;

namespace LORBEVIA
{
    /// <summary>
    /// 通信用暗号化ユーティリティ
    /// </summary>
    public static class EncryptUtility
    {
        /// <summary>
        /// ユーザー新規作成時(シークレット発行前)の暗号化キー。32文字
        /// </summary>
        public static readonly string InitEncryptKey = "PLACEHOLDER_INIT_KEY_0123456789A";

        /// <summary>
        /// srcのUTF-8バイト列のMD5を小文字16進文字列にして、先頭length文字を返す
        /// </summary>
        public static string CalcMd5Str(string src, int length)
        {
            byte[] hash;
            using (var md5 = MD5.Create())
            {
                hash = md5.ComputeHash(Encoding.UTF8.GetBytes(src ?? string.Empty));
            }

            var sb = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("x2"));
            }

            string str = sb.ToString();
            if (length >= 0 && length < str.Length)
            {
                str = str.Substring(0, length);
            }
            return str;
        }

        /// <summary>
        /// textをAES(CBC, PKCS7)で暗号化してBase64文字列にする。失敗時はresultが空文字でfalse
        /// </summary>
        public static bool EncryptAesBase64(string text, string key, string iv, out string result)
        {
            result = string.Empty;
            try
            {
                var src = Encoding.UTF8.GetBytes(text ?? string.Empty);
                using (var aes = CreateAes())
                {
                    using (var encryptor = aes.CreateEncryptor(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(iv)))
                    {
                        var dst = encryptor.TransformFinalBlock(src, 0, src.Length);
                        result = System.Convert.ToBase64String(dst);
                    }
                }
                return true;
            }
            catch (System.Exception)
            {
                // キー長やIV長が不正な場合など
                return false;
            }
        }

        /// <summary>
        /// Base64文字列をAES(CBC, PKCS7)で復号する。失敗時はresultがnullでfalse
        /// </summary>
        public static bool DecryptAesBase64(string base64, string key, string iv, out string result)
        {
            result = null;
            try
            {
                var src = System.Convert.FromBase64String(base64);
                using (var aes = CreateAes())
                {
                    using (var decryptor = aes.CreateDecryptor(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(iv)))
                    {
                        var dst = decryptor.TransformFinalBlock(src, 0, src.Length);
                        result = Encoding.UTF8.GetString(dst).Trim('\0');
                    }
                }
                return true;
            }
            catch (System.Exception)
            {
                // Base64不正、キー違い(パディング不正)など
                return false;
            }
        }

        private static Aes CreateAes()
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.BlockSize = 128;
            return aes;
        }
    }
}
