using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Shared constants.
    /// </summary>
    public static class ConstInfo
    {
        /// <summary>
        /// "No date": the default read for NULL date columns and the value written back for dates
        /// not set. Whole seconds, so a MySQL DATETIME column stores it unchanged.
        /// </summary>
        public static readonly DateTime MySqlMaxDate = new DateTime(9999, 12, 31, 23, 59, 59);
    }
}
