/*
 * Checks a file's digital signature through one native call, passing a fixed signer name and
 * certificate thumbprint; Current exposes one shared instance and the native result is returned
 * unchanged.
 */
namespace Recreation.CommonLibrary.SDK
{
    public class MemoSpaceSecUtils
    {
        private const string GALVORIO_SIGN = "Galvorio Technologies Co., Ltd.";
        private const string GALVORIO_THUMB = "81ce9e2ee1be47486be66454e07497c74d872c4baf5dd219d7509167f0a415fc";

        public static MemoSpaceSecUtils Current { get; } = new MemoSpaceSecUtils();

        public bool ValidDigitalSignFile(string fullName)
        {
            return DllMemoSpaceSecUtilsImportCore.ValidDigitalSignFile(fullName, GALVORIO_SIGN, GALVORIO_THUMB);
        }
    }
}
