/*
 * Sends a user's privacy-agreement requests to the privacy service. Each of the three calls
 * serialises its request object to JSON and posts it to the same user agreement endpoint, and only
 * the action name passed beside it tells the operations apart. Every call returns the parsed
 * response, or null after logging the exception when the request or parsing fails. One lazily
 * created instance is shared through Instance, and the class keeps no other state.
 */
using Recreation.CommonLibrary;
using Recreation.CommonLibrary.Infrastructure;
using Recreation.CommonLibrary.Model;
using System;
using System.Threading.Tasks;

namespace Recreation.ServiceClientLibrary
{
    public class PrivacyService
    {
        #region 单一实例
        private static PrivacyService _instance;
        /// <summary>
        /// Creates the shared instance on the first read and returns that same object on every
        /// later read.
        /// </summary>
        public static PrivacyService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PrivacyService();
                }
                return _instance;
            }
        }
        #endregion
        /// <summary>
        /// 签署授权业务
        /// </summary>
        public SignAgreementResponse PostSignAgreement(SignAgreementRequest signRequest)
        {
            SignAgreementResponse result = null;
            try
            {
                // The base address comes from HttpHelper.ReturnPrivacyUrl, so sign, query and
                // revoke all append the same path; only the action name differs.
                result = HttpHelper.HttpPrivacyPostRequestAsync<SignAgreementResponse>(HttpHelper.ReturnPrivacyUrl() + "agreementservice/user", "as.user.sign", StringHelper.ToJSON(signRequest));
            }
            catch (Exception ee)
            {
                SystemLogHelper.WriteErrorInfo("post signagreement exception:"+ee.ToString());

            }
            // Null means the call failed, so callers must check it before reading any field.
            return result;
        }
        /// <summary>
        ///用户隐私声明授权查询
        /// </summary>
        public QueryAgreementResponse PostQueryAgreement(QueryAgreementRequest queryRequest)
        {
            QueryAgreementResponse result = null;
            try
            {
                result = HttpHelper.HttpPrivacyPostRequestAsync<QueryAgreementResponse>(HttpHelper.ReturnPrivacyUrl() + "agreementservice/user", "as.user.query", StringHelper.ToJSON(queryRequest));
            }
            catch (Exception ee)
            {
                SystemLogHelper.WriteErrorInfo("post query agreement exception:" + ee.ToString());
            }
            return result;
        }
        /// <summary>
        /// 用户撤回一切授权
        /// </summary>
        public async Task<SignAgreementResponse> PostWithdrawalAgreement(WithdrawalAgreementRequest  widthdrawalRequest)
        {
            SignAgreementResponse result = null;
            try
            {
                // No await is used, so the whole request runs on the caller's thread before the
                // already finished task is returned; revoke-all reuses the sign response type.
                result = HttpHelper.HttpPrivacyPostRequestAsync<SignAgreementResponse>(HttpHelper.ReturnPrivacyUrl() + "agreementservice/user", "as.user.revokeAll", StringHelper.ToJSON(widthdrawalRequest));
            }
            catch (Exception ee)
            {
                SystemLogHelper.WriteErrorInfo("post with draw alagreement exception:" + ee.ToString());
            }
            return result;
        }
    }
}
