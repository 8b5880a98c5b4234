/*
 * Left pane of the image quality view: it picks a cabinet or standalone view model from
 * ConstValue.Instance.IsCabinetTool and binds it as the DataContext. In cabinet mode it groups the
 * CollectModels list by ModeName and listens for multi-mode renames. A mouse press on the list
 * stores the clicked CollectModel, and the option menu items then act on that stored item.
 * Checkbox clicks are split into box clicks and row clicks using the press position recorded by
 * the preview handler. On a rename, clashing entries are removed, list entries are renamed, and
 * the receiver card's ChipListImageQuality dictionary is rebuilt around the list objects.
 */
using Common.Controls;
using Common.Log;
using Common.Params;
using Controls.MessageBox;
using ImageQualityEngine.MVVM;
using LangStrResource;
using Nova.DMLayer.Object;
using Nova.SampleFrameWork.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace ImageQualityEngine
{
    /// <summary>
    /// 画质左侧
    /// </summary>
    public partial class ImageQualityLeft : UserControl, IDisposable
    {
        /// <summary>保留候选框的点击位置</summary>
        private Point _clickPosition;
        /// <summary>候选框的宽度</summary>
        private const double _checkBoxWidth = 20;
        /// <summary>候选框的高度</summary>
        private const double _checkBoxHeight = 20;
        /// <summary>测试项VM</summary>
        private ImageQualityLeft_VM vm;
        /// <summary>右键单击的模式</summary>
        private CollectModel collectModel;
        /// <summary>
        /// Only the cabinet view model gets grouping and the rename subscription; the other view
        /// model gets neither.
        /// </summary>
        public ImageQualityLeft()
        {
            InitializeComponent();


            if (ConstValue.Instance.IsCabinetTool)
            {
                vm = new ImageQualityLeft_VM(this);

                // Grouping the default view by ModeName shows one group per mode, with one row per
                // CollectHz inside it.
                ICollectionView view = CollectionViewSource.GetDefaultView(vm.CollectModels);
                view.GroupDescriptions.Clear();
                view.GroupDescriptions.Add(new PropertyGroupDescription("ModeName"));
                // MutiModeRenameEvent is accessed through the type, so it holds a reference to
                // this control until Dispose(true) detaches the handler.
                ConstValue.MutiModeRenameEvent -= UpdateMutiModeName;
                ConstValue.MutiModeRenameEvent += UpdateMutiModeName;
            }
            else
                vm = new ImageQualityLeft_VM_exe();
            //DataContext只允许左侧的vm绑定
            DataContext = vm;
        }

        /// <summary>
        /// Opens the button's context menu to its right, offset 2 to the right and 22 down, and
        /// closes it first if it is already open.
        /// </summary>
        private void TestTextBox_Click(object sender, RoutedEventArgs e)
        {
            NovaButton btn = sender as NovaButton;
            if (btn != null && btn.ContextMenu != null)
            {
                //设置菜单显示出来的位置及大小
                ContextMenuService.SetPlacementTarget(btn.ContextMenu, btn);
                ContextMenuService.SetPlacement(btn.ContextMenu, System.Windows.Controls.Primitives.PlacementMode.Right);
                ContextMenuService.SetHorizontalOffset(btn.ContextMenu, 2);
                ContextMenuService.SetVerticalOffset(btn.ContextMenu, 22);
                if (btn.ContextMenu.IsOpen)
                {
                    btn.ContextMenu.IsOpen = false;
                }
                // The reopen is queued at Input priority, so it runs after the current click has
                // been handled rather than inside it.
                this.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        //下拉菜单的highlight，打开下拉菜单
                        if (btn != null && btn.ContextMenu != null)
                        {
                            ContextMenuService.SetPlacementTarget(btn.ContextMenu, btn);
                            btn.ContextMenu.IsOpen = true;
                        }
                    }), System.Windows.Threading.DispatcherPriority.Input);
            }
        }

        /// <summary>选项菜单点击后触发的事件</summary>
        private void opClick(object sender, RoutedEventArgs e)
        {
            // collectModel is set only by listview_MouseDown, so using the menu before any list
            // item has been clicked reaches this warning.
            if (collectModel == null)
            {
                NovaMessageBox.Show(ModeBase.GetLangStrEx("缺少触发项，请联系开发者。", "img_MissTrigger"), NovaMessageBoxImage.Warning);
                return;
            }
            // The MenuItem Name ("Import", "Export" or "delete") is the action key passed to the
            // view model.
            vm.CellLinkLabelCallbackCommand?.Execute(new Tuple<string, CollectModel>((sender as MenuItem).Name, collectModel));
        }
        /// <summary>选项的候选框点击事件</summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox itself is the command parameter, so the view model reads the clicked
            // item from the sender.
            vm.SelectItemsCommand?.Execute(sender);
        }

        /// <summary>
        /// _clickPosition is relative to the CheckBox and set on the preview press. A press inside
        /// the top-left 20x20 box counts as a box click. For example, (12, 8) runs the IsChecked
        /// command, while (150, 10) flips IsChecked here instead.
        /// </summary>
        private void check_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (_clickPosition.X <= _checkBoxWidth && _clickPosition.Y <= _checkBoxHeight)
            {
                //用户主动点击CheckBox，触发Clicked
                vm.IsChecked?.Execute(sender);
                // The result callback accepts the result and mode name and does nothing with them.
                vm.ActionResult = new Action<bool, string>((result, modename) => { bool r = result; });
            }
            else
                //用户单击餐位，影响CheckBox属性
                cb.IsChecked = !cb.IsChecked;

        }

        /// <summary>
        /// 选项列表项上右键时，确定被点击的item
        /// </summary>
        private void listview_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem lbi = UIHelper.GetElementUnderMouse<ListBoxItem>();
            // Clicking empty list space leaves the previously stored collectModel and
            // SelectCollectModel unchanged.
            if (lbi == null)
                return;

            //得到当前右键点击的mode,closehz,checked
            vm.SelectCollectModel = collectModel = listview.ItemContainerGenerator.ItemFromContainer(lbi) as CollectModel;
        }

        /// <summary>
        /// 多模式重命名更新ImageQuality数据
        /// </summary>
        /// <param name="orignalName">原模式名</param>
        /// <param name="newName">新模式名</param>
        private void UpdateMutiModeName(string orignalName, string newName)
        {
            // Handles a rename in three passes: it drops entries that already carry newName,
            // renames the entries, then rebuilds the receiver card dictionary by mode name and
            // frequency. For example, with [A-60, B-60, A-120] and A renamed to B, B-60 is removed
            // first, leaving B-60 and B-120.
            try
            {
                if (vm.CollectModels == null || !vm.CollectModels.Any())
                {
                    return;
                }

                //清理异常数据
                for (int i = vm.CollectModels.Count - 1; i >= 0; i--)
                {
                    // The loop walks backward so that RemoveAt does not shift an unvisited entry
                    // into the index just checked.
                    if (vm.CollectModels[i].ModeName == newName)
                    {
                        //正常情况下，vm.CollectModels重命名前不会存在newName的模式名
                        LogHelper.WriteLog("ImageQualityLeft.UpdateMutiModeName", $"清理异常画质引擎数据vm.CollectModels:" + $"{vm.CollectModels[i].ModeName}-{vm.CollectModels[i].CollectHz}", ErrLevel.Warn);
                        vm.CollectModels.RemoveAt(i);
                    }
                }


                // This dictionary is keyed by CollectModel objects; keys of other types are
                // skipped by the cleanup loop below.
                Dictionary<object, object> imageQualityRecord = CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality;
                // A missing or empty record only renames the list entries and regroups them.
                if (!(imageQualityRecord?.Any() ?? false))
                {
                    vm.CollectModels.Where(x => x.ModeName == orignalName)
                        .ToList().ForEach(x => x.ModeName = newName);
                    ICollectionView emptyRecordView = CollectionViewSource.GetDefaultView(vm.CollectModels);
                    emptyRecordView.GroupDescriptions.Clear();
                    emptyRecordView.GroupDescriptions.Add(new PropertyGroupDescription("ModeName"));
                    return;
                }

                // Copying the keys lets entries be removed from the dictionary while looping.
                var keys = imageQualityRecord.Keys.ToList();

                for (int i = keys.Count - 1; i >= 0; i--)
                {
                    CollectModel cm = keys[i] as CollectModel;
                    if (cm == null || cm.ModeName != newName)
                    {

                        continue;
                    }
                    LogHelper.WriteLog("ImageQualityLeft.UpdateMutiModeName", $"清理异常画质引擎数据ReceiverCard.ChipListImageQuality:" + $"{cm}", ErrLevel.Warn);
                    //保险起见，采集参数表里重命名过来的，不允许出现重名。按目前的开发，如果vm.CollectModels里重命名后的数据没去除，则imageQualityRecord不能包含修改前的
                    imageQualityRecord.Remove(cm);
                }


                //增量重命名vm.CollectModels，ChipListImageQuality
                vm.CollectModels.Where(x => x.ModeName == orignalName)
                    ?.ToList().ForEach(x => x.ModeName = newName);

                // Each list model is paired with the value whose key matches its ModeName and
                // CollectHz. Records with no matching list model are dropped, and list models with
                // no record are left out.
                Dictionary<object, object> newImageQualityRecord = new Dictionary<object, object>();
                foreach (var model in vm.CollectModels)
                {
                    var findPair =
                        imageQualityRecord.FirstOrDefault(x => (x.Key as CollectModel).ModeName == model.ModeName && (x.Key as CollectModel).CollectHz == model.CollectHz);
                    // FirstOrDefault returns a default pair with a null Value when nothing
                    // matches.
                    if (findPair.Value == null)
                    {
                        continue;
                    }
                    newImageQualityRecord.Add(model, findPair.Value);
                }
                // The rebuilt dictionary replaces the old one, so its keys are now the list's own
                // objects.
                CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality = newImageQualityRecord;
                // Clearing and re-adding the group description regroups the view so the headers
                // show the new names.
                ICollectionView view = CollectionViewSource.GetDefaultView(vm.CollectModels);
                view.GroupDescriptions.Clear();
                view.GroupDescriptions.Add(new PropertyGroupDescription("ModeName"));

            }
            catch (Exception ex)
            {

                // Failures are logged and not rethrown, so the code that raised the rename event
                // continues.
                LogHelper.WriteLog(new MsgInfo()
                {
                    Caption = "多模式重命名通知到箱体标定界面失败：",
                    Content = string.Format("异常类型为：{0}\n堆栈跟踪：{1}", ex.Message, ex.StackTrace),
                    ErrLevel = ErrLevel.Error
                });
            }
        }

        #region IDisposable Support
        /// <summary>
        /// The event is detached only on explicit Dispose, while the view model is disposed on both
        /// the explicit and finalizer paths.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ConstValue.MutiModeRenameEvent -= UpdateMutiModeName;
            }

            vm?.Dispose();
        }

        ~ImageQualityLeft()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization stops the finalizer from disposing the view model a second
            // time.
            GC.SuppressFinalize(this);
        }
        #endregion

        private void CheckBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The preview press fires before Click, so check_Click compares against the position
            // from this same press.
            _clickPosition = e.GetPosition(sender as CheckBox);
        }
    }
}
