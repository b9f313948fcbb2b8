/*
 * Holds one ShippingsItem in a property named shipping and nothing else.
 */
namespace Zenmetra.Services.YL
{
    public class DelData
    {
        public ShippingsItem shipping {get; set;}
    }
}
