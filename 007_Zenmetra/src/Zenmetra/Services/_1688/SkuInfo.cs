/*
 * Name/value pair for one SKU attribute, without logic or validation.
 */
namespace Zenmetra.Services._1688
{
    public class SkuInfo
    {
        public string Name
        {
            get;
            set;
        }

        public string value
        {
            get;
            set;
        }
    }
}
