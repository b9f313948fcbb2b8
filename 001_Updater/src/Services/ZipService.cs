namespace Updater.Services
{
    using ICSharpCode.SharpZipLib.Zip;

    public static class ZipService
    {
        /// <summary>Extracts the zip into the folder, overwriting; throws when the file is missing or broken.</summary>
        public static void UnZipFile(string zipFile, string destDir)
        {
            new FastZip().ExtractZip(zipFile, destDir, null);
        }
    }
}
