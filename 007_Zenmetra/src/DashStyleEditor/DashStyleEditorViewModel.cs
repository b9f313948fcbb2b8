/*
 * Backs a dialog for editing a line's weight and dash style. LoadDashStyles fills the list of
 * choices and copies the weight and style of a LineItem target into bindable properties.
 * SaveCommandExecute writes them back to that target and closes the window with a true result.
 * Both steps act only when the target is a LineItem; any other target is left untouched.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Utility;
using Zenmetra.Helper;
using Zenmetra.ViewModels;
using System.ComponentModel.Design;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using Printing.Lines;


namespace DashStyleEditor
{
    class DashStyleEditorViewModel : ZenmetraViewModel
    {
		private object _owner;

		private object _target;

		private float _weight;

		private ObservableCollection<CodeNameListItem> _dashStyles;

		/// <summary>
		/// Holds the line's style cast to int on load; on save, GetEnunDashStyle turns it back into
		/// a style.
		/// </summary>
		private int _selectDashStyle;

		public float Weight
		{
			get
			{
				return this._weight;
			}
			set
			{
				if (this._weight != value)
				{
					this._weight = value;
					this.RaisePropertyChanged("Weight");
				}
			}
		}

		public ObservableCollection<CodeNameListItem> DashStyles
		{
			get
			{
				return this._dashStyles;
			}
			set
			{
				if (this._dashStyles != value)
				{
					this._dashStyles = value;
					this.RaisePropertyChanged("DashStyles");
				}
			}
		}

		public int SelectDashStyle
		{
			get
			{
				return this._selectDashStyle;
			}
			set
			{
				if (this._selectDashStyle != value)
				{
					this._selectDashStyle = value;
					this.RaisePropertyChanged("SelectDashStyle");
				}
			}
		}

		public void LoadDashStyles()
		{
			this.DashStyles = new ObservableCollection<CodeNameListItem>();
			this.DashStyles.Add(new CodeNameListItem("实线", "Solid"));
			this.DashStyles.Add(new CodeNameListItem("实点", "Dot"));
			this.DashStyles.Add(new CodeNameListItem("典线", "Dash"));
			if (this._target is LineItem)
			{
				LineItem lineItem = this._target as LineItem;
				this.Weight = lineItem.Weight;
				this.SelectDashStyle = (int)lineItem.Style;
			}
		}

		protected override void SaveCommandExecute(Window win)
		{
			if (this._target is LineItem)
			{
				LineItem lineItem = this._target as LineItem;
				lineItem.Weight = this.Weight;
				lineItem.Style = KDPrintTemplate.GetEnunDashStyle(this.SelectDashStyle);
			}
			// A true DialogResult tells the code that showed the dialog that the edit was saved.
			win.DialogResult = true;
			win.Close();
		}
    }
}
