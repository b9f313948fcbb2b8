/*
 * Holds the parameters of a paged query: key, method name, token, creation-time window, status
 * filter, page number and page size.
 */
using System;

namespace Zenmetra.ViewModels.Models
{
      public  class MGJRequest
    {
          public string app_key { get; set; }
          public string method { get; set; }
          public string access_token { get; set; }
          /// <summary>
          /// Unset DateTime properties stay DateTime.MinValue and unset ints stay 0, so callers
          /// must set each one.
          /// </summary>
          public DateTime start_created { get; set; }
          public DateTime end_created { get; set; }
          public String status { get; set; }
          public int page_no { get; set; }
          public int page_size { get; set; }

    }
}
