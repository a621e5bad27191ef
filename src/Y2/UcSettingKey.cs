/*
 * Settings page for key bindings. Initialize adds, once, a label and a KeyBindCtl for each
 * _2chFunction value from 1 to 23, and the two transfer methods copy keys per function between
 * those controls and the shared _2chManager.Instance.KeyBind table. Controls are matched to
 * functions only by the name "key" plus the function's number, so Initialize has to run before
 * ConfigToForm or FormToConfig can find any of them.
 */
using System;
using System.Windows.Forms;
using Lorvotor._2ch;

namespace Y2
{
    public class UcSettingKey : UcSettingBase
    {
        bool m_Initialized;
        private System.ComponentModel.IContainer components;
        public UcSettingKey()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Focus is forwarded to the first child whose TabIndex is 1; Initialize gives that index
        /// to the KeyBindCtl of function 1.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            foreach( Control c in Controls )
            {
                if(c.TabIndex==1 )
                {
                    c.Focus();
                    return;
                }
            }
        }
        public void Initialize(Form f)
        {
            // The guard keeps repeated calls from adding a second set of controls.
            if(m_Initialized)return;
            m_Initialized=true;

            SuspendLayout();
            for(int i=1; i<24; ++i )
            {
                _2chFunction func=(_2chFunction)i;
                // Each value's label text comes from the DescriptionAttribute on its enum member,
                // read by reflection. Every value from 1 through 23 must be a named member
                // carrying that attribute, or the indexing below throws.
                System.Reflection.MemberInfo[] member_list=func.GetType().GetMember(func.ToString());
                object[] list=member_list[0].GetCustomAttributes(typeof(Lorvotor._2ch.DescriptionAttribute),false);

                Label l=new Label();
                l.Text=((Lorvotor._2ch.DescriptionAttribute)list[0]).Text;
                l.Name="label"+i.ToString();
                l.Size=new System.Drawing.Size(1,1);
                
                belnoro.Windows.Uc.KeyBindCtl c=new belnoro.Windows.Uc.KeyBindCtl();
                // The name "key" plus the number is how GetKeyBindCtl finds this control later.
                c.Name="key"+i.ToString();
                c.Form=f;
                c.TabIndex=i;
                c.Size=new System.Drawing.Size(1,1);

                Controls.Add(l);
                Controls.Add(c);

                l.Location=new System.Drawing.Point(0,0);
                c.Location=new System.Drawing.Point(0,0);
            }
            ResumeLayout();
        }
        public override void ConfigToForm(_2chConfig config)
        {
            System.Collections.Generic.Dictionary<_2chFunction,System.Collections.Generic.List<Keys>>
                table=_2chManager.Instance.KeyBind;

            // Only the first two keys of each function are shown. A function without a control is
            // skipped, and an empty list leaves the control as it was.
            foreach( _2chFunction func in table.Keys )
            {
                belnoro.Windows.Uc.KeyBindCtl c=GetKeyBindCtl(func);
                System.Collections.Generic.List<Keys> list=table[func];
                if(c!=null)
                {
                    if(list.Count>=1)c.Key1=list[0];
                    if(list.Count>=2)c.Key2=list[1];
                }
            }
        }
        private belnoro.Windows.Uc.KeyBindCtl GetKeyBindCtl(_2chFunction func)
        {
            foreach(Control c in Controls )
            {
                if(c is belnoro.Windows.Uc.KeyBindCtl)
                {
                    if(c.Name=="key"+((int)func).ToString())
                    {
                        return (belnoro.Windows.Uc.KeyBindCtl)c;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Writes into the shared table in place: an existing list is cleared and refilled, so
        /// anything holding that list sees the change. Each function from 1 through 23 that has a
        /// control ends with exactly two entries, Key1 then Key2.
        /// </summary>
        public override void FormToConfig(_2chConfig config)
        {
            System.Collections.Generic.Dictionary<_2chFunction,System.Collections.Generic.List<Keys>>
                table=_2chManager.Instance.KeyBind;
            for(int i=1; i<24; ++i )
            {
                _2chFunction func=(_2chFunction)i;
                belnoro.Windows.Uc.KeyBindCtl c=GetKeyBindCtl(func);
                if(c!=null )
                {
                    if( table.ContainsKey(func))
                    {
                        System.Collections.Generic.List<Keys> list=table[func];
                        list.Clear();
                        list.Add(c.Key1);
                        list.Add(c.Key2);
                    }
                    else
                    {
                        System.Collections.Generic.List<Keys> list=new System.Collections.Generic.List<Keys>();
                        list.Add(c.Key1);
                        list.Add(c.Key2);
                        table.Add(func,list);
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && components!=null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The container created here is what Dispose releases.
        /// </summary>
        private void InitializeComponent()
        {
            components=new System.ComponentModel.Container();
            AutoScaleMode=AutoScaleMode.Dpi;
        }
    }
}
