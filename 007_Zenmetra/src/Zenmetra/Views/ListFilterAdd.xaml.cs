/*
 * Builds a filter-editing view model from the passed filter info, makes it the window's binding
 * source, then has it load the edited filter.
 */
using Zenmetra.Controls;
using Zenmetra.ViewModels;
using Zenmetra.Models;
using Zenmetra.Common.Models;

namespace Zenmetra.Views
{
	public partial class ListFilterAdd : BaseWindow
	{
		public ListFilterAdd(ListFilterInfo listFilterInfo)
		{
			InitializeComponent();
			var viewModel = new Zenmetra.ListFilterEditing.ListFilterEditViewModel(listFilterInfo);
			DataContext = viewModel;
			viewModel.LoadEditedFilter();
		}
	}
}
