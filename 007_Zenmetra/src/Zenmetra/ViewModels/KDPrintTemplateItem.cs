/*
 * Adds name, ucode and Label text to the shared text styling.
 */
namespace Zenmetra.ViewModels
{
    public class KDPrintTemplateItem : FieldLabelBase
    {
        public string name { get; set; }

        public string ucode { get; set; }

        public string Label
        {
            get; set;
        }
    }
}
