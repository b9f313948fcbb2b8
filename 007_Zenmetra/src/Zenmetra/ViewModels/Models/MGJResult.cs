/*
 * Defines response shapes for deserialization. A list reply nests status, then result.data with
 * trades and paging fields. A single reply puts one trade in result.data, and a shipping reply
 * holds an error status and data.
 */
using System;
using System.Collections.Generic;
using Zenmetra.Models;

namespace Zenmetra.ViewModels.Models
{
      public class status
      {
          /// <summary>
          /// This code is a string, while ErrorStateEntity.code is an int.
          /// </summary>
          public string code { get; set; }
          public string msg { get; set; }

      }
    /// <summary>
    /// 序列化
    /// </summary>
      public class data
      {
          public List<MgjTrade> trades { get; set; }

          /// <summary>
          /// Nullable, so a missing total stays null instead of becoming 0.
          /// </summary>
          public Nullable<int> total_results { get; set; }
          public bool has_next { get; set; }

      }
      public class result
      {
          public data data { get; set; }

      }
      public class MGJResult
      {
          public status status { get; set; }
          public result result { get; set; }

      }

      public class MGJSingleResult
      {
          public status status { get; set; }
          /// <summary>
          /// Unlike MGJResult, this data holds a single MgjTrade, not a list.
          /// </summary>
          public Mgjresult result { get; set; }
      }
      public class Mgjresult
      {
          public MgjTrade data { get; set; }

      }
      public class LogisticsSendResponse
      {
          public Models.ErrorStateEntity status { get; set; }
          public Models.LogisticsSendEntity data { get; set; }
      }
      public class ErrorStateEntity
      {
          /// <summary>
          /// 错误码
          /// </summary>
          public int code { get; set; }
          /// <summary>
          /// 错误信息
          /// </summary>
          public string msg { get; set; }
      }
      public class LogisticsSendEntity
      {
          /// <summary>
          /// 接口直接返回1  代表发货成功
          /// </summary>
          public int status { get; set; }
          
      }
     
}
