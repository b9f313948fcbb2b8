namespace Updater.Services
{
    using System;
    using System.IO;

    public static class PathService
    {
        /// <summary>
        /// A location from the update XML as a full path: a leading {app} or {temp} stands for
        /// PathConfig.ApplicationRootPath or PathConfig.UpdateTempPath; other relative paths are under the program folder.
        /// </summary>
        public static string RestoreLocation(string location)
        {
            if (string.IsNullOrWhiteSpace(location))
                return location;
            string root = PathConfig.ApplicationRootPath;
            foreach (var token in new[] { "{app}", "{temp}" })
            {
                if (location.StartsWith(token, StringComparison.OrdinalIgnoreCase))
                {
                    root = token == "{app}" ? PathConfig.ApplicationRootPath : PathConfig.UpdateTempPath;
                    location = location.Substring(token.Length).TrimStart('\\', '/');
                }
            }
            return Path.IsPathRooted(location) ? location : Path.Combine(root, location);
        }
    }
}
