/*
 * Holds key material in a process-wide cache and derives from it the keys that protect stored
 * secrets. InitReadFileFromAsset must run first: it seeds two JSON files in the settings folder
 * from the app's config folder when they are absent, then loads them and two caller-supplied
 * strings into KEYS_CACHE. GetRootKey and GetNewRootKey each take slices of four sources and run
 * them through DeriveKey, an HMAC-SHA256 derivation salted with the salt entry of the work-keys
 * JSON. The new root key then serves as the AES-CBC key for the encrypted, hex-encoded entries
 * that GetValue and GetAesCbcKey read. RefreshKey replaces the random root parts, re-encrypts
 * those entries under the resulting key and writes both files back.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;                                                   
using Recreation.CommonLibrary;
using static Recreation.CommonLibrary.CommonContext;
using Recreation.CustomControlLibrary.Core;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace MemoSpace.Core
{
    /// <summary>
    /// KeyStore management
    /// </summary>
    public class KeyStore
    {
        /// <summary>
        /// 缓存
        /// </summary>
        private static ConcurrentDictionary<string, string> KEYS_CACHE = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// SECOND_ROOT
        /// </summary>
        private const string SECOND_ROOT = "PLACEHOLDER_SECOND_ROOT_PART";

        /// <summary>
        /// SECOND_NEW_ROOT
        /// </summary>
        private const string SECOND_NEW_ROOT = "PLACEHOLDER_SECOND_NEW_ROOT_KEY_PART_000000";

        /// <summary>
        /// WORK_KEYS_JSON
        /// </summary>
        private const string WORK_KEYS_JSON = "fb_wk.json";  
         
        /// <summary>
        /// ROOT_KEY_THIRD_JSON
        /// </summary> 
        private const string ROOT_KEY_THIRD_JSON = "fb_r3.json";

        /// <summary>
        /// ROOT_KEY
        /// </summary>
        private const string ROOT_KEY = "F";

        /// <summary>
        /// NEW_ROOT_KEY
        /// </summary>
        private const string NEW_ROOT_KEY = "NF";

        /// <summary>
        /// SALT_KEY
        /// </summary>
        private const string SALT_KEY="Y";

        /// <summary>
        /// PSKE_FIRST_KEY 
        /// </summary>
        private const string PSKE_FIRST_KEY = "FPK";

        /// <summary>
        /// PSKE_SECOND_KEY
        /// </summary> 
        private const string PSKE_SECOND_KEY = "SPK";

        /// <summary>
        /// PSKE_THIRD_KEY
        /// </summary>
        private const string PSKE_THIRD_KEY = "TPK";

        /// <summary>
        /// HASH_SIZE
        /// </summary>
        private const int HASH_SIZE = 128;

        /// <summary>
        /// AES_KEY_SIZE
        /// </summary>
        private const int AES_KEY_SIZE = 16;

        /// <summary>
        /// ITERATIONS
        /// </summary>
        private const int ITERATIONS = 10000;

        /// <summary>
        /// KEY_JSON_KEYS
        /// </summary>
        private static readonly string KEY_JSON_KEYS = "json_keys";

        /// <summary>
        /// KEY_THIRD_ROOT_KEY
        /// </summary>
        private static readonly string KEY_THIRD_ROOT_KEY = "third_root_key"; 

        /// <summary>
        /// KEY_FOURTH_ROOT_KEY
        /// </summary>
        private static readonly string KEY_FOURTH_ROOT_KEY = "fourth_root_key";

        /// <summary>
        /// KEY_FOURTH_NEW_ROOT_KEY
        /// </summary>
        private static readonly string KEY_FOURTH_NEW_ROOT_KEY = "fourth_new_root_key";

        /// <summary>
        /// AES_KEY
        /// </summary>
        private const string AES_KEY = "I";

        /// <summary>
        /// HIVEW_KEY
        /// </summary>
        private const string HIVEW_KEY = "L";

        /// <summary>
        /// DEFAULT_CAPACITY
        /// </summary>
        private const int DEFAULT_CAPACITY = 16;

        /// <summary>
        /// UTF8
        /// </summary>
        private static Encoding UTF8 = Encoding.UTF8;

        /// <summary>
        /// FIRST_ROOT_KEY_START
        /// </summary>
        private const int FIRST_ROOT_KEY_START = 10;

        /// <summary>
        /// SECOND_ROOT_KEY_START
        /// </summary>
        private const int SECOND_ROOT_KEY_START = 11;

        /// <summary>
        /// THIRD_ROOT_KEY_START
        /// </summary>
        private const int THIRD_ROOT_KEY_START = 13;
    
        /// <summary>
        /// FOURTH_ROOT_KEY_START
        /// </summary>
        private const int FOURTH_ROOT_KEY_START = 15;

        /// <summary>
        /// INDEX_OFFSET
        /// </summary>
        private const int INDEX_OFFSET = 6;

        /// <summary>
        /// NEW_INDEX_OFFSET
        /// </summary>
        private const int NEW_INDEX_OFFSET = 24;

        /// <summary>
        /// NUM_1
        /// </summary>
        private const int NUM_1 = 1;

        /// <summary>
        /// NUM_2
        /// </summary>
        private const int NUM_2 = 2;

        /// <summary>
        /// NUM_4
        /// </summary>
        private const int NUM_4 = 4;

        /// <summary>
        /// NUM_10
        /// </summary>
        private const int NUM_10 = 10;

        /// <summary>
        /// MAC_SIZE
        /// </summary>
        private const int MAC_SIZE = 32;

        /// <summary>
        /// Initializes from file.
        /// </summary>
        public static void InitReadFileFromAsset(string fourthRootKey, string fourthNewRootKey)
        {
            // Either argument null leaves the cache untouched; if it was never filled, later
            // readers that use the indexer throw KeyNotFoundException, while the TryGetValue-based
            // readers return empty strings.
            if (fourthRootKey == null || fourthNewRootKey == null)
            {
                return;
            }
            // Bundled copies live in the config folder under the app root; working copies go to
            // the settings path, and only the working copies are read and later rewritten by
            // RefreshKey.
            string srcPath = Path.Combine(
                CommonContext.CommonPathItem.AppRootPath,
                "config");

            string destPath = CommonContext.CommonPathItem.DBAppSettingPath;
            try
            {
                string key = Path.Combine(destPath, WORK_KEYS_JSON);
                string rootKey = Path.Combine(destPath, ROOT_KEY_THIRD_JSON);

                // Copy only when absent, so a file already rewritten by RefreshKey is kept rather
                // than reset to the bundled one; File.Copy throws if the bundled file is missing,
                // which lands in the catch below.
                if (!File.Exists(key))
                {
                    File.Copy(Path.Combine(srcPath, WORK_KEYS_JSON), key);
                }
                if (!File.Exists(rootKey))
                {
                    File.Copy(Path.Combine(srcPath, ROOT_KEY_THIRD_JSON), rootKey);
                }
                // Raw file text is cached unparsed; each reader parses the JSON again on every
                // call.
                KEYS_CACHE[KEY_JSON_KEYS] = File.ReadAllText(key);
                KEYS_CACHE[KEY_THIRD_ROOT_KEY] = File.ReadAllText(rootKey);
                // The arguments are stored only after both file reads succeed; an exception on the
                // second read leaves only the work-keys text stored.
                KEYS_CACHE[KEY_FOURTH_ROOT_KEY] = fourthRootKey;
                KEYS_CACHE[KEY_FOURTH_NEW_ROOT_KEY] = fourthNewRootKey;
            }
            catch (Exception)
            {
                // The exception is swallowed and callers are not told of the failure.
                SystemLogHelper.WriteErrorInfo("hivew key init failed.");
            }
        }

        /// <summary>
        /// Gets hi view secret.
        /// </summary>
        /// <returns>The hi view secret.</returns>
        public static string getHiViewSecret()
        {
            // Looks up the HIVEW_KEY entry of the work-keys JSON and decrypts it under the new
            // root key; an absent entry or failed decryption gives an empty string.
            return GetValue(HIVEW_KEY);
        }
        

        /// <summary>
        /// Gets the root key.
        /// </summary>
        /// <returns>The root key.</returns>
        public static string GetRootKey()
        {
            // Returns an empty string whenever a source is missing or derivation fails, so callers
            // must treat empty as no key.
            string result = string.Empty;
            // TryGetValue keeps an uninitialized cache from throwing here, unlike GetNewRootKey,
            // which uses the indexer.
            KEYS_CACHE.TryGetValue(KEY_THIRD_ROOT_KEY, out string rootValue);
            KEYS_CACHE.TryGetValue(KEY_FOURTH_ROOT_KEY, out string fourthRoot);
            if (rootValue == null || fourthRoot == null)
            {
                return result;
            }
            string firstRootKey = string.Empty;
            string secondRootKey = string.Empty;
            string thirdRootKey = string.Empty;
            string fourthRootKey = string.Empty;
            try
            {
                // Each of the four sources contributes a 6-character slice (INDEX_OFFSET) from its
                // own start index; the check is strict, so the first source needs at least 17
                // characters for start 10. A source that is too short leaves its slice empty and
                // the password just gets shorter.
                if (RootKeyFirstConstants.GetFirstRoot().Length > FIRST_ROOT_KEY_START + INDEX_OFFSET)
                {
                    firstRootKey = RootKeyFirstConstants.GetFirstRoot().Substring(FIRST_ROOT_KEY_START, INDEX_OFFSET);
                }

                if (SECOND_ROOT.Length > SECOND_ROOT_KEY_START + INDEX_OFFSET)
                {
                    secondRootKey = SECOND_ROOT.Substring(SECOND_ROOT_KEY_START, INDEX_OFFSET);
                }
                // Malformed JSON throws into the catch and the method returns empty.
                JObject jsonObject = JObject.Parse(rootValue);

                if (jsonObject[ROOT_KEY] == null)
                {
                    return result;
                }
                // RefreshKey stores 26 hex characters here (13 random bytes), so the slice covers
                // characters 13 to 18 of that string.
                string ri = jsonObject[ROOT_KEY].ToString().Trim();
                if (ri.Length > THIRD_ROOT_KEY_START + INDEX_OFFSET)
                {
                    thirdRootKey = ri.Substring(THIRD_ROOT_KEY_START, INDEX_OFFSET);
                }

                if (fourthRoot.Length > FOURTH_ROOT_KEY_START + INDEX_OFFSET)
                {
                    fourthRootKey = fourthRoot.Substring(FOURTH_ROOT_KEY_START, INDEX_OFFSET);
                }
                // The salt is the trimmed SALT_KEY entry of the work-keys JSON; it may be empty,
                // which DeriveKey accepts.
                string salt = getSalt();

                // DEFAULT_CAPACITY is only an initial size; the four slices add up to at most 24
                // characters and the builder grows as needed.
                StringBuilder builder = new StringBuilder(DEFAULT_CAPACITY);
                builder.Append(firstRootKey).Append(secondRootKey).Append(thirdRootKey).Append(fourthRootKey);
                // Slices are joined in the fixed order first, second, third, fourth, so reordering
                // changes the key. DeriveKey yields 128 bytes (HASH_SIZE) after 10000 iterations,
                // returned as 256 lowercase hex characters; an all-empty password makes DeriveKey
                // return an empty array and the result an empty string.
                result = BytesToHexString(DeriveKey(UTF8.GetBytes(builder.ToString()), UTF8.GetBytes(salt), ITERATIONS, HASH_SIZE));
            }
            catch (Exception e)
            {
                SystemLogHelper.WriteErrorInfo(e.Message);
            }
            return result;
        }

        /// <summary>
        /// Gets the new root key.
        /// </summary>
        /// <returns>The new root key.</returns>
        private static byte[] GetNewRootKey()
        {
            // Uses the indexer, so if InitReadFileFromAsset never stored these entries this throws
            // KeyNotFoundException outside the try, and the exception propagates to the caller.
            string rootValue = KEYS_CACHE[KEY_THIRD_ROOT_KEY];
            string fourthNewRootKey = KEYS_CACHE[KEY_FOURTH_NEW_ROOT_KEY];
            if (rootValue == null || fourthNewRootKey == null)
            {
                return new byte[0];
            }
            string firstRootKey = string.Empty;
            string secondRootKey = string.Empty;
            string thirdRootKey = string.Empty;
            string fourthRootKey = string.Empty;
            try
            {
                // Same slicing scheme as GetRootKey, but with 24-character slices
                // (NEW_INDEX_OFFSET) and the first and second parts taken from the new-root
                // sources.
                if (RootKeyFirstConstants.GetFirstNewRoot().Length > FIRST_ROOT_KEY_START + NEW_INDEX_OFFSET)
                {
                    firstRootKey = RootKeyFirstConstants.GetFirstNewRoot().Substring(FIRST_ROOT_KEY_START, NEW_INDEX_OFFSET);
                }
                if (SECOND_NEW_ROOT.Length > SECOND_ROOT_KEY_START + NEW_INDEX_OFFSET)
                {
                    secondRootKey = SECOND_NEW_ROOT.Substring(SECOND_ROOT_KEY_START, NEW_INDEX_OFFSET);
                }
                JObject jsonObject = JObject.Parse(rootValue);

                if (jsonObject[NEW_ROOT_KEY] == null)
                {
                    return new byte[0];
                }
                // RefreshKey writes 48 hex characters here (24 random bytes); the strict check
                // needs more than 37, and the slice is characters 13 to 36.
                string ri = jsonObject[NEW_ROOT_KEY].ToString().Trim();
                if (ri.Length > THIRD_ROOT_KEY_START + NEW_INDEX_OFFSET)
                {
                    thirdRootKey = ri.Substring(THIRD_ROOT_KEY_START, NEW_INDEX_OFFSET);
                }

                if (fourthNewRootKey.Length > FOURTH_ROOT_KEY_START + NEW_INDEX_OFFSET)
                {
                    fourthRootKey = fourthNewRootKey.Substring(FOURTH_ROOT_KEY_START, NEW_INDEX_OFFSET);
                }

                // The slices are XORed byte by byte rather than concatenated, which requires all
                // four to have equal length; a slice left empty by a short source makes the
                // lengths differ and yields an empty array. If all four are empty, the lengths
                // match at zero and the result is also empty, caught by the check below.
                byte[] xorResult = GetXorBytes(firstRootKey, secondRootKey, thirdRootKey, fourthRootKey);
                if (xorResult == null || xorResult.Length == 0)
                {
                    return new byte[0];
                }
                // Callers use this 128-byte result as an AES key and take only its first 16 bytes.
                return DeriveKey(xorResult, UTF8.GetBytes(getSalt()), ITERATIONS, HASH_SIZE);
            }
            catch (Exception e)
            {
                SystemLogHelper.WriteErrorInfo("get new root key exception：" + e.Message);
            }

            // Like the early exits, an exception yields an empty array rather than null.
            return new byte[0];
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <returns>The value.</returns>
        /// <param name="key">Key.</param>
        private static string GetValue(string key)
        {
            if (key == null)
            {
                return string.Empty;
            }
            string result = string.Empty;
            // The indexer throws KeyNotFoundException outside the try when the work keys were
            // never loaded; only parse and decrypt errors are caught below.
            string jsonValue = KEYS_CACHE[KEY_JSON_KEYS];
            if (jsonValue == null)
            {
                return result;
            }
            try
            {
                JObject jsonObject = JObject.Parse(jsonValue);
                if (jsonObject[key] != null)
                {
                    // Entries are hex strings of IV followed by ciphertext, as AesCbcEncrypt
                    // produces; GetNewRootKey is re-derived on every call, 4 blocks of 10000 HMAC
                    // rounds each, and the plaintext is read as UTF-8.
                    byte[] aesKey = AesCbcDecrypt(HexStringToBytes(jsonObject[key].ToString().Trim()), GetNewRootKey());
                    result = UTF8.GetString(aesKey);
                }
            }
            catch (Exception e)
            {
                SystemLogHelper.WriteErrorInfo("get value exception：" + e.Message);
            }
            return result;
        }

        /// <summary>
        /// 刷新KEY文件
        /// </summary>
        public static void RefreshKey(  )
        {
            try
            {
                // Both JSON documents are parsed from the cache first, so a missing or malformed
                // entry aborts before anything changes.
                JObject rootObject = JObject.Parse(KEYS_CACHE[KEY_THIRD_ROOT_KEY]);
                JObject keyObject = JObject.Parse(KEYS_CACHE[KEY_JSON_KEYS]);
                // Old plaintexts are recovered before the root parts change, because once the
                // cache holds the new root JSON the old key can no longer be derived. If the
                // secret entry is missing or fails to decrypt, GetValue returns an empty string
                // and that empty string is what gets re-encrypted.
                string hiviewSecret = getHiViewSecret();
                byte[] oldRootKey = GetNewRootKey();
                // ToList decrypts every AES_KEY element now, so a bad element throws before the
                // cache is touched; a missing AES_KEY entry leaves aesKeys null and that entry
                // unchanged.
                List<byte[]> aesKeys = keyObject[AES_KEY]?.Select(key => AesCbcDecrypt(HexStringToBytes(key.ToString()), oldRootKey)).ToList();

                // Fresh random parts: 13 bytes give 26 hex characters for ROOT_KEY and 24 bytes
                // give 48 for NEW_ROOT_KEY, enough for the strict length checks and slices in
                // GetRootKey and GetNewRootKey. Replacing ROOT_KEY also changes what GetRootKey
                // returns from now on.
                rootObject[ROOT_KEY] = RandomHexString(THIRD_ROOT_KEY_START);
                rootObject[NEW_ROOT_KEY] = RandomHexString(NEW_INDEX_OFFSET);
                // The secrets are encrypted again under the new root, which the cache holds from here on, as the files will.
                KEYS_CACHE[KEY_THIRD_ROOT_KEY] = StringHelper.ToJSON(rootObject);
                // The salt still comes from the cached work-keys JSON, not yet replaced, but its
                // SALT_KEY entry is never changed, so old and new derivations use the same salt.
                byte[] newRootKey = GetNewRootKey();
                        
                // Each encryption draws its own random IV, so the stored hex differs on every
                // refresh even for the same plaintext.
                byte[] resultHiViewKey = AesCbcEncrypt(UTF8.GetBytes(hiviewSecret), newRootKey);
                keyObject[HIVEW_KEY] = BytesToHexString(resultHiViewKey);
                if (aesKeys != null)
                {
                    keyObject[AES_KEY] = new JArray(aesKeys.Select(aesKey => BytesToHexString(AesCbcEncrypt(aesKey, newRootKey))));
                }
                // From here the cache holds the new values; if either file write below throws, the
                // catch only logs, and the files may still hold the old ones.
                KEYS_CACHE[KEY_JSON_KEYS] = StringHelper.ToJSON(keyObject);
                               
                string destPath = CommonContext.CommonPathItem.DBAppSettingPath;
                // The root file is written before the work-keys file; both are overwritten whole,
                // as UTF-8 without a byte order mark.
                File.WriteAllBytes(Path.Combine(destPath, ROOT_KEY_THIRD_JSON), System.Text.Encoding.UTF8.GetBytes(StringHelper.ToJSON(rootObject)));
                File.WriteAllBytes(Path.Combine(destPath, WORK_KEYS_JSON), System.Text.Encoding.UTF8.GetBytes(StringHelper.ToJSON(keyObject)));
            }
            catch(Exception ex)
            {             
                SystemLogHelper.WriteErrorInfo("keystore refresh failed : "+ex.Message);                
            }
        }

        /// <summary>
        /// Gets the xor bytes.
        /// </summary>
        /// <returns>The xor bytes.</returns>
        /// <param name="firstRootKey">First root key.</param>
        /// <param name="secondRootKey">Second root key.</param>
        /// <param name="thirdRootKey">Third root key.</param>
        /// <param name="fourthRootKey">Fourth root key.</param>
        private static  byte[] GetXorBytes(string firstRootKey, string secondRootKey, string thirdRootKey, string fourthRootKey)
        {
            // Null or unequal-length inputs give an empty array, which GetNewRootKey treats as
            // failure.
            if (firstRootKey == null || secondRootKey == null || thirdRootKey == null || fourthRootKey == null) {
                return new byte[0];
            }
            // Lengths are compared in characters while the loop runs over bytes of the first
            // string; for ASCII input, such as the hex strings RefreshKey writes, the two counts
            // agree.
            if (firstRootKey.Length != secondRootKey.Length || secondRootKey.Length != thirdRootKey.Length || thirdRootKey.Length != fourthRootKey.Length)
            {
                return new byte[0];
            }

            byte[] firstRootBytes = UTF8.GetBytes(firstRootKey);
            byte[] secondRootBytes = UTF8.GetBytes(secondRootKey);
            byte[] thirdRootBytes = UTF8.GetBytes(thirdRootKey);
            byte[] fourthRootBytes = UTF8.GetBytes(fourthRootKey);
            int firstKeyLength = firstRootBytes.Length;
            byte[] destBytes = new byte[firstKeyLength];
            for (int index = 0; index < firstKeyLength; index++)
            {
                // Each output byte is the XOR of the four inputs at that index; bytes 0x31, 0x32,
                // 0x33, 0x34 give 0x31^0x32 = 0x03, then ^0x33 = 0x30, then ^0x34 = 0x04.
                destBytes[index] = (byte)(firstRootBytes[index] ^ secondRootBytes[index]);
                destBytes[index] = (byte)(destBytes[index] ^ thirdRootBytes[index]);
                destBytes[index] = (byte)(destBytes[index] ^ fourthRootBytes[index]);
            }
            return destBytes;
        }

        /// <summary>
        /// Gets the salt.
        /// </summary>
        /// <returns>The salt.</returns>
        private static string getSalt()
        {
            string result = string.Empty;
            // The indexer sits outside the try, so an unloaded cache throws KeyNotFoundException
            // to the caller.
            string jsonValue = KEYS_CACHE[KEY_JSON_KEYS];
            if (jsonValue == null)
            {
                return result;
            };
            try
            {
                JObject jsonObject = JObject.Parse(jsonValue);
                if (jsonObject[SALT_KEY] == null)
                {
                    return result;
                }
                // Trimming means padded salt text derives the same key as unpadded.
                result = jsonObject[SALT_KEY].ToString().Trim();
            }
            catch (Exception e)
            {
                SystemLogHelper.WriteErrorInfo(e.Message);
            }
            return result;
        }

        /// <summary>
        /// Xor the specified destBytes, destOffset, srcBytes and length.
        /// </summary>
        /// <param name="destBytes">Dest bytes.</param>
        /// <param name="destOffset">Dest offset.</param>
        /// <param name="srcBytes">Source bytes.</param>
        /// <param name="length">Length.</param>
        private static void Xor(byte[] destBytes, int destOffset, byte[] srcBytes, int length)
        {
            // The XOR is skipped without error when either array is null or too short for the
            // requested range.
            int newLength = length + destOffset;
            if (destBytes != null && srcBytes != null && srcBytes.Length >= length && destBytes.Length >= newLength) {
                for (int index = 0; index < length; index++) {
                    // Accumulates into destBytes, which DeriveKey allocates as zeros, so the first
                    // XOR copies the first hash and later ones fold each further hash in.
                    destBytes[index + destOffset] ^= srcBytes[index];
                }
            }
        }

        /// <summary>
        /// Shifts to int.
        /// </summary>
        /// <param name="destBytes">Dest bytes.</param>
        /// <param name="offset">Offset.</param>
        /// <param name="iteratorItem">Iterator item.</param>
        private static void ShiftToInt(byte[] destBytes, int offset, int iteratorItem)
        {
            if (destBytes == null) {
                return;
            }
            // Writes iteratorItem big-endian into four bytes at offset; NEW_INDEX_OFFSET serves
            // here as the 24-bit shift for the top byte, so block number 1 becomes 00 00 00 01.
            destBytes[offset] = (byte)(iteratorItem >> NEW_INDEX_OFFSET);
            destBytes[offset + 1] = (byte)(iteratorItem >> 16);
            destBytes[offset + 2] = (byte)(iteratorItem >> 8);
            destBytes[offset + 3] = (byte)(iteratorItem);
        }

        /// <summary>
        /// Fors the derive.
        /// </summary>
        /// <param name="mac">Mac.</param>
        /// <param name="destBytes">Dest bytes.</param>
        /// <param name="offset">Offset.</param>
        /// <param name="saltBytes">Salt bytes.</param>
        /// <param name="mapParams">Map parameters.</param>
        private static void ForDerive(HMACSHA256 mac, byte[] destBytes, int offset, byte[] saltBytes, Dictionary<string, int> mapParams)
        {
            if (mac!=null && saltBytes!=null && mapParams!=null) {                   
                // HashSize is in bits, so HMAC-SHA256 gives 256 / 8 = 32 bytes, matching MAC_SIZE.
                int hashSize = mac.HashSize / 8;
                // The first HMAC input is the salt followed by the 4-byte block number, so each
                // 32-byte block differs even with the same password and salt.
                byte[] blockNumBytes = new byte[saltBytes.Length + 4];
                Array.Copy(saltBytes, blockNumBytes, saltBytes.Length);
                ShiftToInt(blockNumBytes, saltBytes.Length, mapParams["blockNumIndex"]);
                int iteratorCount = mapParams["iteratorCount"];
                for (int index = 0; index < iteratorCount; index++)
                {
                    // Each round hashes the previous round's output and XORs it into this block,
                    // the PBKDF2 chaining; 10000 iterations mean 10000 HMAC calls per block.
                    blockNumBytes = mac.ComputeHash(blockNumBytes);
                    Xor(destBytes, offset, blockNumBytes, hashSize);
                }       
            }
        }

        /// <summary>
        /// Derives the key.
        /// </summary>
        /// <returns>The key.</returns>
        /// <param name="passwords">Passwords.</param>
        /// <param name="salts">Salts.</param>
        /// <param name="iteratorCount">Iterator count.</param>
        /// <param name="length">Length.</param>
        public static byte[] DeriveKey(byte[] passwords, byte[] salts, int iteratorCount, int length)
        {
            // An empty password, null salt, non-positive length or zero iteration count returns an
            // empty array; an empty salt is allowed.
            if (passwords == null || passwords.Length == 0)
            {
                return new byte[0];
            }

            if (salts == null)
            {
                return new byte[0];
            }

            if (length <= 0 || iteratorCount == 0)
            {
                return new byte[0];
            }

            HMACSHA256 mac = new HMACSHA256();
            // The password bytes become the HMAC key, so every block uses the same keyed MAC.
            mac.Key = passwords;
            if (mac.HashSize == 0)
            {
                return new byte[0];
            }
            int size = MAC_SIZE;
            // Rounds the length up to whole 32-byte blocks: HASH_SIZE 128 gives (128 + 31) / 32 =
            // 4 blocks at offsets 0, 32, 64 and 96, while a length of 40 would give 2.
            int blockCount = (length + size - 1) / size;
            byte[] destBytes = new byte[blockCount * size];
            long offset = 0;
            Dictionary<string, int> mapParams = new Dictionary<string, int>();
            // Block numbers start at 1, not 0, and reach the HMAC input through ForDerive.
            for (int blockNumIndex = 1; blockNumIndex <= blockCount; blockNumIndex++)
            {
                // The dictionary is refilled for each block, so ForDerive sees only this block's
                // number and the shared iteration count.
                mapParams.Clear();
                mapParams["iteratorCount"] = iteratorCount;
                mapParams["blockNumIndex"] = blockNumIndex;
                ForDerive(mac, destBytes, (int)offset, salts, mapParams);
                offset += size;
            }

            // When the length is not a multiple of 32, the surplus of the last block is cut off:
            // 40 requested bytes keep 40 of 64, while 128 bytes are returned uncut.
            if (length % size != 0)
            {
                byte[] newBytes = new byte[length];
                Array.Copy(destBytes, newBytes, length);
                return newBytes;
            }
            return destBytes;
        }

        /// <summary>
        /// Gets the aes cbc key.
        /// </summary>
        /// <returns>The aes cbc key.</returns>
        public static string GetAesCbcKey()
        {
            string result = string.Empty;
            // TryGetValue makes unloaded work keys return an empty string instead of throwing; an
            // absent AES_KEY entry or any failed decryption also gives empty.
            KEYS_CACHE.TryGetValue(KEY_JSON_KEYS, out string jsonValue);
            if (jsonValue == null)
            {
                return result;
            }
            try
            {
                JObject jsonObject = JObject.Parse(jsonValue);
                if (jsonObject[AES_KEY] == null)
                {
                    return result;
                }
                // AES_KEY is read as an array of hex ciphertexts; each is decrypted under the one
                // new root key derived below and the UTF-8 texts are joined in array order with no
                // separator.
                List<JToken> keylist = jsonObject[AES_KEY].ToList();
                byte[] aeskey = GetNewRootKey();
                StringBuilder aesSb = new StringBuilder();
                foreach (var key in keylist)
                {
                    byte[] resultAesKey = AesCbcDecrypt(HexStringToBytes(key.ToString()), aeskey);
                    aesSb.Append(UTF8.GetString(resultAesKey));
                }
                result = aesSb.ToString();
            }
            catch (Exception e)
            {
                SystemLogHelper.WriteErrorInfo(e.Message);
            }
            return result;
        }


        /// <summary>
        /// AESs the cbc encrypt.
        /// </summary>
        /// <returns>The cbc encrypt.</returns>
        /// <param name="input">Input.</param>
        /// <param name="key">Key.</param>
        private static byte[] AesCbcEncrypt(byte[] input, byte[] key)
        {
            byte[] realKey = new byte[AES_KEY_SIZE];
            byte[] iv = new byte[AES_KEY_SIZE];
            // The key is cut or zero-padded to 16 bytes, so only the first 16 of the 128-byte
            // derived key are used, giving AES-128.
            Array.Copy(key, realKey, Math.Min(key.Length, AES_KEY_SIZE));
            // A fresh random IV per call; it is stored in front of the ciphertext so AesCbcDecrypt
            // can recover it.
            RandomNumberGenerator.Create().GetBytes(iv);
            var crypto = new RijndaelManaged()
            {
                Key = realKey,
                IV = iv,
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7
            };
            // PKCS7 always adds 1 to 16 padding bytes: a 5-byte input gives 16 bytes of ciphertext
            // and a 16-byte input gives 32.
            var result = crypto.CreateEncryptor().TransformFinalBlock(input, 0, input.Length);
            // Output layout is IV (16 bytes) then ciphertext, e.g. 16 + 16 = 32 bytes, or 64 hex
            // characters once stored.
            byte[] resultEncryptKey = new Byte[iv.Length + result.Length];
            Array.Copy(iv, resultEncryptKey, iv.Length);
            Array.Copy(result, 0, resultEncryptKey, iv.Length, result.Length);
            return resultEncryptKey;
        }

        /// <summary>
        /// AESs the cbc decrypt.
        /// </summary>
        /// <returns>The cbc decrypt.</returns>
        /// <param name="input">Input.</param>
        /// <param name="key">Key.</param>
        private static byte[] AesCbcDecrypt(byte[] input, byte[] key)
        {
            byte[] realKey = new byte[AES_KEY_SIZE];
            byte[] iv = new byte[AES_KEY_SIZE];
            // Key handling matches AesCbcEncrypt, so both must keep the same 16-byte truncation.
            Array.Copy(key, realKey, Math.Min(key.Length, AES_KEY_SIZE));
            // Inputs shorter than 16 bytes make this copy throw; callers log it in their catch
            // blocks.
            Array.Copy(input, iv, AES_KEY_SIZE);
            Rijndael crypto = new RijndaelManaged()
            {
                Key = realKey,
                IV = iv,
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7
            };
            // Decrypts only the bytes after the IV; a wrong key or corrupt data usually fails the
            // PKCS7 padding check and throws.
            return crypto.CreateDecryptor().TransformFinalBlock(input, AES_KEY_SIZE, input.Length - AES_KEY_SIZE);
        }

        /// <summary>
        /// Bytes to hex string.
        /// </summary>
        /// <returns>The to hex string.</returns>
        /// <param name="bytes">Bytes.</param>
        private static string BytesToHexString(byte[] bytes)
        {
            // Null gives an empty string, as does an empty array through the loop below.
            if (bytes == null) {
                return "";
            }
            string hexString = "0123456789abcdef";
            int charThreshold = 0xf;
            StringBuilder resultBuilder = new StringBuilder(bytes.Length * 2);
            foreach (byte byteItem in bytes)
            {
                // Shift binds tighter than &, so this is (byteItem >> 4) & 0xf, the high nibble;
                // 0x3C gives '3' then 'c'.
                int offset = charThreshold & byteItem >> 4;
                resultBuilder.Append(hexString.ElementAt(offset));
                offset = charThreshold & byteItem;
                resultBuilder.Append(hexString.ElementAt(offset));
            }
            return resultBuilder.ToString();
        }

        /// <summary>
        /// Hex strings to bytes.
        /// </summary>
        /// <returns>The  string to bytes.</returns>
        /// <param name="content">Content.</param>
        private static byte[] HexStringToBytes(string content)
        {
            if (content == null) {
                return new byte[0];
            }
            int length = content.Length;
            // Two characters per byte; an odd-length string makes the last ElementAt read past the
            // end and throw.
            byte[] destBytes = new byte[length / 2];
            for (int index = 0; index < length; index += 2)
            {
                // For "3C", (3 << 4) | 12 gives 0x3C.
                destBytes[index / 2] = (byte)((HexCharToInt(content.ElementAt(index)) << 4) | HexCharToInt(content.ElementAt(index + 1)));
            }
            return destBytes;
        }

        /// <summary>
        /// Hexs the char to int.
        /// </summary>
        /// <returns>The char to int.</returns>
        /// <param name="hexChar">Hex character.</param>
        private static int HexCharToInt(char hexChar)
        {
            char zeroNum = '0';
            // Case-insensitive; any non-hex character counts as 0, so "zz" parses to 0x00 without
            // error.
            if (hexChar >= zeroNum && hexChar <= '9')
            {
                return hexChar - zeroNum;
            }
            if (hexChar >= 'A' && hexChar <= 'F')
            {
                return hexChar - 'A' + 10;
            }
            if (hexChar >= 'a' && hexChar <= 'f')
            {
                return hexChar - 'a' + 10;
            }
            return 0;
        }

        /// <summary>
        /// Randoms the hex string.
        /// </summary>
        /// <returns>The hex string.</returns>
        /// <param name="length">Length.</param>
        private static string RandomHexString(int length)
        {
            byte[] builder = new byte[length];
            RandomNumberGenerator.Create().GetBytes(builder);
            // Each random byte becomes two hex characters, so the string is twice length long: 13
            // gives 26.
            return BytesToHexString(builder);
        }
    }
}
