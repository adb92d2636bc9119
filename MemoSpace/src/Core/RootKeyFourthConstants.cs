/*
 * Holder of the fourth piece of KeyStore's root key. The key pieces are secret material of the
 * product and are not part of this source: none is provided here, so KeyStore is not initialised
 * and LogUploader stops at its "get hiview key failed" path.
 */
namespace MemoSpace.Core
{
    public class RootKeyFourthConstants
    {
        public static string GetFourthRootKey()
        {
            return null;
        }

        public static string GetFourthNewRootKey()
        {
            return null;
        }
    }
}
