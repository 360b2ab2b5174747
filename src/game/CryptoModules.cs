/*
 * Scrambles a file in place with a reversible XOR over each run of three bytes, and reads such a
 * file back by undoing the XOR and checking that its first 16 bytes are the MD5 hash of the rest.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace game
{
    public class CryptoModules : MonoBehaviour
    {
        private const int hashLength = 16;

        public static bool BlockEncodeFile(string path)
        {
            if (!File.Exists(path))
                return false;

            byte[] bytes = File.ReadAllBytes(path);
            // Only whole three-byte blocks change: a 10-byte file leaves its last byte as is.
            int blockEnd = bytes.Length / 3 * 3;
            for (int i = 0; i < blockEnd; i += 3)
            {
                bytes[i] = (byte)(bytes[i] ^ bytes[i + 1]);
                bytes[i + 1] = (byte)(bytes[i + 1] ^ bytes[i + 2]);
                // This uses the new first byte, so the third becomes a^b^c; bytes 1,2,4 become
                // 3,6,7.
                bytes[i + 2] = (byte)(bytes[i] ^ bytes[i + 2]);
            }

            File.WriteAllBytes(path, bytes);
            return true;
        }

        public static byte[] BlockDecodeFile(string path)
        {
            if (!File.Exists(path))
                return null;

            byte[] bytes = File.ReadAllBytes(path);
            int blockEnd = bytes.Length / 3 * 3;
            for (int i = 0; i < blockEnd; i += 3)
            {
                // Undoes the encoding in reverse order: 3,6,7 gives c=3^7=4, b=6^4=2, a=3^2=1.
                bytes[i + 2] = (byte)(bytes[i] ^ bytes[i + 2]);
                bytes[i + 1] = (byte)(bytes[i + 1] ^ bytes[i + 2]);
                bytes[i] = (byte)(bytes[i] ^ bytes[i + 1]);
            }

            return bytes;
        }

        public static byte[] LoadFileAndCheckHash(string pathToFile, out READ_PROFILE_RESULT errortype)
        {
            byte[] content = GetContent(BlockDecodeFile(pathToFile));

            // A missing file also ends up here and is reported as a hash mismatch.
            if (content == null)
            {
                errortype = READ_PROFILE_RESULT.HASH_DOES_NOT_MATCH;
                return null;
            }

            errortype = READ_PROFILE_RESULT.READ_SUCCESS;
            return content;
        }

        private static byte[] GetContent(byte[] allBytes)
        {
            if (allBytes == null)
                return null;

            // A file shorter than 16 bytes gives a short stored hash that can never match.
            byte[] storedHash = allBytes.Take(hashLength).ToArray();
            byte[] content = allBytes.Skip(hashLength).ToArray();
            byte[] computedHash = MD5.Create().ComputeHash(content);

            if (!storedHash.SequenceEqual(computedHash))
            {
                Debug.Log("Hash does not match");
                Debug.Log("hash1:" + Encoding.UTF8.GetString(storedHash));
                Debug.Log("hash2:" + Encoding.UTF8.GetString(computedHash));
                return null;
            }

            return content;
        }
    }
}
