/*
 * Fixes the field order and the inline buffer sizes so one AES request, with its key, IV, data,
 * output, GCM tag and lengths, can be marshaled to native code as a single block.
 */
using System;
using System.Runtime.InteropServices;

namespace Recreation.CommonLibrary.SDK
{
    /// <summary>
    /// Create input and output as 1024-byte arrays and tag as a 16-byte array, because embedded
    /// arrays shorter than SizeConst cannot be marshaled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct AesCipher
    {
        /**< AES密钥 */
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string key;
        /**< 向量 */
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string iv;

        /**< 输入数据，加密时为明文，解密时为密文 */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
        public Byte[] input;

        /**< 输出数据，加密时为密文，解密时为明文 */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
        public Byte[] output;
        /**< GCM tag */
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public Byte[] tag;
        /**< 数据长度 */
        public int dataLen;
        /**< 输出长度 */
        public int outLen;
        /**< true: 加密，false: 解密 */
        public int task;
    }
}
