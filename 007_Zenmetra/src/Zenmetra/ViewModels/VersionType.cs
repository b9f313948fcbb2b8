/*
 * Version kinds valued 0 (Unknown) to 4 (Professional); Unknown is the default.
 */
namespace Zenmetra.ViewModels
{
    public enum VersionType {  Unknown,Trial, Free, Starter, Professional }
}
