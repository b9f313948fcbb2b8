using Zenmetra.Controls;
using Zenmetra.ViewModels;
using Zenmetra.Models;
using Zenmetra.Common.Models;

namespace Zenmetra.Views
{
	public partial class ListFilterAdd : BaseWindow
	{
		/// <summary>
		/// Nothing in this window reads the filter yet; its page and save step are missing.
		/// </summary>
		public ListFilterAdd(ListFilterInfo listFilterInfo)
		{
			InitializeComponent();
		}
	}
}
