namespace MemoSpace.ViewModels.Agreement
{
    public class PrivacyAgreementWindowViewModel
    {
        public PrivacyAgreementWindowViewModel(bool isAppAgreement)
        {
        }
    }
}
