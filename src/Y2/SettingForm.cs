/*
 * A settings dialog that hosts up to three setting pages in one slot. It builds the first page in
 * the constructor and each other page when it is first chosen from the menu. Assigning Config
 * pushes the config into every page built so far, and a page built later loads it when created. On
 * close with OK, every built page, visible or hidden, writes its values back, and any other close
 * leaves the config alone.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using Lorvotor._2ch;

#endregion

namespace Y2
{
	/// <summary>
	/// Form control class.
	/// </summary>
	public class SettingForm : Form
	{
		#region Constructor and Destructor

        /// <summary>
        /// Indexed by page number 0 to 2 to match ShowSetting and the menu; null means that page
        /// has not been built yet.
        /// </summary>
        private UcSettingBase[] m_Items = new UcSettingBase[3];

		/// <summary>
		/// Form constructor. Form controls are initialized here.
		/// </summary>
		public SettingForm()
		{
			InitializeComponent();

            SuspendLayout();
            // Page 0 is built and shown without loading config, which it receives once Config is
            // assigned.
            m_Items[0] = new Y2.UcSettingSystem();
            m_Items[0].Dock = DockStyle.Fill;
            m_Items[0].Visible = true;
            Controls.Add(m_Items[0]);

            Closed += new EventHandler(SettingForm_Closed);

            ResumeLayout();
		}

        #region Properties
        public _2chConfig Config
        {
            set
            {
                m_Config = value;
                ConfigToForm();
            }
            get
            {
                return m_Config;
            }
        }
        #endregion

        /// <summary>
        /// Hides every other built page, then shows page no. On first use the page is built first:
        /// docked, hidden, added, filled from m_Config, and only then made visible, under a wait
        /// cursor.
        /// </summary>
        private void ShowSetting(int no)
        {
            SuspendLayout();
            for (int i = 0; i < m_Items.Length; ++i)
            {
                if (i != no)
                {
                    if (m_Items[i] != null)
                    {
                        m_Items[i].Visible = false;
                    }
                }
            }
            for (int i = 0; i < m_Items.Length; ++i)
            {
                if (i == no)
                {
                    if (m_Items[i] == null)
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        switch (i)
                        {
                            case 0: m_Items[i] = new Y2.UcSettingSystem(); break;
                            case 1: m_Items[i] = new Y2.UcSettingView(); break;
                            case 2: m_Items[i] = new UcSettingKey(); break;
                        }
                        m_Items[i].Visible = false;
                        m_Items[i].Dock = DockStyle.Fill;
                        // Only the key page gets a reference to this form, and it gets it before
                        // being added or loaded.
                        if (i == 2)
                        {
                            UcSettingKey ctl = (UcSettingKey)m_Items[i];
                            ctl.Initialize(this);
                        }
                        Controls.Add(m_Items[i]);
                        m_Items[i].ConfigToForm(m_Config);
                        // Lets queued window messages run before the new page is made visible.
                        Application.DoEvents();
                        m_Items[i].Visible = true;
                        Cursor.Current = Cursors.Default;
                    }
                    else
                    {
                        m_Items[i].Visible = true;
                    }
                }
            }
            // Read by the menu popup to tick the current page. An index outside 0 to 2 hides every
            // page and ticks none.
            m_CurrentSetting = no;
            this.ResumeLayout();
        }

        private void SettingForm_Closed(object sender, EventArgs e)
        {
            // This is the only place edits are committed. Setting DialogResult from the OK or
            // Cancel menu item closes the modal form and leads here.
            if (DialogResult == DialogResult.OK)
            {
                FormToConfig();
            }
        }

        private void ConfigToForm()
        {
            foreach (UcSettingBase item in m_Items)
            {
                if (item != null)
                {
                    item.ConfigToForm(m_Config);
                }
            }
        }

        private void FormToConfig()
        {
            foreach (UcSettingBase item in m_Items)
            {
                if (item != null)
                {
                    item.FormToConfig(m_Config);
                }
            }
        }

        private void menuItemOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void menuItemSelect_Popup(object sender, EventArgs e)
        {
            menuItemSystem.Checked = m_CurrentSetting == 0;
            menuItemView.Checked = m_CurrentSetting == 1;
            menuItemKey.Checked = m_CurrentSetting == 2;
        }

        private void menuItemSystem_Click(object sender, EventArgs e)
        {
            ShowSetting(0);
        }

        private void menuItemView_Click(object sender, EventArgs e)
        {
            ShowSetting(1);
        }

        private void menuItemKey_Click(object sender, EventArgs e)
        {
            ShowSetting(2);
        }


        private Lorvotor._2ch._2chConfig m_Config;
        private int m_CurrentSetting = 0;
        #endregion

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItemOk = new System.Windows.Forms.MenuItem();
			this.menuItemSelect = new System.Windows.Forms.MenuItem();
			this.menuItemSystem = new System.Windows.Forms.MenuItem();
			this.menuItemView = new System.Windows.Forms.MenuItem();
			this.menuItemKey = new System.Windows.Forms.MenuItem();
			this.menuItemSeparator = new System.Windows.Forms.MenuItem();
			this.menuItemCancel = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// mainMenu1
			this.mainMenu1.MenuItems.Add(this.menuItemOk);
			this.mainMenu1.MenuItems.Add(this.menuItemSelect);
			// menuItemOk
			this.menuItemOk.Text = "OK";
			this.menuItemOk.Click += new System.EventHandler(this.menuItemOk_Click);
			// menuItemSelect
			this.menuItemSelect.MenuItems.Add(this.menuItemSystem);
			this.menuItemSelect.MenuItems.Add(this.menuItemView);
			this.menuItemSelect.MenuItems.Add(this.menuItemKey);
			this.menuItemSelect.MenuItems.Add(this.menuItemSeparator);
			this.menuItemSelect.MenuItems.Add(this.menuItemCancel);
			this.menuItemSelect.Text = "設定切り替え";
			this.menuItemSelect.Popup += new System.EventHandler(this.menuItemSelect_Popup);
			// menuItemSystem
			this.menuItemSystem.Text = "基本";
			this.menuItemSystem.Click += new System.EventHandler(this.menuItemSystem_Click);
			// menuItemView
			this.menuItemView.Text = "表示";
			this.menuItemView.Click += new System.EventHandler(this.menuItemView_Click);
			// menuItemKey
			this.menuItemKey.Text = "キー";
			this.menuItemKey.Click += new System.EventHandler(this.menuItemKey_Click);
			// menuItemSeparator
			this.menuItemSeparator.Text = "-";
			// menuItemCancel
			this.menuItemCancel.Text = "キャンセル";
			this.menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(131F, 131F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 266);
			this.KeyPreview = true;
			this.Menu = this.mainMenu1;
			this.Name = "SettingForm";
			this.Text = "設定";
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItemOk;
        private System.Windows.Forms.MenuItem menuItemSelect;
        private System.Windows.Forms.MenuItem menuItemSystem;
        private System.Windows.Forms.MenuItem menuItemView;
        private System.Windows.Forms.MenuItem menuItemKey;
        private System.Windows.Forms.MenuItem menuItemSeparator;
        private System.Windows.Forms.MenuItem menuItemCancel;
	}
}
