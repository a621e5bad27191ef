/*
 * The general settings page. ConfigToForm copies the log folder, history count, menu, message,
 * paging and ● account values from a config into its controls, and FormToConfig writes them back.
 * Writing back may also move the log folder: old logs are copied to a new folder that passes the
 * checks, and LogPath switches only after the copy succeeds.
 */
using System;
using Lorvotor.Windows;
using Lorvotor._2ch;
using Lorvotor.Common;
using belnoro.Windows.Uc;
using System.Windows.Forms;

namespace Y2
{
    public partial class UcSettingSystem : UcSettingBase
    {
        #region Constructor
        public UcSettingSystem()
        {
            InitializeComponent();
            if (Util.InDesigner)
            {
                return;
            }



            // The IME setting for the ID and password boxes is applied only outside the designer.
            textBox8.ImeMode = Lorvotor.Windows.ImeMode.NoControl; textBox9.ImeMode = Lorvotor.Windows.ImeMode.NoControl;
        }
        #endregion

        public override void ConfigToForm(_2chConfig config)
        {
            fileSelectControl1.Path = config.LogPath;

            numericBox2.Value = config.HistoryMax;
            checkBox3.Checked = config.FullScreenWithoutMenu;
            checkBox4.Checked = config.MessageAutoFit;
            numericBox5.Value = config.MessageFontSize;
            checkBox6.Checked = config.LongResPaging;

            checkBox7.Checked = config.MaruUse;
            // The ID and password boxes are enabled only while the ● checkbox is ticked.
            textBox8.Enabled = checkBox7.Checked;
            textBox9.Enabled = checkBox7.Checked;
            textBox8.Text = config.MaruId;
            textBox9.Text = config.MaruPass;

        }
        public override void FormToConfig(_2chConfig config)
        {
            // The log folder changes only if the new path exists, is not a root, has none of the
            // listed attributes, and is neither the application root, Program Files nor a folder
            // inside the log folder. Any rejection keeps the old LogPath.
            if (!config.LogPath.Equals(fileSelectControl1.Path))
            {
                // ログフォルダ変更
                string path = fileSelectControl1.Path;
                if (!System.IO.Directory.Exists(path))
                {
                    MessageBox.Show(string.Format("フォルダ：{0} は存在しません!", path));
                }
                else
                {
                    // Root folders are matched exactly: \ as is, and \Storage Card ignoring case.
                    if (path.Equals("\\Storage Card", StringComparison.CurrentCultureIgnoreCase)
                        || path.Equals("\\") )
                    {
                        MessageBox.Show(string.Format("ログフォルダ設定：ルートディレクトリは指定できません!", path));
                    }
                    else
                    {
                        System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(path);
                        // The subfolder test normalizes slashes and appends a separator. With a
                        // LogPath of \My Documents\log, \My Documents\log\sub is rejected but \My
                        // Documents\log2 passes. RootPath is read from the shared manager's
                        // Config, not from the config passed in.
                        if ((dir.Attributes & (System.IO.FileAttributes.ReadOnly | System.IO.FileAttributes.Hidden | System.IO.FileAttributes.System | System.IO.FileAttributes.Temporary)) != 0
                            || path.Equals(Lorvotor._2ch._2chManager.Instance.Config.RootPath)
                            || path.Equals("\\Program Files", StringComparison.CurrentCultureIgnoreCase)
                            || path.Replace('/', '\\').StartsWith(config.LogPath.Replace('/', '\\') + "\\", StringComparison.CurrentCultureIgnoreCase)
                            )
                        {
                            MessageBox.Show(string.Format("ログフォルダ設定：このフォルダは指定できません!", path));

                        }
                        else
                        {
                            bool logCopied = true;
                            try
                            {
                                // If the old folder no longer exists, nothing is copied and
                                // LogPath switches directly.
                                if (System.IO.Directory.Exists(config.LogPath))
                                {
                                    Util.CopyDirectory(config.LogPath, path);
                                    // The old folder is deleted only when it is the default log
                                    // folder under RootPath; any other old folder stays after
                                    // copying.
                                    string oldpath = config.RootPath + "\\log";
                                    // A delete that fails partway leaves the copy in use.
                                    if (config.LogPath.Equals(oldpath))
                                    {
                                        try { System.IO.Directory.Delete(config.LogPath, true); } catch (Exception) { }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                // A failed copy keeps the old LogPath.
                                MessageBox.Show(string.Format("フォルダ：{0} にログを作成できません!", path));
                                logCopied = false;
                            }
                            if (logCopied)
                            {
                                // ログフォルダの変更を行う
                                config.LogPath = path;
                                // TextMeasure is re-initialized with the new folder as soon as
                                // LogPath changes.
                                TextMeasure.Initialize(path);
                            }
                        }
                    }
                }
            }


            // These values are written whether or not the log folder change was accepted.
            config.HistoryMax = (int)numericBox2.Value;
            config.FullScreenWithoutMenu = checkBox3.Checked;
            config.MessageAutoFit = checkBox4.Checked;
            config.MessageFontSize = (int)numericBox5.Value;
            config.LongResPaging = checkBox6.Checked;
            config.MaruUse = checkBox7.Checked;
            config.MaruId = textBox8.Text;
            config.MaruPass = textBox9.Text;
        }

        #region Override
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
        }
        #endregion

        /// <summary>
        /// Keeps the two account boxes in step with the checkbox while the page is open.
        /// </summary>
        private void checkBox7_CheckStateChanged(object sender, EventArgs e)
        {
            textBox8.Enabled = checkBox7.Checked;
            textBox9.Enabled = checkBox7.Checked;
        }

    }
}
