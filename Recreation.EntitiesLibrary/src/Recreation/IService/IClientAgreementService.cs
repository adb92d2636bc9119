/*
 * Stores the client agreement record and each user's improvement-programme choice. Each is kept in
 * its own table, which the two Create methods set up.
 */
using Recreation.EntitiesLibrary.Setting;

namespace Recreation.IService
{
    /// <summary>
    /// ClientAgreementService 的接口
    /// </summary>
    public interface IClientAgreementService
    {
        ClientAgreementEntity GetInfo();

        int UpdateInfo(ClientAgreementEntity entity);

        void CreateTableForClientArgeement();

        bool ClientImprovementResult(string userId);

        void SignClientImprovement(string userId, bool isAgree);

        void CreateTableForClientImprovement();
    }
}
