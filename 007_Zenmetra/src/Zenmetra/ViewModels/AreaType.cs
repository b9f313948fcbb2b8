/*
 * Nine members named in Chinese; declaration order gives them values 0 to 8.
 */
namespace Zenmetra.ViewModels
{

    public enum AreaType
    {
        江浙沪, 华东, 华北, 华中, 华南, 东北, 西北, 西南, 港澳台
    };

}
