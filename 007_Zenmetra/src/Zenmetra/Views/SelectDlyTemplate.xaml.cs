using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using Zenmetra.Controls;
using Zenmetra.Utility;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// Picks system waybill templates to import. The choices are the system template files that
    /// PrintTemplateViewModel.ImportTemplate reads (prefix + name + extension in
    /// SysConfig.TemplateFilePath); OK adds the picked names to the caller's list for that type.
    /// </summary>
    public partial class SelectDlyTemplate : BaseWindow
    {
        private readonly ObservableCollection<string> list;

        public MdType MdType { get; private set; }

        public SelectDlyTemplate(MdType mdType, ObservableCollection<string> list)
        {
            InitializeComponent();
            MdType = mdType;
            this.list = list;
            string prefix = Resources2.ResourceLookup.GetString2(23408);
            string extension = Resources2.ResourceLookup.GetString2(42100);
            if (Directory.Exists(SysConfig.TemplateFilePath))
            {
                lstTemplates.ItemsSource = Directory.GetFiles(SysConfig.TemplateFilePath, prefix + "*" + extension)
                    .Select(f => Path.GetFileName(f))
                    .Select(f => f.Substring(prefix.Length, f.Length - prefix.Length - extension.Length))
                    .ToList();
            }
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            foreach (string name in lstTemplates.SelectedItems)
            {
                if (!list.Contains(name))
                    list.Add(name);
            }
            Close();
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
