/*
 * Encrypts and decrypts data with Windows DPAPI by calling crypt32's CryptProtectData and
 * CryptUnprotectData through P/Invoke. The string overloads UTF-8 encode the text (and Base64
 * encode or decode the ciphertext), then pass the work to the byte-array overloads. Those copy
 * each input into unmanaged DATA_BLOB memory, call the native function with UI prompts forbidden,
 * and copy the result into a managed array. They free every buffer in finally blocks. Failures are
 * logged and give null instead of an exception. Random-string helpers sit alongside, and one of
 * them feeds its output straight into Encrypt.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Recreation.CommonLibrary.Infrastructure
{
    /// <summary>
    ///     using dpapi encryt data
    ///     dpapi help class
    /// </summary>
    public class DPAPIHelper
    {
        #region DPAPI

        /// <summary>
        /// Sequential Unicode layout keeps the fields in native order. Both native calls receive
        /// this by reference after InitPrompt sets its size and clears its flags, window and prompt
        /// text.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CRYPTPROTECT_PROMPTSTRUCT
        {
            public int cbSize;
            public int dwPromptFlags;
            public IntPtr hwndApp;
            public string szPrompt;
        }

        /// <summary>
        /// A length and pointer pair for crypt32. For inputs, InitBLOB allocates pbData; for
        /// outputs, the native call fills both fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DATA_BLOB
        {
            public int cbData;
            public IntPtr pbData;
        }

        /// <summary>
        ///     Key type
        /// </summary>
        public enum KeyType
        {
            /// <summary>
            /// Only Encrypt reads this value: MachineKey adds CRYPTPROTECT_LOCAL_MACHINE to the
            /// flags. The numeric values themselves are never passed to the native API.
            /// </summary>
            UserKey = 1,
            MachineKey = 2
        }

        /// <summary>
        ///     DPAPI encrypt
        /// </summary>
        /// <param name="pPlainText">data source</param>
        /// <param name="pCipherText">data cipher</param>
        [DllImport("crypt32.dll", EntryPoint = "CryptProtectData", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool DPAPIEncrypt(
            ref DATA_BLOB pPlainText,
            string szDescription,
            ref DATA_BLOB pEntropy,
            IntPtr pReserved,
            [In] ref CRYPTPROTECT_PROMPTSTRUCT pPrompt,
            int dwFlags,
            ref DATA_BLOB pCipherText
        );

        /// <summary>
        ///     decrypt data
        /// </summary>
        /// <param name="pCipherText">cipher data</param>
        /// <param name="pPlainText">data source</param>
        [DllImport("crypt32.dll", EntryPoint = "CryptUnprotectData", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool DPAPIDecrypt(
            ref DATA_BLOB pCipherText,
            ref string pszDescription,
            ref DATA_BLOB pEntropy,
            IntPtr pReserved,
            [In] ref CRYPTPROTECT_PROMPTSTRUCT pPrompt,
            int dwFlags,
            ref DATA_BLOB pPlainText);

        /// <summary>
        ///     defined flag data
        /// </summary>
        private const int CRYPTPROTECT_UI_FORBIDDEN = 0x1;

        /// <summary>
        ///     defined flag
        /// </summary>
        private const int CRYPTPROTECT_LOCAL_MACHINE = 0x4;

        /// <summary>
        /// Zero handle stored in the prompt's hwndApp, so the prompt has no owner window.
        /// </summary>
        private static IntPtr NullPtr = IntPtr.Zero;

        /// <summary>
        ///     defined key type usrkey
        /// </summary>
        private static KeyType defaultKeyType = KeyType.UserKey;

        /// <summary>
        /// Produces randomNum cryptographic random bytes written as two uppercase hex digits each.
        /// The default of 10 gives 20 characters, and zero or negative counts fall back to 10.
        /// Bytes 0x0A and 0xFF, for example, become "0AFF".
        /// </summary>
        private static string GenerateRandomNumber(int randomNum = 10)
        {
            if (randomNum < 1) randomNum = 10;

            var stringBuilder = new StringBuilder();
            using (var rng = RandomNumberGenerator.Create())
            {
                var randomNumber = new byte[randomNum];
                rng.GetBytes(randomNumber);
                for (var i = 0; i < randomNumber.Length; i++) //以十六进制输出到字符串
                    stringBuilder.Append(randomNumber[i].ToString("X2"));
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        ///     generate random string
        /// </summary>
        public static string RandomBase64String(int length)
        {
            // The result has 4 * ceil(length / 3) characters, so 16 random bytes give 24 Base64
            // characters.
            var key = new byte[length];
            RNGCryptoServiceProvider.Create().GetBytes(key);
            return Convert.ToBase64String(key);
        }

        /// <summary>
        ///     generate user random num as a key
        /// </summary>
        public static string RandomNumberKey()
        {
            // The 20-character hex string is encrypted under user scope with empty entropy and
            // returned as Base64, so Decrypt(string) can recover it.
            return Encrypt(KeyType.UserKey, GenerateRandomNumber());
        }


        private static void InitPrompt(ref CRYPTPROTECT_PROMPTSTRUCT ps)
        {
            // cbSize must equal the structure's own marshalled size for the native call to accept
            // it.
            ps.cbSize = Marshal.SizeOf(typeof(CRYPTPROTECT_PROMPTSTRUCT));
            ps.dwPromptFlags = 0;
            ps.hwndApp = NullPtr;
            ps.szPrompt = null;
        }

        /// <summary>
        ///     data conversion to  DATA_BLOB
        /// </summary>
        private static void InitBLOB(byte[] data, ref DATA_BLOB blob)
        {
            //use Marshal alloc mem
            blob.pbData = Marshal.AllocHGlobal(data.Length);
            if (blob.pbData == IntPtr.Zero)
                SystemLogHelper.WriteErrorInfo("unable to allocate data buffer for blob structure");
            blob.cbData = data.Length;
            // The caller owns the unmanaged copy and must free it; Encrypt and Decrypt do so in
            // their finally blocks.
            Marshal.Copy(data, 0, blob.pbData, data.Length);
        }

        public static string Encrypt(string plainText)
        {
            // Uses UserKey through defaultKeyType, with empty entropy and an empty description.
            return Encrypt(defaultKeyType, plainText, string.Empty);
        }

        public static string Encrypt(KeyType keyType, string plainText)
        {
            return Encrypt(keyType, plainText, string.Empty);
        }

        public static string Encrypt(KeyType keyType, string plainText, string entropy)
        {
            return Encrypt(keyType, plainText, entropy, string.Empty);
        }

        /// <summary>
        /// Null plaintext, entropy or description become empty strings. Decrypt needs the same
        /// entropy string later to recover the text.
        /// </summary>
        public static string Encrypt(KeyType keyType, string plainText, string entropy, string description)
        {
            if (plainText == null) plainText = string.Empty;
            if (entropy == null) entropy = string.Empty;

            //convert to byte
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            var entropyBytes = Encoding.UTF8.GetBytes(entropy);

            if (plainTextBytes == null) plainTextBytes = new byte[0];
            if (entropyBytes == null) entropyBytes = new byte[0];

            if (description == null) description = string.Empty;
            return Convert.ToBase64String(Encrypt(keyType, plainTextBytes, entropyBytes, description));
        }

        public static byte[] Encrypt(KeyType keyType, byte[] plainTextBytes, byte[] entropyBytes, string description)
        {
            //defined var
            var _plainTextBlob = new DATA_BLOB();
            var _cipherTextBlob = new DATA_BLOB();
            var _entropyBlob = new DATA_BLOB();
            var _prompt = new CRYPTPROTECT_PROMPTSTRUCT();
            //init 
            InitPrompt(ref _prompt);
            // Returns the ciphertext bytes, or null after logging if any step throws, because the
            // catch does not rethrow.
            try
            {
                //convert source to structure
                InitBLOB(plainTextBytes, ref _plainTextBlob);
                //convert entropy to structure
                InitBLOB(entropyBytes, ref _entropyBlob);
                //defined flag
                var flags = CRYPTPROTECT_UI_FORBIDDEN;
                // Flags are 0x1 for UserKey and 0x1 | 0x4 = 0x5 for MachineKey.
                if (keyType == KeyType.MachineKey)
                    flags |= CRYPTPROTECT_LOCAL_MACHINE;
                //using dpapi encrypt
                if (!DPAPIEncrypt(ref _plainTextBlob, description, ref _entropyBlob, IntPtr.Zero, ref _prompt, flags,
                    ref _cipherTextBlob))
                    throw new CryptographicException(Marshal.GetLastWin32Error());

                // The native output is copied into a managed array before the finally block
                // releases the native buffer.
                var _cipherTextBytes = new byte[_cipherTextBlob.cbData];
                Marshal.Copy(_cipherTextBlob.pbData, _cipherTextBytes, 0, _cipherTextBlob.cbData);

                return _cipherTextBytes;
            }
            catch (Exception)
            {
                SystemLogHelper.WriteErrorInfo("dpapi cannot encrypt data");
            }
            finally
            {
                // Every blob starts zeroed, so only buffers that were actually allocated are
                // freed. This runs on success and on failure alike, and it includes the ciphertext
                // buffer the native call allocated.
                if (_plainTextBlob.pbData != IntPtr.Zero)
                    Marshal.FreeHGlobal(_plainTextBlob.pbData);
                if (_cipherTextBlob.pbData != IntPtr.Zero)
                    Marshal.FreeHGlobal(_cipherTextBlob.pbData);
                if (_entropyBlob.pbData != IntPtr.Zero)
                    Marshal.FreeHGlobal(_entropyBlob.pbData);
            }

            // Reached only after the catch has logged a failure.
            return null;
        }

        public static string Decrypt(string cipherText)
        {
            // Passes empty entropy and discards the description, so this overload only recovers
            // data encrypted with empty entropy.
            return Decrypt(cipherText, string.Empty, out _);
        }

        public static string Decrypt(string cipherText, out string description)
        {
            return Decrypt(cipherText, string.Empty, out description);
        }

        public static string Decrypt(string cipherText, string entropy, out string description)
        {
            if (entropy == null) entropy = string.Empty;
            // cipherText must be the Base64 text produced by the string Encrypt. The recovered
            // bytes are read back as UTF-8.
            return Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(cipherText),
                Encoding.UTF8.GetBytes(entropy), out description));
        }

        /// <summary>
        /// Mirrors the byte-array Encrypt: it copies the ciphertext and entropy into unmanaged
        /// blobs, calls CryptUnprotectData with only UI_FORBIDDEN, and returns a managed copy of
        /// the plaintext, or null on failure. Because no KeyType is taken, the caller supplies no
        /// scope here. description receives the text stored at encryption and stays empty if
        /// decryption fails.
        /// </summary>
        public static byte[] Decrypt(byte[] cipherTextBytes, byte[] entropyBytes, out string description)
        {
            var _cipherTextBlob = new DATA_BLOB();
            var _plainTextBlob = new DATA_BLOB();
            var _entropyBlob = new DATA_BLOB();
            var _prompt = new CRYPTPROTECT_PROMPTSTRUCT();
            InitPrompt(ref _prompt);
            description = string.Empty;
            try
            {
                // Exceptions while copying the inputs are ignored here, and the native call still
                // receives whatever the blobs hold.
                try
                {
                    //convert source data to structure
                    InitBLOB(cipherTextBytes, ref _cipherTextBlob);
                    //convert entropy to structure
                    InitBLOB(entropyBytes, ref _entropyBlob);
                }
                catch (Exception)
                {
                }

                //defined flag
                var flags = CRYPTPROTECT_UI_FORBIDDEN;
                //using dpapi decrypt data 
                if (!DPAPIDecrypt(
                    ref _cipherTextBlob,
                    ref description,
                    ref _entropyBlob,
                    IntPtr.Zero,
                    ref _prompt,
                    flags,
                    ref _plainTextBlob))
                    throw new CryptographicException(Marshal.GetLastWin32Error());

                // Plaintext is copied out before the finally block frees the native buffer.
                var _plainTextBytes = new byte[_plainTextBlob.cbData];
                Marshal.Copy(_plainTextBlob.pbData, _plainTextBytes, 0, _plainTextBlob.cbData);

                return _plainTextBytes;
            }
            catch (Exception)
            {
                SystemLogHelper.WriteErrorInfo("dpapi cannot decrypt data");
            }
            finally
            {
                // Frees only the buffers that were allocated, both on success and after a failure.
                if (_plainTextBlob.pbData != IntPtr.Zero)
                    Marshal.FreeHGlobal(_plainTextBlob.pbData);
                if (_cipherTextBlob.pbData != IntPtr.Zero)
                    Marshal.FreeHGlobal(_cipherTextBlob.pbData);
                if (_entropyBlob.pbData != IntPtr.Zero)
                    Marshal.FreeHGlobal(_entropyBlob.pbData);
            }

            // Reached only after a logged decryption failure.
            return null;
        }

        #endregion
    }
}
