using System.Windows.Controls;

namespace Zenmetra.Views
{
    // The fields the compiler-generated closure of CreateHotFieldLabel lost.
    public partial class ShipTemplate
    {
        private sealed partial class FieldLabelHolder
        {
            public ShipTemplate Owner;
            public Label label;
        }
    }
}
