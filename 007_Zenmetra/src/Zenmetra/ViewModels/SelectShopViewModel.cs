/*
 * Builds the shop-picker tree for a view bound to TreeNodes and SelectedShop. Init reads every
 * shop from ShopLoader and splits them by IsCustomize into two group nodes. It then marks as
 * selected the leaf whose ShopId matches SelectedShop. TreeNodes must hold a collection before
 * Init runs, and SelectedShop must be set beforehand for its shop to be highlighted.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Zenmetra.Models;

using Zenmetra.BLL;
using LoginSupport;

namespace Zenmetra.ViewModels
{
    public class SelectShopViewModel : ZenmetraViewModel
    {

        /// <summary>
        /// Init only appends to this collection, so calling it twice adds a second copy of every
        /// group node.
        /// </summary>
        ObservableCollection<PropertyNodeItem> _treeNodes;
        public ObservableCollection<PropertyNodeItem> TreeNodes
        {
            get { return _treeNodes; }
            set
            {
                // Raising only on a real change keeps bound views from refreshing when the same
                // collection is assigned again.
                if (_treeNodes != value)
                {
                    _treeNodes = value;
                    this.RaisePropertyChanged("TreeNodes");
                }
            }
        }

        ShopInfo _selectedShop;
        public ShopInfo SelectedShop
        {
            get
            {
                return _selectedShop;
            }
            set
            {
                // The match in Init uses ShopId, so setting this to a different ShopInfo object
                // with the same id still selects that shop.
                if (_selectedShop != value)
                {
                    _selectedShop = value;
                    this.RaisePropertyChanged("SelectedShop");
                }
            }
        }

        //加载TreeList数据
        public void Init()
        {
            // This group node is always added and marked selected, even when no shop falls into
            // it.
            var thirdNode = new PropertyNodeItem();
            thirdNode.DisplayName = "without warehouse shops";
            thirdNode.Tag = "Image/32X32/CITY.png";
            thirdNode.ToolTipText = "without warehouse shops";
            thirdNode.Icon = "Image/16X16/WAREHOUSE.png";
            thirdNode.IsSelected = true;
            TreeNodes.Add(thirdNode);

            List<LoginInfo> third = new List<LoginInfo>();
            List<LoginInfo> fourth = new List<LoginInfo>();
            foreach (var info in ShopLoader.LoadShopCollection())
            {
                // Customized shops go under the second group and all others under the first.
                if (info.IsCustomize)
                {
                    fourth.Add(info);
                }
                else
                {
                    third.Add(info);
                }
            }

            PropertyNodeItem threeNode = null;
            PropertyNodeItem selectedNode = null;

            if (third.Count > 0)
            {
                for (int i = 0; i < third.Count; i++)
                {
                    threeNode = new PropertyNodeItem();
                    threeNode.DisplayName = third[i].ToString();
                    // Group nodes keep an image path in Tag, while leaf nodes keep their
                    // LoginInfo.
                    threeNode.Tag = (third[i]);
                    threeNode.Icon = "Image/16X16/WAREHOUSE.png";
                    threeNode.ToolTipText = string.Format("{0}({1})", third[i].ShopIdent, third[i].ShopName, third[i].ShopUrl);
                    thirdNode.Children.Add(threeNode);

                    // This is true only when SelectedShop is set and its ShopId equals this
                    // shop's.
                    if (!((this.SelectedShop == null) || this.SelectedShop.ShopId != third[i].ShopId))
                    {
                        selectedNode = threeNode;
                    }
                }
            }

            // The second group is added only when at least one customized shop exists.
            if (fourth.Count > 0)
            {
                var fourthNode = new PropertyNodeItem();
                fourthNode.DisplayName = "national shops";
                fourthNode.Tag = "Image/32X32/ABROAD5.png";
                fourthNode.ToolTipText = "national shops";
                fourthNode.Icon = "Image/16X16/WAREHOUSE.png";
                TreeNodes.Add(fourthNode);

                for (int i = 0; i < fourth.Count; i++)
                {
                    threeNode = new PropertyNodeItem();
                    threeNode.DisplayName = fourth[i].ToString();
                    threeNode.Tag = (fourth[i]);
                    threeNode.Icon = "Image/16X16/WAREHOUSE.png";
                    threeNode.ToolTipText = string.Format("{0}({1})", fourth[i].ShopName, fourth[i].ShopUrl);
                    fourthNode.Children.Add(threeNode);

                    // A later match overwrites selectedNode, so if both groups hold the id, the
                    // customized leaf wins.
                    if (!((this.SelectedShop == null) || this.SelectedShop.ShopId != fourth[i].ShopId))
                    {
                        selectedNode = threeNode;
                    }
                }
            }

            // The matched leaf is selected in addition to the first group node.
            if (selectedNode != null)
            {
                selectedNode.IsSelected = true;
            }
        }
    }
}
