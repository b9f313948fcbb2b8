namespace Updater
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// The update XML:
    /// &lt;UpdateInfo&gt;
    ///   &lt;General&gt;&lt;Version/&gt;&lt;DownlaodUrl/&gt;&lt;ForceUpdate/&gt;&lt;CloseApplication/&gt;&lt;FinishedAutorun/&gt;&lt;/General&gt;
    ///   &lt;ShowUpdateInfo&gt;&lt;ShowBeforeUpdate/&gt;&lt;ShowAfterUpdate/&gt;&lt;ShowEmbedded/&gt;&lt;UpdateInfoUrl/&gt;&lt;WinWidth/&gt;&lt;WinHeight/&gt;&lt;/ShowUpdateInfo&gt;
    ///   &lt;UpdateFiles&gt;&lt;UpdateFile FromVersion="" ToVersion=""&gt;&lt;Action Type="" Location="" Destination=""/&gt;...&lt;/UpdateFile&gt;...&lt;/UpdateFiles&gt;
    ///   &lt;IniItems&gt;&lt;IniItem Section="UpdaterOptions" Key="KeepVersion" Value=""/&gt;...&lt;/IniItems&gt;
    /// &lt;/UpdateInfo&gt;
    /// Flags are "true"/"1". General/Version comes first, as the main program reads the first &lt;version&gt; of the same file.
    /// </summary>
    [XmlRoot("UpdateInfo")]
    public class UpdateInfo
    {
        public GeneralInfo General { get; set; }

        public ShowUpdateInfo ShowUpdateInfo { get; set; }

        [XmlArrayItem("UpdateFile")]
        public List<UpdateFileInfo> UpdateFiles { get; set; } = new List<UpdateFileInfo>();

        [XmlArrayItem("IniItem")]
        public List<IniItemInfo> IniItems { get; set; } = new List<IniItemInfo>();
    }

    public class GeneralInfo
    {
        public string Version { get; set; }
        /// <summary>Manual download page, shown when the update fails.</summary>
        public string DownlaodUrl { get; set; }
        public string ForceUpdate { get; set; }
        public string CloseApplication { get; set; }
        public string FinishedAutorun { get; set; }
    }

    public class ShowUpdateInfo
    {
        public string ShowBeforeUpdate { get; set; }
        public string ShowAfterUpdate { get; set; }
        /// <summary>True: in the UpdateDetails window; otherwise in the browser.</summary>
        public string ShowEmbedded { get; set; }
        public string UpdateInfoUrl { get; set; }
        public double WinWidth { get; set; } = 400;
        public double WinHeight { get; set; } = 300;
    }

    /// <summary>One version step: its actions run when the local version is in [FromVersion, ToVersion).</summary>
    public class UpdateFileInfo
    {
        [XmlAttribute]
        public string FromVersion { get; set; }
        [XmlAttribute]
        public string ToVersion { get; set; }
        [XmlElement("Action")]
        public List<ActionInfo> Actions { get; set; } = new List<ActionInfo>();
    }

    /// <summary>
    /// Type: copy (Location to Destination), run (Location, with Destination as its arguments), download (URL in Location,
    /// saved to the temp folder), unzip (Location into the folder Destination), stopservice/startservice (name in Location).
    /// Paths may start with {app} or {temp}; see PathService.RestoreLocation.
    /// </summary>
    public class ActionInfo
    {
        [XmlAttribute]
        public string Type { get; set; }
        [XmlAttribute]
        public string Location { get; set; }
        [XmlAttribute]
        public string Destination { get; set; }
    }

    /// <summary>An item written to the local settings after the update.</summary>
    public class IniItemInfo
    {
        [XmlAttribute]
        public string Section { get; set; } = "UpdaterOptions";
        [XmlAttribute]
        public string Key { get; set; }
        [XmlAttribute]
        public string Value { get; set; }
    }
}
