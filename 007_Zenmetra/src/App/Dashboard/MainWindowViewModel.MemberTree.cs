/*
 * Builds a two-branch member tree for the selected shop and handles the actions on it.
 * BuildMemberTree fills MemberTreeNodes. The first branch lists member ranks. The second nests
 * member groups by ParentID through the recursive BuildGroupChildren, then adds two fixed nodes
 * after them. Context-menu commands reach HandleMemberMenu, which opens an AddNewGroup window or
 * deletes a leaf group. A delete removes the group's stored conditions, then its record, then its
 * node, and selects the parent. Small helpers open the system tip link and start programs under a
 * backup path or a path read from the registry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Microsoft.Win32;
using Zenmetra.ViewModels;
using Zenmetra.Models;

namespace App.Dashboard
{

    internal partial class MainWindowViewModel : ZenmetraViewModel
    {
        //刷新分组树
        internal void BuildMemberTree()
        {
            #region 刷新分组树
            // The tree is built only once. While MemberTreeNodes is non-null, later calls return
            // here, so the collection must be reset to null elsewhere for a rebuild.
            if (MemberTreeNodes != null)
                return;

            // With no shop selected nothing is created and MemberTreeNodes stays null, so a later
            // call can still build the tree.
            if (GetSelectedShoplistItem(ShopsBinding) == null)
                return;

            MemberTreeNodes = new ObservableCollection<PropertyNodeItem>();

            #region 会员等级节点
            //获取 会员等级信息
            var hisMemberSystemRankBLL = new Zenmetra.BLL.HisMemberSystemRank();
            // The shop id goes through EscapeSqlValue and is then formatted into a text-resource
            // filter. The group query below uses the same filter, so both branches come from the
            // same shop.
            var dicData = hisMemberSystemRankBLL.GetModelList(string.Format((string)GetText(143452), EscapeSqlValue(GetShopId(GetSelectedShoplistItem(ShopsBinding)))));

            var hisMemberNodes = new PropertyNodeItem();
            hisMemberNodes.DisplayName = (string)GetText(256424);
            hisMemberNodes.Icon = (string)GetText(256436);

            var ChildrenNodes = new List<PropertyNodeItem>();
            foreach (var item in dicData)
            {
                var Node = new PropertyNodeItem();
                Node.DisplayName = item.RankName;
                Node.Tag = item;
                Node.Parent = hisMemberNodes;
                // A rank name is checked against four resource strings, and the last match sets
                // the icon. A rank matching none of them gets no Icon assigned here.
                if (item.RankName == (string)GetText(256476))
                    Node.Icon = (string)GetText(256488);
                if (item.RankName == (string)GetText(256534))
                    Node.Icon = (string)GetText(256546);
                if (item.RankName == (string)GetText(256592))
                    Node.Icon = (string)GetText(256606);
                if (item.RankName == (string)GetText(256654))
                    Node.Icon = (string)GetText(256672);
                ChildrenNodes.Add(Node);
            }
            // Children is a new ObservableCollection built from the list, which lets the
            // ChildrenNodes variable be reused for the group branch.
            hisMemberNodes.Children = new ObservableCollection<PropertyNodeItem>(ChildrenNodes);
            MemberTreeNodes.Add(hisMemberNodes);
            #endregion

            #region 将目录添加在树节点
            var rootNode = new PropertyNodeItem();
            rootNode.DisplayName = (string)GetText(256720);
            rootNode.Icon = (string)GetText(256732);

            var hisMemberGroup = new Zenmetra.BLL.HisMemberGroup();
            var dtMenberGroup = hisMemberGroup.GetModelList(string.Format((string)GetText(143452), EscapeSqlValue(GetShopId(GetSelectedShoplistItem(ShopsBinding)))));

            // With no group records, the root node is still added but gets no Children assigned in
            // this method.
            if (dtMenberGroup != null && dtMenberGroup.Count > 0)
            {
                ChildrenNodes = new List<PropertyNodeItem>();

                foreach (var item in dtMenberGroup)
                {
                    // ParentID -1 marks a top-level group. For example, with A (ID 1, parent -1),
                    // B (ID 2, parent 1) and C (ID 3, parent 2), only A is handled here, and the
                    // recursion yields root > A > B > C.
                    if (item.ParentID == -1)
                    {
                        var retNode = new PropertyNodeItem();
                        retNode.DisplayName = item.GroupName;
                        retNode.Tag = item;
                        retNode.Icon = (string)GetText(256778);
                        retNode.Parent = rootNode;

                        ChildrenNodes.Add(retNode);

                        BuildGroupChildren(retNode, item.GroupID, dtMenberGroup);
                    }
                }

                // The two fixed nodes are appended after all top-level groups. Their Tag holds a
                // text resource value rather than a HisMemberGroupInfo, and no Parent is set on
                // them.
                var conditionNode = new PropertyNodeItem();
                conditionNode.DisplayName = (string)GetText(256832);
                conditionNode.Tag = GetText(256842);
                conditionNode.Icon = (string)GetText(256864);
                ChildrenNodes.Add(conditionNode);

                var extraNode = new PropertyNodeItem();
                extraNode.DisplayName = (string)GetText(256908);
                extraNode.Tag = GetText(256926);
                extraNode.Icon = (string)GetText(256606);
                ChildrenNodes.Add(extraNode);

                rootNode.Children = new ObservableCollection<PropertyNodeItem>(ChildrenNodes);
            }

            MemberTreeNodes.Add(rootNode);
            #endregion

            #endregion
        }

        /// <summary>
        /// Single quotes are doubled, so a'b becomes a''b. Null yields an empty string.
        /// </summary>
        private static string EscapeSqlValue(object value)
        {
            return value == null ? "" : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// For every node the whole list is scanned for records whose ParentID equals parentId, so
        /// n groups take about n² comparisons. Each match recurses with its own GroupID.
        /// </summary>
        void BuildGroupChildren(PropertyNodeItem parent, int parentId, List<HisMemberGroupInfo> hisMemberGroupInfoInfo)
        {
            var items = new List<PropertyNodeItem>();
            foreach (var item in hisMemberGroupInfoInfo)
            {
                if (item.ParentID == parentId)
                {
                    PropertyNodeItem node = new PropertyNodeItem();
                    node.DisplayName = item.GroupName;
                    node.Tag = item;
                    node.Parent = parent;
                    // The icon depends on whether the group's FilterSql equals a resource string.
                    if (item.FilterSql.Equals(Resources2.ResourceLookup.GetString2(70598)))
                        node.Icon = Resources2.ResourceLookup.GetString2(256936);
                    else
                        node.Icon = Resources2.ResourceLookup.GetString2(256980);
                    items.Add(node);
                    BuildGroupChildren(node, item.GroupID, hisMemberGroupInfoInfo);
                }
            }
            // Children is assigned even when nothing matched, so a leaf group gets an empty
            // collection. DeleteItem's Children.Count check depends on this.
            parent.Children = new ObservableCollection<PropertyNodeItem>(items);
        }

        #region --处理右键菜单的添加自菜单，修改请加在此类--

        //处理右键菜单
        void HandleMemberMenu(MemberMenuID parameter)
        {
            // Commands not listed do nothing. The two AddNewGroup calls differ only in
            // AddNewGroupType, Lock or Add. Show does not block, so this method returns while the
            // window is still open.
            switch (parameter)
            {
                case MemberMenuID.CheckTheCondition:
                    new Zenmetra.Views.AddNewGroup(SelectedNode, GetShopId(GetSelectedShoplistItem(ShopsBinding)), AddNewGroupType.Lock).Show();
                    break;
                case MemberMenuID.AddChildrenItem:
                    new Zenmetra.Views.AddNewGroup(SelectedNode, GetShopId(GetSelectedShoplistItem(ShopsBinding)), AddNewGroupType.Add).Show();
                    break;
                case MemberMenuID.DeleteItem:
                    DeleteItem();
                    break;

            }
        }

        //删除节点
        void DeleteItem()
        {
            if (SelectedNode == null)
                return;
            bool hasChildren = false;
            if (SelectedNode != null)
            {
                if (SelectedNode.Children.Count > 0)
                {
                    hasChildren = true;
                }
                else
                {
                    hasChildren = false;
                }
            }


            // Only nodes without children can be deleted. A node with children gets an information
            // message instead.
            if (hasChildren == false)
            {
                var hisMemberGroup = new Zenmetra.BLL.HisMemberGroup();
                var GroupCondition = new Zenmetra.BLL.GroupCondition();

                // Nothing is changed unless the user confirms with OK.
                var result = System.Windows.MessageBox.Show((string)GetText(257080), (string)GetText(257068), MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (result == System.Windows.MessageBoxResult.OK)
                {
                    // The group's conditions are removed before the group record itself, using the
                    // GroupID taken from the node's Tag.
                    DeleteGroupCondition(GroupCondition, (SelectedNode.Tag as HisMemberGroupInfo).GroupID);
                    DeleteMemberGroup(hisMemberGroup, (SelectedNode.Tag as HisMemberGroupInfo).GroupID);

                    // The node is also removed from its parent's Children in memory. The displayed
                    // tree updates this way without calling BuildMemberTree, which would return
                    // early anyway. Selection then moves to the parent.
                    var memChild = SelectedNode.Parent;
                    memChild.Children.Remove(SelectedNode);
                    SetSelectedNode(memChild);
                }
            }
            else
            {
                System.Windows.MessageBox.Show((string)GetText(257034), (string)GetText(257068), MessageBoxButton.OK, MessageBoxImage.Information);
            }

        }



        #endregion

        void OpenSystemTipLink()
        {
            // The link opens only when a tip exists and its URL is not blank.
            if (SystemTip != null && !IsBlankText(GetSystemTipUrl(SystemTip)))
            {
                InvokeHelperAction(GetSystemTipUrl(SystemTip));
            }
        }


        //备份数据库
        void BackupDb()
        {
            try
            {
                // Any failure is caught and reported by message instead of propagating. Without
                // the registry key or its value the program folder is used, as Environment does.
                var filepath = (string)CombinePaths((backupTarget ?? GetRootPath()).ToString(), GetText(257132));
                StartProcess(filepath);
            }
            catch
            {
                // Any exception from building the path or starting the process is shown as a
                // message, so none reaches the caller.
                ShowMessageBox(GetText(257160));
            }

        }

        public void Environment()
        {
            try
            {
                var AllUsersProfile = "";
                // Registry.GetValue returns null when the key or its value is missing, so the
                // root path is used then.
                var DataBase = ReadRegistryValue(GetText(21268), GetText(21340), null);
                if (DataBase != null)
                    AllUsersProfile = DataBase.ToString();
                else
                    AllUsersProfile = (string)GetRootPath();

                // The chosen folder is combined with a resource path segment, and the program
                // there is started.
                var output = (string)CombinePaths(AllUsersProfile, GetText(254200));
                StartProcess(output);
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the exception with its original stack trace, so the caller
                // receives any failure from here.
                throw;
            }
        }
    }
}
