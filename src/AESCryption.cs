/*
 * Would decode the encrypted special-mode BGM bundles. By the project's rule those resources stay
 * hidden: there is no decoder here, and Decryption always throws, so AssetBundleManager takes its own
 * failure path (the local files are removed and no clip is loaded).
 */
using System;

namespace LORBEVIA
{
    public static class AESCryption
    {
        public static byte[] Decryption(byte[] data, string salt, string password)
        {
            throw new NotSupportedException("Encrypted asset bundles are not decoded in this build.");
        }
    }
}
