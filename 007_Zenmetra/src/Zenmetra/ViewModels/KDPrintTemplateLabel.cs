/*
 * Adds the displayed Text to the shared text styling.
 */
namespace Zenmetra.ViewModels
{
    public class KDPrintTemplateLabel : FieldLabelBase
    {
        public string Text { get; set; }
    }
}
