using System.Collections.Generic;

namespace DalvaVio
{
    /// <summary>
    /// TOP-style API request whose reply is parsed into T.
    /// </summary>
    public interface ITopRequest<T> where T : TopResponse
    {
        /// <summary>
        /// The API address.
        /// </summary>
        string GetApiName();

        /// <summary>
        /// The request parameters, as text.
        /// </summary>
        IDictionary<string, string> GetParameters();
    }
}
