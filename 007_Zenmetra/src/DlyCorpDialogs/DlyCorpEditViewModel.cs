/*
 * Backs a dialog that either adds or edits a DlyCorpInfo record, where the user edits a separate
 * DlyCorpActivity copy of Name and TBCode. UpdateControlStates sets the title and the checkbox and
 * edit states from the action type and the record. Two commands keep TBCode mirroring Name while
 * the ChkOther box is checked. Saving copies the trimmed values back into DlyCorpInfo, calls the
 * DlyCorp business object's Add or Update, and closes the window with a true result.
 */
using System.Windows;
using DevExpress.Mvvm;
using Resources2;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.ViewModels;

namespace DlyCorpDialogs
{
    class DlyCorpEditViewModel : ZenmetraViewModel
    {
        public DelegateCommand ChkOtherCheckedCommand { get; set; }
        public DelegateCommand TxtNameChangedCommand { get; set; }

        /// <summary>
        /// The action type must be set and DlyCorpActivity created before UpdateControlStates runs,
        /// because that method branches on the type and, when editing, writes into DlyCorpActivity;
        /// both enabled flags start true so that call only switches them off.
        /// </summary>
        public DlyCorpEditViewModel(ActionType actionType, DlyCorpInfo dlyCorpInfo)
        {
            SetActionType(actionType);
            DlyCorpInfo = dlyCorpInfo;
            DlyCorpActivity = new DlyCorpActivity();
            ChkOtherCheckedCommand = new DelegateCommand(OnChkOtherCheckedChanged);
            TxtNameChangedCommand = new DelegateCommand(TxtNameChanged);
            ChkOtherIsEnabled = true;
            TxtTBCodeIsEnabled = true;
            UpdateControlStates();
        }

        private ActionType _actionType;
        public ActionType GetActionType()
        {
            return _actionType;
        }
        public void SetActionType(ActionType actionType)
        {
            _actionType = actionType;
        }

        public DlyCorpInfo DlyCorpInfo { get; set; }
        /// <summary>
        /// Held as object and cast in the getter, so the setter's == compares references and
        /// assigning the same instance raises no notification.
        /// </summary>
        private object _DlyCorpActivity;
        public DlyCorpActivity DlyCorpActivity {
            get
            {
                return (DlyCorpActivity)_DlyCorpActivity;
            }
            set
            {
                if (_DlyCorpActivity == value)
                    return;
                _DlyCorpActivity = value;
                RaisePropertyChanged(() => DlyCorpActivity);
            }
        }

        private bool _IsOfflineTBIsChecked;
        public bool IsOfflineTBIsChecked
        {
            get { return _IsOfflineTBIsChecked; }
            set
            {
                if (_IsOfflineTBIsChecked == value)
                    return;
                _IsOfflineTBIsChecked = value;
                RaisePropertyChanged(() => IsOfflineTBIsChecked);
            }
        }

        private bool _ChkOtherIsEnabled;
        public bool ChkOtherIsEnabled
        {
            get { return _ChkOtherIsEnabled; }
            set
            {
                if (_ChkOtherIsEnabled == value)
                    return;
                _ChkOtherIsEnabled = value;
                RaisePropertyChanged(() => ChkOtherIsEnabled);
            }
        }

        private bool _ChkOtherIsChecked;
        public bool ChkOtherIsChecked
        {
            get { return _ChkOtherIsChecked; }
            set
            {
                if (_ChkOtherIsChecked == value)
                    return;
                _ChkOtherIsChecked = value;
                RaisePropertyChanged(() => ChkOtherIsChecked);
            }
        }

        private bool _TextEditIsReadOnly;
        public bool TextEditIsReadOnly
        {
            get { return _TextEditIsReadOnly; }
            set
            {
                if (_TextEditIsReadOnly == value)
                    return;
                _TextEditIsReadOnly = value;
                RaisePropertyChanged(() => TextEditIsReadOnly);
            }
        }

        private bool _TxtTBCodeIsEnabled;
        public bool TxtTBCodeIsEnabled
        {
            get { return _TxtTBCodeIsEnabled; }
            set
            {
                if (_TxtTBCodeIsEnabled == value)
                    return;
                _TxtTBCodeIsEnabled = value;
                RaisePropertyChanged(() => TxtTBCodeIsEnabled);
            }
        }

        /// <summary>
        /// In edit mode DlyCorpInfo must be non-null. A read-only record makes the text read-only
        /// and locks the checkbox; otherwise equal values, e.g. TBCode "A" and Name "A", start the
        /// checkbox checked with the TBCode box disabled.
        /// </summary>
        public void UpdateControlStates()
        {
            if (GetActionType() == ActionType.Add)
            {
                Title = ResourceLookup.GetString2(282086);
                IsOfflineTBIsChecked = true;
            }
            else
            {
                Title = ResourceLookup.GetString2(282102);
                if (DlyCorpInfo.IsReadOnly)
                {
                    TextEditIsReadOnly = true;
                    ChkOtherIsEnabled = false;
                }
                else if (DlyCorpInfo.TBCode == DlyCorpInfo.Name)
                {
                    ChkOtherIsChecked = true;
                    TxtTBCodeIsEnabled = false;
                }
                IsOfflineTBIsChecked = DlyCorpInfo.IsOfflineTB;
                DlyCorpActivity.TBCode = DlyCorpInfo.TBCode;
                DlyCorpActivity.Name = DlyCorpInfo.Name;
            }

        }
        /// <summary>
        /// 是否与物流公司同名选中
        /// </summary>
        private void OnChkOtherCheckedChanged()
        {
            // Checking copies the current Name into TBCode; unchecking only re-enables the TBCode
            // box and keeps the copied value.
            if (ChkOtherIsChecked)
            {
                DlyCorpActivity.TBCode = DlyCorpActivity.Name;
            }
            if (ChkOtherIsChecked)
                TxtTBCodeIsEnabled = false;
            else
                TxtTBCodeIsEnabled = true;
        }

        /// <summary>
        /// While the checkbox is checked TBCode follows each name edit, so typing "Ab" leaves
        /// TBCode "Ab" too.
        /// </summary>
        private void TxtNameChanged()
        {
            if (ChkOtherIsChecked)
                DlyCorpActivity.TBCode = DlyCorpActivity.Name;

        }

        protected override void SaveCommandExecute(Window w)
        {
            int corpId;
            // Trim is called on both Name and TBCode, so both must be non-null here.
            DlyCorpInfo.Name = DlyCorpActivity.Name.Trim();
            DlyCorpInfo.TBCode = DlyCorpActivity.TBCode.Trim();
            DlyCorpInfo.IsOfflineTB = IsOfflineTBIsChecked;
            var bll = new DlyCorp();

            if (GetActionType() == ActionType.Add)
            {
                // The returned id is stored on DlyCorpInfo so the dialog's caller can read the new
                // record's key.
                corpId = bll.Add(DlyCorpInfo);
                DlyCorpInfo.CorpId = corpId;
            }
            else
                bll.Update(DlyCorpInfo);

            // DialogResult is set before Close so the ShowDialog caller receives true.
            w.DialogResult = true;
            w.Close();
        }

        protected override bool CanSaveCommandExecute(Window w)
        {
            // Save stays disabled until DlyCorpActivity exists and reports its required fields
            // filled.
            return DlyCorpActivity == null ? false : DlyCorpActivity.AreRequiredFieldsFilled();
        }
    }

}
