using Zenmetra.Controls;
using Zenmetra.ViewModels;
using Zenmetra.Models;
using Zenmetra.Common.Models;

namespace Zenmetra.Views
{
	public partial class ListFilterAdd : BaseWindow
	{

	}
}
