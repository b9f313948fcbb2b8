/*
 * Business-layer pass-through for area records: lookups by name, by id and by parent id, plus add
 * and update, each forwarded to a DAL instance created with the object.
 */
using Zenmetra.Models;

namespace Zenmetra.BLL
{
    public  class JDArea
    {
       Zenmetra.DAL.JDArea JdAreaBll = new DAL.JDArea();

       public int Get(string areaName)
       {
           return JdAreaBll.Get(areaName);
       }

       public JDAreasInfo Get(int arerid)
       {
           return JdAreaBll.Get(arerid);
       }
       public JDAreasInfo GetParent(int parentId)
       {
           return JdAreaBll.GetParent(parentId);
       }
       public bool Add(JDAreasInfo model)
       {
           return JdAreaBll.Add(model);
       }

       public bool Update(JDAreasInfo model)
       {
           return JdAreaBll.Update(model);
       }

    }
}
