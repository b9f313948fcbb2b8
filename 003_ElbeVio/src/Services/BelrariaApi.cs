/*
 * Declares two service classes in ElbeVio.Services that have no members.
 */
namespace ElbeVio.Services
{
    class BelrariaApiServices{
        
    }

    class BelrariaApi
    {
    }
}
