/*
 * Backs a dialog that collects a new template name, checks it and sets the window's dialog result.
 * The bound TemplateName property notifies listeners only when its value actually changes.
 * SaveCommandExecute rejects a name that is empty or matches a pattern read from resources,
 * appends a suffix read from resources, and accepts only if no template with the resulting name
 * exists. The static helpers are thin wrappers: they cast their object arguments to string and
 * pass them on to the resource lookup, Regex, the message box helper or the template helper.
 */
using System.Text.RegularExpressions;
using Zenmetra.Helper;

namespace Zenmetra.ViewModels
{
    public class AddCNTemplateViewModel : ZenmetraViewModel
    {
        private string templateName;
        public string TemplateName
        {
            get 
            {
                return templateName; 
            }
            set 
            {
                // Comparing first means that assigning the same text again raises no notification.
                if (this.templateName != value)
                {
                    this.templateName = value;
                    // The property name sent to listeners comes from a resource entry rather than
                    // a literal, so bindings depend on that entry's text.
                    this.RaisePropertyChanged((string)LookupResource(193216));
                }
            }
        }

        public AddCNTemplateViewModel()
        {
            // Warmup runs on every construction, before any other member of the instance is used.
            RunInitialization();
        }

        protected override void SaveCommandExecute(System.Windows.Window win)
        {
            // flag is true only for a non-empty name that does not match the pattern. For example,
            // an empty name makes IsEmpty true, so the message is shown and the dialog closes with
            // false.
            bool flag = !IsEmpty(this.TemplateName) && !MatchesPattern(this.TemplateName, LookupResource(140316));
            if (!flag)
            {
                ShowMessageBox(LookupResource(140344));
                win.DialogResult = new bool?(false);
                return;
            }
            // The suffix goes through the setter, so listeners see the changed name. The property
            // keeps that suffixed value even when the existence check below fails.
            this.TemplateName = (string)ConcatStrings(this.TemplateName, LookupResource(42286));
            bool flag2 = !TemplateExists(this.TemplateName);
            if (flag2)
            {
                win.DialogResult = new bool?(true);
                return;
            }
            // The format string receives the suffixed name, which is the name that was actually
            // checked.
            ShowMessageBox(FormatString(LookupResource(193244), this.TemplateName));
            win.DialogResult = new bool?(false);
        }

        internal static object LookupResource(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }

        internal static bool IsEmpty(object text)
        {
            return string.IsNullOrEmpty((string)text);
        }

        internal static bool MatchesPattern(object text, object pattern)
        {
            return Regex.IsMatch((string)text, (string)pattern);
        }

        internal static System.Windows.MessageBoxResult ShowMessageBox(object message)
        {
            return Dialogs.MessageBoxHelper.ShowMessage(message);
        }

        internal static object ConcatStrings(object first, object second)
        {
            return string.Concat((string)first, (string)second);
        }

        internal static bool TemplateExists(object name)
        {
            return CNTemplateHelper.ContainsTemplate((string)name);
        }

        internal static object FormatString(object format, object arg)
        {
            return string.Format((string)format, arg);
        }

        internal static void RunInitialization()
        {
            Startup.Initializer.Warmup();
        }
    }
}
