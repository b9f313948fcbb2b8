/*
 * Lets users lay out a bill by choosing labels and grid columns through three popups and by adding
 * an image to the footer. BrowseForLabelImage takes a command string: "Header", "Content" and
 * "Footer" toggle the matching popup, and "FF:IMG" picks an image file and places it in the
 * footer. HandlePopupAction applies a popup's choices. Header check boxes add or remove labels on
 * DesignerHeader, product check boxes show or hide GcContent columns, and footer choices go to
 * BuildFooterLabels.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Zenmetra.Controls;
using Zenmetra.ViewModels;


namespace App.Selection
{
    internal partial class BillSettingsViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Stores the caption as given; the image branch below passes the chosen file path.
        /// </summary>
        public void SetFooterCaption(string c)
        {
            footerCaption = c;
        }

        #region Methods
        /// <summary>
        /// 打开弹出导入选择框，使用图片的路径导入图片
        /// </summary>
        /// <param name="c">控件类型</param>
        private void BrowseForLabelImage(string c)
        {
            OpenFileDialog d;
            FieldItem e;

            string g = c;
            // A null command does nothing, and so does any string matching none of the branches.
            if (g == null)
                return;
            if (g.Equals("Header"))
            {
                // Toggles rather than sets, so sending the same command twice opens and then
                // closes the popup.
                HeaderPopupIsOpen = !HeaderPopupIsOpen;
            }
            else if (g.Equals("Content"))
            {
                ContentPopupIsOpen = !ContentPopupIsOpen;
            }
            else if (g.Equals("Footer"))
            {
                FooterPopupIsOpen = !FooterPopupIsOpen;
            }
            else if (g.Equals("FF:IMG"))
            {
                d = new OpenFileDialog();    //打开本地文件夹  
                d.Filter = "图片文件（*.jpg; *.png; *.gif)|*.jpg;*.png;*.gif" + "|全部文件|*.*";
                // FilterIndex is 1-based, so 2 preselects the all-files filter rather than the
                // image filter.
                d.FilterIndex = 2;
                d.RestoreDirectory = true;
                var flag = d.ShowDialog();
                // ShowDialog returns a nullable bool, so a cancelled or closed dialog exits here
                // before the footer caption or any item changes.
                if (flag != true)
                    return;
                SetFooterCaption(d.FileName);
                e = new FieldItem();
                SetFieldCaption(e, LookupString(61008));
                SetFieldImagePath(e, d.FileName);
                SetFieldIsDrawing(e, true);
                // A newly added image item starts at the origin with a 74 by 90 rectangle.
                SetPrintItemRect(e, new Rectangle(0, 0, 74, 90));
                // If the footer already holds a matching item, that item is reused and gets only
                // the new path and drawing flag, keeping its own rectangle; the freshly built item
                // is then dropped.
                if (DesignerFooter.LabelItems.FirstOrDefault(FieldItemMatches) != null)
                {
                    e = (FieldItem)DesignerFooter.LabelItems.FirstOrDefault(FieldItemMatchesAlt);
                    SetFieldImagePath(e, d.FileName);
                    SetFieldIsDrawing(e, true);
                }
                else
                {
                    DesignerFooter.LabelItems.Add(e);
                }
                // Repaints only the item's rectangle, passed through InflateRectangle with 1 and
                // 1, instead of the whole footer.
                InvalidateControlRect(DesignerFooter, InflateRectangle(GetPrintItemRect(e), 1, 1));
            }
        }

        private void HandlePopupAction(string c)
        {
            string d = c;
            if (d == null)
                return;
            if (d.Equals("Header"))
            {
                RebuildHeaderLabels();
            }
            else if (d.Equals("Content"))
            {
                RebuildGridColumns();
            }
            else if (d.Equals("Footer"))
            {
                BuildFooterLabels();
            }
        }

        /// <summary>
        /// Builds a 150 by 20 fixed-height label for each RecInfo entry, captioned with that
        /// entry's check box content, but only uses it when the box is checked and no matching
        /// header label exists yet.
        /// </summary>
        private void RebuildHeaderLabels()
        {
            bool flag = false;
            foreach (var j in RecInfo)
            {
                CheckBoxCapture capture = new CheckBoxCapture();
                capture.Item = j;
                FieldItem k = new FieldItem();
                SetPrintItemFixHeight(k, true);
                SetFieldCaption(k, TradeManagement.TradeListViewModel.GetCheckBoxContent(capture.Item));
                SetPrintItemRect(k, new Rectangle(0, 0, 150, 20));

                if (!GetCheckBoxIsChecked(capture.Item))
                {
                    // An unchecked box removes every header label with that caption.
                    if (DeleteItem(DesignerHeader, (string)TradeManagement.TradeListViewModel.GetCheckBoxContent(capture.Item)))
                        flag = true;
                }
                else if (DesignerHeader.LabelItems.FirstOrDefault(capture.Matches) == null)
                {
                    DesignerHeader.LabelItems.Add(k);
                    // An added label repaints only its own area.
                    InvalidateControlRect(DesignerHeader, InflateRectangle(GetPrintItemRect(k), 1, 1));
                }
            }
            HeaderPopupIsOpen = false;
            // Removed labels have no rectangle left to repaint, so the whole header is repainted
            // once, after the loop, if anything was deleted.
            if (flag)
                InvalidateControl(DesignerHeader);
        }

        /// <summary>
        /// Returns true if at least one label had the given caption; all matching labels are
        /// removed, duplicates included. An empty list returns false.
        /// </summary>
        public bool DeleteItem(DesignerControl designerControl, string caption)
        {
            List<PrintItem> q;
            bool isDel = false;
            int num;

            q = designerControl.LabelItems;
            num = q.Count - 1;

            // Walks from the end so that Remove does not shift items the loop has not yet visited.
            while (num >= 0)
            {
                FieldItem d = q[num] as FieldItem;
                if (GetFieldCaption(d) == caption)
                {
                    q.Remove(d);
                    isDel = true;
                }
                num--;
            }

            return isDel;
        }


        /// <summary>
        /// A product check box's tag names the column it controls, and the column is shown exactly
        /// when the box is checked. Tags outside the listed names leave every column unchanged.
        /// </summary>
        private void RebuildGridColumns()
        {
            foreach (var t in ProductInfo)
            {
                GridColumn g = null;
                string title = (string)GetCheckBoxTag(t);

                switch (title)
                {
                    case "SPSL":
                        g = GcContent.Columns["SPSL"];
                        break;
                    case "PH":
                        g = GcContent.Columns["PH"];
                        break;
                    case "DMSL":
                        g = GcContent.Columns["DMSL"];
                        break;
                    case "DJ":
                        g = GcContent.Columns["DJ"];
                        break;
                    case "SPJJ":
                        g = GcContent.Columns["SPJJ"];
                        break;
                    case "DJHDFS":
                        g = GcContent.Columns["DJHDFS"];
                        break;
                    case "QDZK":
                        g = GcContent.Columns["QDZK"];
                        break;
                    case "MJZBBL":
                        g = GcContent.Columns["MJZBBL"];
                        break;
                    case "SPJG":
                        g = GcContent.Columns["SPJG"];
                        break;
                    case "ZKSPJG":
                        g = GcContent.Columns["ZKSPJG"];
                        break;
                    default:
                        g = null;
                        break;
                }

                if (g != null)
                {
                    SetColumnVisible(g, GetCheckBoxIsChecked(t));
                }
            }

            ContentPopupIsOpen = false;
        }

        private void UpdateProductFlags(CheckEdit c)
        {
            bool? d = c.IsChecked;

            if (TradeManagement.TradeListViewModel.GetElementTag(c).ToString() == "DMSL")
            {
                // Only an explicit false clears SPJG and ZKSPJG; a null state leaves them as they
                // are. Checking DMSL again does not restore them.
                if (d.HasValue && !d.Value)
                {
                    SetCheckBoxChecked(ProductInfo, "SPJG", false);
                    SetCheckBoxChecked(ProductInfo, "ZKSPJG", false);
                }
            }
        }
        #endregion

    }
}
