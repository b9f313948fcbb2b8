/*
 * Three modes, Print, Preview and Edit, with implicit values 0 to 2.
 */
namespace Zenmetra.ViewModels
{
    public enum CnWorkType
    {
        Print,
        Preview,
        Edit,
    }

    

}
