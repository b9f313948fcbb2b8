namespace Startup
{
    /// <summary>
    /// The obfuscator's module initializer, called at the head of many methods. Its work (setting up
    /// the obfuscated build's runtime) does not exist in this source, so Warmup does nothing.
    /// </summary>
    internal static class Initializer
    {
        internal static void Warmup()
        {
        }
    }
}
