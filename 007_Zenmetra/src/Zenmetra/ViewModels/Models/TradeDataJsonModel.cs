/*
 * Holds one string tag, bound by its property name because no attribute renames it.
 */
namespace Zenmetra.ViewModels.Models
{
    public class TradeDataJsonModel
    {
        public string MogujieItemTypeTag { get; set; } //蘑菇街宝贝类型标签
    }
}
