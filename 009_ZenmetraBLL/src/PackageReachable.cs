/*
 * Forwards lookups by source and target id, bulk inserts and day-based deletes to one
 * DAL.PackageReachable object, created once in the static constructor and shared by all instances.
 */
using System.Collections.Generic;
using Zenmetra.DAL;
using Zenmetra.Models;

namespace Zenmetra.BLL
{
  public class PackageReachable
  {
    static DAL.PackageReachable dal = null;

    static PackageReachable()
    {
      dal = new DAL.PackageReachable();
    }

    public List<PackageReachableInfo> GetBy(long sourceId, long targetId)
    {
      return dal.GetBy(sourceId, targetId);
    }

    public void Add(List<PackageReachableInfo> list)
    {
      dal.Add(list);
    }

    public void Delete(int days)
    {
      dal.Delete(days);
    }
  }
}
