/*
 * Holder of the first piece of KeyStore's root key. The key pieces are secret material of the
 * product and are not part of this source: none is provided here, so KeyStore finds no root key
 * and the log upload that needs it stops at its own "key failed" path.
 */
namespace Recreation.CustomControlLibrary.Core
{
    public class RootKeyFirstConstants
    {
        public static string GetFirstRoot()
        {
            return string.Empty;
        }

        public static string GetFirstNewRoot()
        {
            return string.Empty;
        }
    }
}
