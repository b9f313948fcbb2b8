/*
 * Holds the YL client id and secret serialized before encryption.
 */
namespace Zenmetra.ViewModels
{
    public class YlSecrect
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
    }
}
