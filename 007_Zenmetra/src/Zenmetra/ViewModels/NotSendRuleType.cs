/*
 * Two rule kinds, valued 0 and 1, declared on one line.
 */
namespace Zenmetra.ViewModels
{
    public enum NotSendRuleType { NotSendSameMobiles , NotSendSameWW }
}
