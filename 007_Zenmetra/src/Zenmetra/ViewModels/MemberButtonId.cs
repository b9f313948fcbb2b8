/*
 * Six member-area button identifiers declared on one line, valued 0 to 5.
 */
namespace Zenmetra.ViewModels
{
    public enum MemberButtonId
    {
        AddCustomerGroup, LevelManagement, SMSFrequencySetting, SendMemberSms, CustomerQuery,AnalyseBuyer
    }
}
