/*
 * Hands ApiServers lists to one DAL object shared by every instance of this class, created once in
 * the static constructor, and returns its results unchanged.
 */
using System.Collections.Generic;
using Zenmetra.Common.Models;

namespace Zenmetra.BLL
{
    public class ApiServers
    {
        private static Zenmetra.DAL.ApiServers _dal;

        static ApiServers()
        {
            _dal = new Zenmetra.DAL.ApiServers();
        }

        public bool Reset(List<Zenmetra.Common.Models.ApiServers> list)
        {
            return _dal.Reset(list);
        }

        public List<Zenmetra.Common.Models.ApiServers> GetAll()
        {
            return _dal.GetAll();
        }
    }
}
