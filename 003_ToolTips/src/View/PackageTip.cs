/*
 * Shows a borderless, topmost popup near the bottom-right of the primary screen with one row per
 * tracked PackageData held in SIPCDataStorage. A background thread, started by the port
 * constructor, loops over the stored packages. It answers folder-selection requests and decides
 * for each package whether its row must be removed, redrawn or added. The UI work goes to the
 * form's thread through Invoke. Rows are kept in msgList (newest first, list index equals row
 * position) and msgDic (guid to MsgPanel), spaced 32 px apart from y = 11. Row buttons write
 * Aborting or ToBeRebuild back to the storage, and the loop then reacts to that.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using ToolTips.Control;
using System.Threading;
using System.Timers;

namespace ToolTips.View
{
    public partial class PackageTip : Form
    {
        private MouseHook mh;

        private delegate void ControllerForm();

        private Thread newThread;

        /// <summary>
        /// Maps a package guid to its row panel; a guid is in here exactly when it is in msgList,
        /// since both are added and removed together.
        /// </summary>
        private Dictionary<string, MsgPanel> msgDic = new Dictionary<string, MsgPanel>();

        /// <summary>
        /// Row order, newest first: the guid at index i is drawn at y = 11 + i * 32.
        /// </summary>
        private List<string> msgList = new List<string>();

        /// <summary>
        /// False until the first row has added its 30 px step; later rows add 32 px. HidePackageMsg
        /// resets it when the last row goes.
        /// </summary>
        private bool IsFirst;

        /// <summary>
        /// Size restored by ShowWinform; HideWinform and every row change overwrite it.
        /// </summary>
        private Size windowSize = new Size(330, 62);

        /// <summary>
        /// Guards ShowWinform and HideWinform so that each one acts only on a real state change.
        /// </summary>
        private bool IsMin;

        /// <summary>
        /// Null until the first check, so the first IsAllDownload call always sets an icon.
        /// </summary>
        private bool? isAllDownloadShown;

        public PackageTip()
        {
            
        }

        /// <summary>
        /// The port is passed to SIPCDataStorage before the polling thread starts, so the thread's
        /// first reads go to an initialized storage.
        /// </summary>
        public PackageTip(int port)
        {
            InitializeComponent();
            SIPCDataStorage.InitializeClientDataStorage(port);
            // Starts hidden; the window appears only once a row is shown.
            HideWinform();
            // 330 x 62 becomes 313 x 24, the size ShowWinform would restore before any row changes
            // it.
            windowSize = new Size(windowSize.Width - 17, windowSize.Height - 38);
            newThread = new Thread(BuildApkThread);
            newThread.Name = "BuildApkThread" + Guid.NewGuid();
            // A background thread does not keep the process alive after the UI exits.
            newThread.IsBackground = true;
            newThread.Start();
        }

        private void PackageTip_Load(object sender, EventArgs e)
        {
            FormBorderStyle = FormBorderStyle.None;
            // The click handler hides the popup when the user clicks outside it.
            BindMouseHook();
            SetLocation();
        }

        private void mh_MouseClickEvent(object sender, MouseEventArgs e)
        {
            // e.X and e.Y are compared with the form's Location and Size, so a click anywhere
            // outside that rectangle hides the popup and closes the tray menu.
            if (e.Clicks > 0 && !IsMin)
            {
                Point location = Location;
                Size size = Size;
                if (e.X < location.X || e.X > location.X + size.Width || e.Y < location.Y || e.Y > location.Y + size.Height)
                {
                    HideWinform();
                    contextMenuStrip1.Hide();
                }
            }
        }

        private void BindMouseHook()
        {
            if (mh == null)
                mh = new MouseHook();
            mh.SetHook();
            // Removing before adding keeps a single subscription, because Rebuild calls this
            // method again.
            mh.MouseClickEvent -= new MouseHook.MouseClickHandler(mh_MouseClickEvent);
            mh.MouseClickEvent += new MouseHook.MouseClickHandler(mh_MouseClickEvent);
        }
        
        private void BuildApkThread()
        {
            // Polls with no wait between passes; each pass handles one folder request and then
            // every package.
            while (true)
            {
                Folder folder = SIPCDataStorage.GetValue<Folder>("Floder");
                // RequestStatus 1 asks for a folder; after the dialog it is set to 2 and written
                // back. An empty result leaves LastestPath unchanged but still sets Path to it.
                if (folder != null && folder.RequestStatus == 1)
                {
                    string result = SHBrowseForFloderDialog.ShowDialog("选择目录", folder.LastestPath);
                    if (!string.IsNullOrEmpty(result))
                    {
                        folder.LastestPath = result;
                    }
                    folder.Path = result;
                    folder.RequestStatus = 2;
                    SIPCDataStorage.SetValue<Folder>("Floder", folder);
                }
                List<PackageData> packages = SIPCDataStorage.GetList<PackageData>();
                bool allFinished = true;
                foreach (PackageData packageData in packages)
                {
                    if (packageData != null)
                    {
                        // A listed package whose status changed has its row removed first, and the
                        // show check below adds it back at the top with the new status.
                        if (IsNeedHideMsg(packageData))
                        {
                            HidePackageMsg(packageData);
                        }
                        if (IsNeedShowMsg(packageData))
                        {
                            // A package first shown while Pending is switched to Building with
                            // progress 0 and saved that way.
                            if (packageData.Status == PackageStatus.Pending)
                            {
                                packageData.Status = PackageStatus.Building;
                                packageData.Progress = 0.0;
                            }
                            // Clearing the flag and saving it stops the next pass from redrawing
                            // the same row again.
                            packageData.IsStatusChange = false;
                            SIPCDataStorage.SetValue<PackageData>(packageData.Guid, packageData);
                            ShowPackageMsg(packageData);
                        }

                        if (packageData.Status != PackageStatus.Finished)
                        {
                            allFinished = false;
                        }
                    }
                }
                // True only when at least one package exists and every non-null one is Finished;
                // an empty list counts as not finished.
                IsAllDownload((packages.Count > 0) & allFinished);
            }
        }
        private void SetLocation()
        {
            // With a 1920 px working area and a 313 px wide form, x = 1920 - 313 - 100 = 1507; y
            // keeps 5 px above the working area's bottom.
            int x = (Screen.PrimaryScreen.WorkingArea.Size.Width - Size.Width) - 100;
            int y = (Screen.PrimaryScreen.WorkingArea.Size.Height - Size.Height) - 5;
            Location = new Point(x, y);
        }
        private bool IsNeedShowMsg(PackageData packageData)
        {
            // Aborting and ToBeRebuild packages are never shown; any other package is shown when
            // it is new to the list or its status changed.
            return (packageData.Status != PackageStatus.Aborting) && (packageData.Status != PackageStatus.ToBeRebuild) && (packageData.IsStatusChange || (!msgList.Contains(packageData.Guid)));
        }

        private bool IsNeedHideMsg(PackageData packageData)
        {
            return (packageData.IsStatusChange && msgList.Contains(packageData.Guid));
        }

        private void IsAllDownload(bool isAllDownload)
        {
            if (InvokeRequired)
            {
                // Called from the polling thread, so the call is re-run on the UI thread; Invoke
                // waits until it finishes.
                GetIsAllDownload getIsAllDownload = IsAllDownload;
                this.Invoke(getIsAllDownload, new object[] { isAllDownload });
            }
            else
            {
                // The icon is loaded only when the state changes, not on every pass of the loop.
                if (isAllDownloadShown == isAllDownload)
                    return;
                isAllDownloadShown = isAllDownload;
                if (isAllDownload)
                {
                    // complete.ico when everything is finished, dl.ico otherwise; a missing file
                    // leaves the current icon.
                    string path = Application.StartupPath + "/image/complete.ico";
                    if (File.Exists(path))
                        notifyIcon.Icon = new System.Drawing.Icon(path);
                }
                else
                {
                    string path = Application.StartupPath + "/image/dl.ico";
                    if (File.Exists(path))
                        notifyIcon.Icon = new System.Drawing.Icon(path);
                }
            }
        }

        private void ShowPackageMsg(PackageData packageData)
        {
            if (InvokeRequired)
            {
                SetPackageData setPackageData = ShowPackageMsg;
                this.Invoke(setPackageData, new object[] { packageData });
            }
            else
            {
                
                if (packageData.Status == PackageStatus.Finished)
                {
                    notifyIcon.Visible = true;
                    // The balloon is requested for 3000 ms with the package name and a success
                    // text.
                    notifyIcon.ShowBalloonTip(3000, "", packageData.Name + "APK生成成功", ToolTipIcon.Info);
                }
                MsgPanel msgPanel = new MsgPanel();
                if (!msgDic.ContainsKey(packageData.Guid))
                {
                    // Inserting at index 0 places the newest package in the top row and pushes
                    // every existing row down by one.
                    msgList.Insert(0, packageData.Guid);
                    msgDic.Add(packageData.Guid, msgPanel);
                }
                ShowWinform();
                int initSize = 32;
                // From a starting height h, the first row makes it h + 30 and a second row makes
                // it h + 62.
                if (!IsFirst)
                {
                    Size = new Size(Width, initSize + Height - 2);
                    IsFirst = true;

                }
                else
                {
                    Size = new Size(Width, initSize + Height);
                }
                SetLocation();
                // The new row goes at y = 11; the loop below redraws rows 1 and up at 11 + i * 32,
                // e.g. 43 and 75, using fresh data from the storage.
                SetMsgPanel(packageData, 11, msgPanel);
                windowSize = Size;
                for (int i = 1; i < msgList.Count; i++)
                {
                    string rowGuid = msgList[i];
                    if (msgDic.ContainsKey(rowGuid))
                    {
                        MsgPanel rowPanel = msgDic[rowGuid];
                        if (rowPanel != null)
                        {
                            PackageData rowData = SIPCDataStorage.GetValue<PackageData>(rowGuid);
                            SetMsgPanel(rowData, 11 + (i * initSize), rowPanel);
                        }
                    }
                }
            }
        }

        private void HidePackageMsg(PackageData packageData)
        {
            if (InvokeRequired)
            {
                SetPackageData setPackageData = HidePackageMsg;
                this.Invoke(setPackageData, new object[] { packageData });
            }
            else
            {
                if (!msgDic.ContainsKey(packageData.Guid))
                {
                    return;
                }
                MsgPanel msgPanel = msgDic[packageData.Guid];
                if (msgPanel == null)
                {
                    return;
                }
                ShowWinform();
                // The removed row's index is where the rows below start moving up: each following
                // row is redrawn one slot higher.
                int index = msgList.IndexOf(packageData.Guid);
                msgList.Remove(packageData.Guid);
                msgDic.Remove(packageData.Guid);
                int initSize = 32;
                if (msgList.Count == 0)
                {
                    IsFirst = false;
                }
                else
                {
                    for (int i = index; i < msgList.Count; i++)
                    {
                        string rowGuid = msgList[i];
                        if (msgDic.ContainsKey(rowGuid))
                        {
                            MsgPanel rowPanel = msgDic[rowGuid];
                            if (rowPanel == null)
                            {
                                continue;
                            }
                            PackageData rowData = SIPCDataStorage.GetValue<PackageData>(rowGuid);
                            SetMsgPanel(rowData, 11 + (index * initSize), rowPanel);
                        }
                        // The index advances even for a skipped row, so every row keeps the slot
                        // that matches its list position.
                        index++;
                    }
                }
                // The last row takes back the 2 px smaller step of the first.
                Height -= msgList.Count == 0 ? initSize - 2 : initSize;
                windowSize = Size;
                SetLocation();
                // The panel is taken off the form and disposed only after the remaining rows have
                // been moved.
                Controls.Remove(msgPanel);
                msgPanel.Dispose();
                // Hides the window when no rows remain, otherwise keeps it shown, and re-anchors
                // it to the bottom-right corner.
                ShowOrHideForm();
            }
        }

        private void SetMsgPanel(PackageData packageData, int yLocation, MsgPanel msgPanel)
        {
            // Pending, Aborting and ToBeRebuild leave the panel untouched and do not add it to the
            // form. Each other case sets text, button size, position and image, and puts a handler
            // on the button.
            switch (packageData.Status)
            {
                case PackageStatus.Pending:
                case PackageStatus.Aborting:
                case PackageStatus.ToBeRebuild:
                    break;
                case PackageStatus.Building:
                    msgPanel.MsgLabel.Text = GetShort(packageData.Name) + "生成中……";
                    msgPanel.Btn.Text = "取消";
                    msgPanel.Btn.Size = new Size(45, 25);
                    // The Tag holds the guid that CancelBuild reads; in the Finished case it holds
                    // the .apk path that OpenFile reads instead.
                    msgPanel.Btn.Tag = packageData.Guid;
                    msgPanel.Btn.Location = new Point(252, 5);
                    string path = Application.StartupPath + "/image/67.png";
                    if (File.Exists(path))
                    {
                        // The previous image is disposed before the new one replaces it, since the
                        // same panel is redrawn on every move.
                        msgPanel.Btn.BackgroundImage?.Dispose();
                        msgPanel.Btn.BackgroundImage = System.Drawing.Image.FromFile(path);
                    }

                    // Removing before adding keeps one CancelBuild handler on a panel that is
                    // redrawn many times.
                    msgPanel.Btn.Click -= new System.EventHandler(CancelBuild);
                    msgPanel.Btn.Click += new System.EventHandler(CancelBuild);
                    msgPanel.Location = new Point(-3, yLocation);
                    msgPanel.Name = "";
                    msgPanel.BringToFront();
                    Controls.Add(msgPanel);
                    break;
                case PackageStatus.Finished:
                    msgPanel.MsgLabel.Text = GetShort(packageData.Name) + "生成成功";
                    msgPanel.Btn.Text = "打开文件位置";
                    msgPanel.Btn.Size = new Size(115, 25);
                    msgPanel.Btn.Location = new Point(182, 5);
                    // A null Path gives just the file name, e.g. "demo.apk".
                    msgPanel.Btn.Tag = Path.Combine(packageData.Path ?? "", packageData.Name + ".apk");
                    string path1 = Application.StartupPath + "/image/115.png";
                    if (File.Exists(path1))
                    {
                        msgPanel.Btn.BackgroundImage?.Dispose();
                        msgPanel.Btn.BackgroundImage = System.Drawing.Image.FromFile(path1);
                    }

                    msgPanel.Btn.Click -= new System.EventHandler(OpenFile);
                    msgPanel.Btn.Click += new System.EventHandler(OpenFile);
                    msgPanel.Location = new Point(-3, yLocation);
                    msgPanel.Name = "";
                    msgPanel.BringToFront();
                    Controls.Add(msgPanel);
                    break;
                case PackageStatus.Fail:
                    msgPanel.MsgLabel.Text = GetShort(packageData.Name) + "生成失败";
                    msgPanel.Btn.Text = "重新生成";
                    msgPanel.Btn.Size = new Size(80, 25);
                    msgPanel.Btn.Tag = packageData.Guid;
                    msgPanel.Btn.Location = new Point(217, 5);
                    string path2 = Application.StartupPath + "/image/91.png";
                    if (File.Exists(path2))
                    {
                        msgPanel.Btn.BackgroundImage?.Dispose();
                        msgPanel.Btn.BackgroundImage = System.Drawing.Image.FromFile(path2);
                    }

                    msgPanel.Btn.Click -= new System.EventHandler(Rebuild);
                    msgPanel.Btn.Click += new System.EventHandler(Rebuild);
                    msgPanel.Location = new Point(-3, yLocation);
                    msgPanel.Name = "";
                    msgPanel.BringToFront();
                    Controls.Add(msgPanel);
                    break;
                default:
                    break;
            }   
        }

        private void ShowOrHideForm()
        {
            if (msgList.Count> 0)
            {
                ShowWinform();
            }
            else
            {
                HideWinform();
            }
            SetLocation();
        }


        private void ShowWinform()
       {
            // Restores the saved size only when the window is hidden and at least one row exists;
            // otherwise nothing happens.
            if (IsMin && msgList.Count > 0)
            {
                IsMin = false;
                Size = windowSize;
                SetVisibleCore(true);
                ShowInTaskbar = false;
                WindowState = System.Windows.Forms.FormWindowState.Normal;
                SetLocation();
            }
        }

        private void HideWinform()
        {
            if (!IsMin)
            {
                IsMin = true;
                // The current size is saved before minimizing so that ShowWinform can bring it
                // back.
                windowSize = Size;
                WindowState = System.Windows.Forms.FormWindowState.Minimized;
                SetVisibleCore(false);
            }
       }

        private void NotifyMouseDoubleClick(object sender, MouseEventArgs e)
        {
            ShowWinform();
        }

        private void NotifyRightClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                contextMenuStrip1.Show(System.Windows.Forms.Control.MousePosition);
            }
        }

        private void F_Main_FormClosing(object sender, EventArgs e)
        {
            // Each stored package is written back as Aborting with IsStatusChange set before the
            // process is ended.
            List<PackageData> list = SIPCDataStorage.GetList<PackageData>();
            if (list != null)
            {
                foreach (PackageData packageData in list)
                {
                    packageData.Status = PackageStatus.Aborting;
                    packageData.IsStatusChange = true;
                    SIPCDataStorage.SetValue<PackageData>(packageData.Guid, packageData);
                }
            }
            System.Diagnostics.Process.GetCurrentProcess().Kill();
            System.Environment.Exit(0); 
        }

        private void CancelBuild(object sender, EventArgs e)
        {
            // The Tag was set to the package guid by SetMsgPanel in the Building case.
            string guid = ((Button)sender).Tag.ToString();
            PackageData packageData = SIPCDataStorage.GetValue<PackageData>(guid);
            // An Aborting status with the change flag makes the polling loop remove this row on
            // its next pass.
            packageData.Status = PackageStatus.Aborting;
            packageData.IsStatusChange = true;
            SIPCDataStorage.SetValue<PackageData>(guid, packageData);
        }

        private void OpenFile(object sender, EventArgs e)
        {
            string path = ((Button)sender).Tag.ToString();
            // Opens Explorer with the built file selected in its folder.
            System.Diagnostics.Process.Start("Explorer", "/select," + path);
        }

        private void Rebuild(object sender, EventArgs e)
        {
            string guid = ((Button)sender).Tag.ToString();
            PackageData packageData = SIPCDataStorage.GetValue<PackageData>(guid);
            // Marks the package for rebuild with progress reset; the polling loop then removes its
            // row, because ToBeRebuild is never shown.
            packageData.Status = PackageStatus.ToBeRebuild;
            packageData.IsStatusChange = true;
            packageData.Progress = 0.0;

            SIPCDataStorage.SetValue<PackageData>(guid, packageData);
            BindMouseHook();
        }

        /// <summary>
        /// Null gives ""; up to 6 characters are wrapped whole in 【】; longer names keep 6
        /// characters, e.g. "ABCDEFGH" gives "【ABCDEF...】".
        /// </summary>
        private string GetShort(string text)
        {
            if (text == null)
            {
                return "";
            }
            if (text.Length <= 6)
            {
                return "【" + text + "】";
            }
            return "【" + text.Substring(0, 6) + "...】";
        }
        /// <summary>
        /// These delegate signatures match IsAllDownload, ShowPackageMsg and HidePackageMsg, so
        /// those methods can pass themselves to Invoke.
        /// </summary>
        private delegate void GetIsAllDownload(bool isAllDownload);
        private delegate void SetPackageData(PackageData packageData);
    }
}
