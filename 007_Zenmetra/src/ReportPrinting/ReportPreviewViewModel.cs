/*
 * Drives a report preview window. ShowReport feeds the first table of ReportData into a local
 * report viewer, writes a copy of an XML report definition template with the columns named in
 * SelectedKeys removed, points the viewer at that copy and passes ParameterValue as the
 * txPrintNumber parameter. PrepareReportFile walks the template with FindChild and calls
 * RemoveColumns in a fixed order. The header row records the positions of matched columns in
 * removedColumnIndexes, then the detail row and column definitions drop those same positions. When
 * IsReady is false the viewer is hidden and PrintReport sends the report straight to the printer;
 * otherwise the window is maximized to show the preview.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.IO;

using Zenmetra.Controls;

namespace ReportPrinting
{
  class ReportPreviewViewModel : Zenmetra.ViewModels.ZenmetraViewModel
  {

    object printDocument;

    /// <summary>
    /// Used as a DataTable: ShowReport merges the incoming rows into it and binds it to the report
    /// viewer.
    /// </summary>
    object reportTable;

    /// <summary>
    /// Column positions found in the header row by RemoveColumns, reused for the detail row and
    /// column definitions, and cleared by PrepareReportFile once all three are trimmed.
    /// </summary>
    List<int> removedColumnIndexes;

    Visibility msgInfoVisibility;

    Visibility reportViewerVisibility;

    object msgInfo;

    object reportViewer;

    object window;

    bool isReady;

    global::System.Data.DataSet reportData;

    string parameterValue;

    List<string> selectedKeys;

    global::Zenmetra.ViewModels.LoginInfo currentLogin;

    /// <summary>
    /// When false, ShowReport prints without showing the preview. Like the other plain properties
    /// here, setting it raises no change notification.
    /// </summary>
    public bool IsReady
    {

      get
      {

        return this.isReady;
      }
      set
      {

        this.isReady = value;
      }
    }

    public global::System.Data.DataSet ReportData
    {

      get
      {

        return this.reportData;
      }
      set
      {

        this.reportData = value;
      }
    }

    public string ParameterValue
    {

      get
      {

        return this.parameterValue;
      }
      set
      {

        this.parameterValue = value;
      }
    }

    public List<string> SelectedKeys
    {

      get
      {

        return this.selectedKeys;
      }
      set
      {

        this.selectedKeys = value;
      }
    }

    public global::Zenmetra.ViewModels.LoginInfo CurrentLogin
    {

      get
      {

        return this.currentLogin;
      }
      set
      {

        this.currentLogin = value;
      }
    }

    /// <summary>
    /// This and the next three properties raise a change notification only when the new value
    /// differs from the stored one, so assigning the same value twice notifies once.
    /// </summary>
    public Visibility MsgInfoVisibility
    {

      get
      {

        return this.msgInfoVisibility;
      }
      set
      {

        if (this.msgInfoVisibility != value)
        {

          this.msgInfoVisibility = value;
          this.RaisePropertyChanged("MsgInfoVisibility");
        }
      }
    }

    public Visibility ReportViewerVisibility
    {

      get
      {

        return this.reportViewerVisibility;
      }
      set
      {

        if (this.reportViewerVisibility != value)
        {

          this.reportViewerVisibility = value;
          this.RaisePropertyChanged("ReportViewerVisibility");
        }
      }
    }

    /// <summary>
    /// Kept in an object field and cast to string on both get and set.
    /// </summary>
    public string MsgInfo
    {

      get
      {

        return (string) this.msgInfo;
      }
      set
      {

        if ((string) this.msgInfo != value)
        {

          this.msgInfo = value;
          this.RaisePropertyChanged("MsgInfo");
        }
      }
    }

    public Microsoft.Reporting.WinForms.ReportViewer MyReportViewer
    {

      get
      {

        return (Microsoft.Reporting.WinForms.ReportViewer) this.reportViewer;
      }
      set
      {

        if (this.reportViewer != value)
        {

          this.reportViewer = value;
          this.RaisePropertyChanged("MyReportViewer");
        }
      }
    }

    public Window Win
    {

      get
      {

        return (Window) this.window;
      }
      set
      {

        if (this.window != value)
        {

          this.window = value;
          this.RaisePropertyChanged("Win");
        }
      }
    }

    /// <summary>
    /// Order matters: the data source is added and the trimmed report file is written before
    /// ReportPath is set, and the parameter is set before RefreshReport renders the report.
    /// </summary>
    public void ShowReport()
    {

      ((global::System.Data.DataTable) this.reportTable).Merge(this.ReportData.Tables[0]);

      var reportDataSource = new global::Microsoft.Reporting.WinForms.ReportDataSource();
      var bindingSource = new global::System.Windows.Forms.BindingSource();
      bindingSource.DataSource = this.reportTable;
      reportDataSource.Name = global::Resources2.ResourceLookup.GetString2(273560);
      reportDataSource.Value = bindingSource;
      this.MyReportViewer.LocalReport.DataSources.Add(reportDataSource);

      // The output file sits in the same folder as the template read by PrepareReportFile, under a
      // different file name, so the template itself is never overwritten.
      var reportPath = global::System.IO.Path.Combine(global::System.IO.Path.Combine(global::PrintTools.PrintCheckHelper.GetRootPath(), global::Resources2.ResourceLookup.GetString2(21994)), global::Resources2.ResourceLookup.GetString2(273618));
      this.PrepareReportFile(this.SelectedKeys, reportPath);
      this.MyReportViewer.LocalReport.ReportPath = reportPath;

      var reportParameter = new global::Microsoft.Reporting.WinForms.ReportParameter("txPrintNumber", this.ParameterValue);
      this.MyReportViewer.LocalReport.SetParameters(new global::Microsoft.Reporting.WinForms.ReportParameter[1]{ reportParameter });
      this.MyReportViewer.RefreshReport();

      // Not ready means print directly: the viewer is hidden and the window restored to normal
      // size before PrintReport runs.
      if (!this.IsReady)
      {

        this.Title = global::Resources2.ResourceLookup.GetString2(273702);
        this.ReportViewerVisibility = global::System.Windows.Visibility.Hidden;
        this.Win.WindowState = global::System.Windows.WindowState.Normal;
        this.PrintReport();
      }
      else
      {

        this.Title = global::Resources2.ResourceLookup.GetString2(273688);
        this.ReportViewerVisibility = global::System.Windows.Visibility.Visible;
        this.Win.WindowState = global::System.Windows.WindowState.Maximized;
      }
    }

    /// <summary>
    /// With no keys the template is copied unchanged over outputPath and the result is false.
    /// Otherwise the method returns true only if the trimmed document is saved. Any exception while
    /// loading, walking or saving returns false; if it happens before the delete, the file at
    /// outputPath is left as it was.
    /// </summary>
    bool PrepareReportFile(List<string> keys, string outputPath)
    {
      string templatePath = System.IO.Path.Combine(System.IO.Path.Combine(global::PrintTools.PrintCheckHelper.GetRootPath(), global::Resources2.ResourceLookup.GetString2(21994)), global::Resources2.ResourceLookup.GetString2(273716));

      if (keys == null || keys.Count == 0)
      {
        System.IO.File.Copy(templatePath, outputPath, true);
        return false;
      }

      var xmlDocument = new System.Xml.XmlDocument();
      xmlDocument.XmlResolver = null;

      try
      {
        xmlDocument.Load(templatePath);
        var rootNode = this.FindChild(xmlDocument.ChildNodes, global::Resources2.ResourceLookup.GetString2(61770));
        // The search starts from the document's second top-level node, so the template needs one
        // node, such as an XML declaration, before its root element.
        var sectionsNode = this.FindChild(xmlDocument.ChildNodes[1].ChildNodes, global::Resources2.ResourceLookup.GetString2(61032));
        var sectionNode = sectionsNode.ChildNodes[0];
        var bodyNode = this.FindChild(sectionNode.ChildNodes, global::Resources2.ResourceLookup.GetString2(61510));
        var itemsNode = this.FindChild(bodyNode.ChildNodes, global::Resources2.ResourceLookup.GetString2(61812));
        var tableNode = this.FindChild(itemsNode.ChildNodes, global::Resources2.ResourceLookup.GetString2(62832));
        var tableBodyNode = this.FindChild(tableNode.ChildNodes, global::Resources2.ResourceLookup.GetString2(61974));
        var columnHierarchyNode = this.FindChild(tableNode.ChildNodes, global::Resources2.ResourceLookup.GetString2(61998));
        var columnMembersNode = this.FindChild(columnHierarchyNode.ChildNodes, global::Resources2.ResourceLookup.GetString2(62044));
        var columnsNode = this.FindChild(tableBodyNode.ChildNodes, global::Resources2.ResourceLookup.GetString2(62098));
        var rowsNode = this.FindChild(tableBodyNode.ChildNodes, global::Resources2.ResourceLookup.GetString2(62074));
        // The first row of the table body is taken as the header row and the second as the detail
        // row.
        var headerCellsNode = this.FindChild(rowsNode.ChildNodes[0].ChildNodes, global::Resources2.ResourceLookup.GetString2(62234));
        var detailCellsNode = this.FindChild(rowsNode.ChildNodes[1].ChildNodes, global::Resources2.ResourceLookup.GetString2(62234));
        // The header pass must run first, because it alone fills removedColumnIndexes by matching
        // keys; the two later passes only reuse those positions.
        this.RemoveColumns(headerCellsNode, keys, false);
        this.RemoveColumns(detailCellsNode, keys, true);
        this.RemoveColumns(columnsNode, keys, true);

        // One column member is taken from the front for each key, so the count follows keys.Count,
        // not how many columns actually matched.
        for (var i = 0; i < keys.Count; i++)
        {
          columnMembersNode.RemoveChild(columnMembersNode.ChildNodes[0]);
        }

        this.removedColumnIndexes.Clear();
        if (File.Exists(outputPath))
        {
          File.Delete(outputPath);
        }

        xmlDocument.Save(outputPath);
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>
    /// With flag false, each key is matched against the first attribute of each cell's grandchild,
    /// and the cell's position is recorded. Removal waits until all keys are checked, so every
    /// position refers to the untouched list. With flag true, the recorded positions are removed
    /// instead. If the node is the column list, the freed width is handed to the remaining columns.
    /// </summary>
    void RemoveColumns(global::System.Xml.XmlNode xmlNode, List<string> list, bool flag)
    {

      var nodesToRemove = new System.Collections.Generic.List<System.Xml.XmlNode>();
      var position = 0;
      var removedWidth = 0.0;
      var widthText = default(string);
      var childNode = default(global::System.Xml.XmlNode);
      var i = default(int);
      var widestWidth = default(double);
      var secondWidth = default(double);
      if (!flag)
      {

        foreach (var key in list)
        {

          position = 0;
          var enumerator = xmlNode.ChildNodes.GetEnumerator();
          try
          {

            while (enumerator.MoveNext())
            {

              childNode = (global::System.Xml.XmlNode) enumerator.Current;
              // A key that matches no cell adds nothing; only the first matching cell per key is
              // taken because of the break.
              if (!key.Equals(childNode.ChildNodes[0].ChildNodes[0].Attributes[0].Value))
              {

                ++position;
              }
              else
              {

                nodesToRemove.Add(childNode);
                this.removedColumnIndexes.Add(position);
                break;
              }
            }
          }
          finally
          {

            var disposable = enumerator as global::System.IDisposable;
            if (!(disposable is null))
            {

              disposable.Dispose();
            }
          }
        }

        foreach (var node in nodesToRemove)
        {

          xmlNode.RemoveChild(node);
        }
      }
      else
      {

        // Nodes are collected by position before any are removed, so later indexes are not shifted
        // by earlier removals.
        for (var index = 0; index < this.removedColumnIndexes.Count; ++index)
        {

          childNode = xmlNode.ChildNodes[this.removedColumnIndexes[index]];
          nodesToRemove.Add(childNode);
          if (xmlNode.Name.Equals(global::Resources2.ResourceLookup.GetString2(62098)))
          {

            widthText = childNode.ChildNodes[0].InnerText;
            // Width text is parsed after dropping its last two characters, the unit suffix, using
            // the current culture. For example, widths of 2.5 and 1.5 give removedWidth 4.
            removedWidth += global::System.Convert.ToDouble(widthText.Substring(0, widthText.Length - 2));
          }
        }

        foreach (var node in nodesToRemove)
        {

          xmlNode.RemoveChild(node);
        }

        if (!xmlNode.Name.Equals(global::Resources2.ResourceLookup.GetString2(62098)))
        {

          return;
        }

        // With one column left it gets all the freed width; with two, each gets half. For example,
        // 3 and 5 with 4 freed become 5 and 7.
        if (xmlNode.ChildNodes.Count == 1)
        {

          xmlNode.ChildNodes[0].ChildNodes[0].InnerText = (global::System.Convert.ToDouble(xmlNode.ChildNodes[0].InnerText.Substring(0, xmlNode.ChildNodes[0].InnerText.Length - 2)) + removedWidth).ToString() + global::Resources2.ResourceLookup.GetString2(61164);
        }
        else if (xmlNode.ChildNodes.Count == 2)
        {

          xmlNode.ChildNodes[0].ChildNodes[0].InnerText = (global::System.Convert.ToDouble(xmlNode.ChildNodes[0].InnerText.Substring(0, xmlNode.ChildNodes[0].InnerText.Length - 2)) + removedWidth / 2.0).ToString() + global::Resources2.ResourceLookup.GetString2(61164);
          xmlNode.ChildNodes[1].ChildNodes[0].InnerText = (global::System.Convert.ToDouble(xmlNode.ChildNodes[1].InnerText.Substring(0, xmlNode.ChildNodes[1].InnerText.Length - 2)) + removedWidth / 2.0).ToString() + global::Resources2.ResourceLookup.GetString2(61164);
        }
        else
        {

          // With three or more columns, only the widest and second widest each gain half of the
          // freed width. For example, widths 3, 5 and 2 with 4 freed become 5, 7 and 2. On ties
          // the strict comparison keeps the first widest index.
          widestWidth = 0.0;
          secondWidth = 0.0;
          var widestIndex = 0;
          var secondIndex = 0;
          for (i = 0; i < xmlNode.ChildNodes.Count; ++i)
          {

            if (global::System.Convert.ToDouble(xmlNode.ChildNodes[i].InnerText.Substring(0, xmlNode.ChildNodes[i].InnerText.Length - 2)) > widestWidth)
            {

              widestIndex = i;
              widestWidth = global::System.Convert.ToDouble(xmlNode.ChildNodes[i].InnerText.Substring(0, xmlNode.ChildNodes[i].InnerText.Length - 2));
            }
          }

          for (i = 0; i < xmlNode.ChildNodes.Count; ++i)
          {

            // The widest index is skipped, so a second column of equal width can still be picked
            // as second widest.
            if (i == widestIndex || global::System.Convert.ToDouble(xmlNode.ChildNodes[i].InnerText.Substring(0, xmlNode.ChildNodes[i].InnerText.Length - 2)) <= secondWidth)
            {

              continue;
            }

            secondIndex = i;
            secondWidth = global::System.Convert.ToDouble(xmlNode.ChildNodes[i].InnerText.Substring(0, xmlNode.ChildNodes[i].InnerText.Length - 2));
          }

          xmlNode.ChildNodes[widestIndex].ChildNodes[0].InnerText = (widestWidth + removedWidth / 2.0).ToString() + global::Resources2.ResourceLookup.GetString2(61164);
          xmlNode.ChildNodes[secondIndex].ChildNodes[0].InnerText = (secondWidth + removedWidth / 2.0).ToString() + global::Resources2.ResourceLookup.GetString2(61164);
        }
      }
    }

    /// <summary>
    /// Returns the first direct child whose name equals str, or null if there is none. Descendants
    /// deeper than one level are not searched.
    /// </summary>
    global::System.Xml.XmlNode FindChild(global::System.Xml.XmlNodeList xmlList, string str)
    {

      var enumerator = xmlList.GetEnumerator();

      try
      {

        while (enumerator.MoveNext())
        {

          var xmlNode = (global::System.Xml.XmlNode) enumerator.Current;
          if (!xmlNode.Name.Equals(str))
          {

            continue;
          }

          return xmlNode;
        }
      }
      finally
      {

        var disposable = enumerator as global::System.IDisposable;
        if (!(disposable is null))
        {

          disposable.Dispose();
        }
      }

      return null;
    }

    /// <summary>
    /// The print document is built lazily from the viewer's current LocalReport. A constructor
    /// exception or a non-empty ErrorMessage is shown to the user, and the method returns false.
    /// </summary>
    bool PrintReport()
    {

      if (this.printDocument is null)
      {

        try
        {
          this.printDocument = new Zenmetra.Controls.EMFStreamPrintDocument(this.MyReportViewer.LocalReport, global::Resources2.ResourceLookup.GetString2(273754), null);
        }
        catch (Exception ex)
        {
          global::Dialogs.MessageBoxHelper.ShowMessage(ex.Message);
          return false;
        }

        if (((Zenmetra.Controls.EMFStreamPrintDocument) this.printDocument).ErrorMessage != string.Empty)
        {

          global::Dialogs.MessageBoxHelper.ShowMessage(((Zenmetra.Controls.EMFStreamPrintDocument) this.printDocument).ErrorMessage);
          this.printDocument = null;
          return false;
        }
      }

      try
      {
        ((global::System.Drawing.Printing.PrintDocument) this.printDocument).DocumentName = global::Resources2.ResourceLookup.GetString2(273784);
        ((global::System.Drawing.Printing.PrintDocument) this.printDocument).Print();
        // The field is cleared after every attempt, successful or not, so the next call builds a
        // fresh document from the current report.
        this.printDocument = null;
        return true;
      }
      catch (Exception ex)
      {
        this.printDocument = null;
        global::Dialogs.MessageBoxHelper.ShowMessage(ex.Message);
        return false;
      }
    }
  }
}
