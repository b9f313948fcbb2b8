/*
 * Keeps a per-name ordering of forms: a shared static list pairs each form name with a numeric
 * position and is persisted as compressed JSON under the config key "DlyIndex". LoadOrInitForms
 * restores or seeds that list from config, drops entries whose names are no longer among the
 * supplied forms, and returns the forms sorted by position through SortDly. The add, swap and
 * removal methods then edit the same list in place, shifting neighbouring positions, and save
 * through SaveDlyList. Most entry points catch and log exceptions instead of throwing. The
 * caller's form objects receive their positions through IndexID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetra.Utility;
using Zenmetra.Models;
using System.IO;
using Zenmetra.BLL;
using Newtonsoft.Json;
using DevExpress.Xpf.Editors.Helpers;
using ConfigAccess;

namespace Zenmetra.Helper
{
    public static class DlyHelper
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Shared state read and written by every method here. LoadOrInitForms replaces the
        /// instance with the deserialized one, so a reference taken earlier can point at a
        /// discarded list.
        /// </summary>
        public static List<DlyIndex> DlyList;

        /// <summary>
        /// Next position for Add(object). It is refreshed from the list only when the list is
        /// non-empty, so on an empty list it keeps its last value, which starts at 1.
        /// </summary>
        private static int Max = 1;

        /// <summary>
        /// Linear search by exact string equality. Returns the first entry with that name, or null
        /// when the list is null, empty or has no match.
        /// </summary>
        public static DlyIndex Get(string formName)
        {
            DlyIndex result = null;
            var b = false;
            if (DlyHelper.DlyList != null && DlyHelper.DlyList.Count > 0)
            {
                foreach (var d in DlyHelper.DlyList)
                {
                    b = !d.DlyName.Equals(formName);
                    if (b == false)
                    {
                        result = d;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static DlyHelper()
        {
            try
            {
                // Starts with an empty list so Get, Add and SortDly work before LoadOrInitForms
                // has read the configuration.
                DlyList = new List<DlyIndex>();
            }
            catch (IOException ex)
            {
                Log.ErrorFormat("DlyHelper：操作文件时出错：{0}", ex.Message);
            }
        }

        /// <summary>
        /// 改变表单位置，交换两个表单的索引
        /// </summary>
        internal static void ChangeParam(object change1, object change2)
        {
            try
            {
                // Both arguments must be UserDlyFormsInfo. Otherwise `as` yields null, and the
                // NullReferenceException is caught and logged before anything is swapped or saved.
                var indexID1 = (change1 as UserDlyFormsInfo).IndexID;
                (change1 as UserDlyFormsInfo).IndexID = (change2 as UserDlyFormsInfo).IndexID;
                (change2 as UserDlyFormsInfo).IndexID = indexID1;
                // The forms' IndexID values are already swapped, so each matching entry takes its
                // form's new value. Forms at 2 and 5 end at 5 and 2, both in the forms and in the
                // list.
                DlyHelper.DlyList.ForEach(r =>
                    {
                        if ((change1 as UserDlyFormsInfo).FormName.Equals(r.DlyName))
                        {
                            r.Index = (change1 as UserDlyFormsInfo).IndexID;
                        }
                        if ((change2 as UserDlyFormsInfo).FormName.Equals(r.DlyName))
                        {
                            r.Index = (change2 as UserDlyFormsInfo).IndexID;
                        }
                    });
                SaveDlyList();
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("DlyHelper.ChangeParam 执行出错：{0}", ex.Message);
            }
        }

        /// <summary>
        /// 对表单排列重新进行排序
        /// </summary>
        private static List<UserDlyFormsInfo> SortDly(List<UserDlyFormsInfo> dlyForms)
        {
            // Forms with a stored entry copy its position into IndexID. Unknown names get a new
            // entry at the lowest free position from GetMax, so the list grows while this runs.
            dlyForms.ForEach(r =>
                {
                    var d = Get(r.FormName);
                    if (d == null)
                    {
                        var e = new DlyIndex
                        {
                            DlyName = r.FormName,
                            Index = GetMax()
                        };
                        DlyList.Add(e);
                        r.IndexID = e.Index;
                    }
                    else
                        r.IndexID = d.Index;
                });
            SaveDlyList();
            // OrderBy is stable, so forms with equal IndexID keep their input order.
            return dlyForms.OrderBy(r => r.IndexID).ToList();
        }

        /// <summary>
        /// Returns the first position where the sorted indexes stop following 1, 2, 3 and so on.
        /// For 1, 2, 4 it returns 3, for 1, 2, 3 it returns 4, and for an empty list it returns 1.
        /// </summary>
        private static int GetMax()
        {
            var index = 1;
            foreach (var r in DlyList.OrderBy(d => d.Index))
            {
                if (index != r.Index)
                    return index;
                index++;
            }
            return index;
        }

        /// <summary>
        /// 从表单排列中移除给定的表单，并对其后的表单重新编号
        /// </summary>
        /// <param name="dlyForms">要移除的表单</param>
        internal static void RenumberFormIndexes(List<UserDlyFormsInfo> dlyForms)
        {
            // min is the smallest position among the forms being removed. Min throws on an empty
            // list, and there is no catch here, so that exception reaches the caller.
            var min = dlyForms.Min(r => r.IndexID);
            //移除掉不需要排列的表单
            dlyForms.ForEach(r =>
                {
                    // Iterates a copy made by ToList so that removing from DlyList does not
                    // disturb the enumeration.
                    DlyList.ToList().ForEach(d =>
                        {
                            if (r.FormName.Equals(d.DlyName))
                                DlyList.Remove(d);
                        });
                });
            // Each entry that passes the test takes min, and min is then incremented. The Where
            // lambda captures the same variable, so later entries are compared against the raised
            // value. Entries are visited in list order, not position order.
            DlyList.Where(d => d.Index > min).ForEach(d =>
                {
                    d.Index = min++;
                });
            SaveDlyList();
        }

        /// <summary>
        /// 移除指定名称的表单索引，大于给定index的索引都会减1。
        /// </summary>
        /// <param name="dlyForms">表单名称</param>
        /// <param name="index">被移除表单的索引</param>
        internal static void RemoveNamedFormAndShift(object dlyForms, int index)
        {
            try
            {
                // Matches against a snapshot copy so entries can be removed during the loop. A
                // non-string argument becomes null and fails on the first entry, and that failure
                // is caught and logged.
                DlyList.ToList().ForEach(r =>
                    {
                        if ((dlyForms as string).Equals(r.DlyName))
                            DlyList.Remove(r);
                    });

                // Every position above index moves down one, so removing position 2 from 1, 2, 3,
                // 4 leaves 1, 2, 3. index is the caller's value, not read from the removed entry.
                DlyList.Where(r => r.Index > index).ForEach(r =>
                    {
                        r.Index -= 1;
                    });
                SaveDlyList();
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("DlyHelper.ChangeIndex 执行出错：{0}", ex.Message);
            }
        }

        /// <summary>
        /// 移除表单索引，其后的索引都会减1
        /// </summary>
        /// <param name="dlyForms">要移除的表单</param>
        internal static void RemoveFormAndShiftDown(object dlyForms)
        {
            try
            {
                DlyList.ToList().ForEach(r =>
                    {
                        if ((dlyForms as UserDlyFormsInfo).FormName.Equals(r.DlyName))
                            DlyList.Remove(r);
                    });
                // Shifts relative to the form's IndexID, not the position stored in the removed
                // entry, so the two must agree for the sequence to stay without gaps.
                DlyList.Where(r => r.Index > (dlyForms as UserDlyFormsInfo).IndexID).ForEach(r =>
                    {
                        r.Index -= 1;
                    });
                SaveDlyList();
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("DlyHelper.ChangeIndex 执行出错：{0}", ex.Message);
            }
        }

        /// <summary>
        /// 添加表单索引数据
        /// </summary>
        internal static void Add(object dlyForms)
        {
            try
            {
                // With entries present, the new position is one above the highest. Positions 1, 2,
                // 3 give 4 and leave Max at 5.
                if (DlyList.Count > 0)
                    Max = DlyList.Max(r => r.Index) + 1;

                DlyList.Add(new DlyIndex
                {
                    DlyName = (dlyForms as UserDlyFormsInfo).FormName,
                    Index = Max++
                });
                SaveDlyList();
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("DlyHelper.Add 执行出错：{0}", ex.Message);
            }
        }

        /// <summary>
        /// 添加表单索引数据
        /// </summary>
        internal static List<UserDlyFormsInfo> Add(List<UserDlyFormsInfo> dlyForms)
        {
            try
            {
                var p = 0;
                if (DlyList.Count > 0)
                    p = DlyList.Max(r => r.Index);

                // Only forms whose IndexID is 0 are appended here, numbered after p. A highest
                // position of 5 and two such forms give 6 and 7. Forms with another IndexID but no
                // entry get one from SortDly through GetMax.
                dlyForms.Where(r => r.IndexID == 0).ForEach(r =>
                    {
                        var d = new DlyIndex
                        {
                            DlyName = r.FormName,
                            Index = ++p
                        };
                        DlyList.Add(d);
                        r.IndexID = d.Index;
                    });
                return SortDly(dlyForms);
            }
            catch (Exception e)
            {
                Log.ErrorFormat("DlyHelper.Add 执行出错：{0}", e.Message);
            }
            // Reached only after a caught exception. The input comes back unsorted, and any
            // additions already made to DlyList stay in memory.
            return dlyForms;
        }

        /// <summary>
        /// 获取缓存中的数据
        /// </summary>
        internal static List<UserDlyFormsInfo> LoadOrInitForms(List<UserDlyFormsInfo> dlyForms)
        {
            try
            {
                // The value is compressed JSON written by SaveDlyList. Null or empty means nothing
                // has been saved yet.
                var DlyIndexStr = AppConfigHelper.ReadConfigValue("DlyIndex");
                if (string.IsNullOrEmpty(DlyIndexStr))
                {
                    var index = 0;
                    // First run: forms are numbered 1 to n in the order given and appended to
                    // whatever DlyList already holds.
                    dlyForms.ForEach(r =>
                        {
                            DlyList.Add(new DlyIndex
                            {
                                DlyName = r.FormName,
                                Index = ++index
                            });
                        });
                    DlyIndexStr = JsonConvert.SerializeObject(DlyList);
                    AppConfigHelper.SaveConfig("DlyIndex", UtilHelper.StringZip(DlyIndexStr));
                    // SortDly finds every form now in the list, copies the positions into IndexID
                    // and saves again.
                    return SortDly(dlyForms);
                }
                else
                {
                    DlyList = JsonConvert.DeserializeObject<List<DlyIndex>>(UtilHelper.StringUnZip(DlyIndexStr));
                    if (DlyList == null || DlyList.Count == 0)
                    {
                        DlyList = new List<DlyIndex>();
                        // Add seeds positions and already sorts and saves. Its returned list is
                        // discarded, and pruning and sorting continue below.
                        Add(dlyForms);
                    }
                    // Entries whose names no longer appear among the forms are removed one at a
                    // time, and each removal saves. r.Index is read when each call is made, so it
                    // reflects shifts from earlier removals.
                    DlyList.ToList().ForEach(r =>
                        {
                            if (!dlyForms.Any(t => t.FormName.Equals(r.DlyName)))
                            {
                                RemoveNamedFormAndShift(r.DlyName, r.Index);
                            }
                        });
                    return SortDly(dlyForms);
                }
            }
            catch (Exception e)
            {
                Log.ErrorFormat("DlyHelper.GetDly 执行出错：{0}", e.Message);
                // On any failure the forms come back in input order with whatever IndexID they
                // held.
                return dlyForms;
            }
        }

        /// <summary>
        /// 保存DlyIndextabkey排列配置信息
        /// </summary>
        internal static bool SaveDlyList()
        {
            try
            {
                // Serializes the entire list, so every change rewrites the whole setting.
                // StringZip here must match the StringUnZip in LoadOrInitForms. Callers in this
                // class ignore the returned flag.
                var DlyIndexStr = JsonConvert.SerializeObject(DlyList);
                AppConfigHelper.SaveConfig("DlyIndex", UtilHelper.StringZip(DlyIndexStr));
                return true;
            }
            catch (Exception e)
            {
                Log.ErrorFormat("DlyHelper.SaveDly 执行出错：{0}", e.Message);
                return false;
            }
        }
    }
}
