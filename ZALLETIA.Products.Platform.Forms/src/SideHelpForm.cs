using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using ZALLETIA.Products.Platform.Forms.Properties;

namespace ZALLETIA.Products.Platform.Forms
{
    /// <summary>
    /// Borderless-looking help panel that docks against the right edge of its owner and follows it
    /// when the owner moves. The visible shape comes from the region built by the border control,
    /// not from the form's own bounds.
    /// </summary>
    public class SideHelpForm : Form
    {
        private const string HelpExe = "hh.exe";
        private const string HelpArgsFormat = @"mk:@MSITStore:{0}::/{1}";

        private string m_HelpFileMainPath;
        private string m_HelpFileMainTopic;
        private string m_HelpFilePanelTopic;
        private string m_HelpFilePanelPath;

        private IContainer components;

        public SideHelpForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Displays the SideHelpForm to the right of the given form, sizes the Side Help Form to the height of the
        /// given form and to 4/5ths of that height in width, and hooks up an event such that if the original form
        /// moves, then the Side Help Form moves with it.
        /// </summary>
        /// <param name="owner">The main form that hosts the SideHelpForm.</param>
        public void Show(Form owner)
        {
            // Rectangle takes width before height, so the form ends up 0.8 × owner height wide and
            // exactly owner height tall. For example, an owner 500 high gives a panel 400 wide and
            // 500 high.
            int width = owner.Height;
            int height = (int) (width*0.8); // 4/5ths of the owner's height
            // Starting left of the owner's right edge makes the panel overlap it. An owner with
            // Right = 800 puts the panel at 794, or at 785 for a FormBase. owner_LocationChanged
            // uses the same offsets, so keep both places in step.
            int left = owner.Right - 6; // 6 moves it over for the view method's curvy bits

            if (owner is ZALLETIA.Products.Platform.Forms.FormBase)
            {
                left = left - 9; // 9 moves it over for the FormBase's fancy background area
            }

            // The region has to exist before the form is first shown, otherwise it briefly appears
            // as a plain rectangle.
            this.Bounds = new Rectangle(left, owner.Top - 0, height, width);
            owner.LocationChanged += new EventHandler(owner_LocationChanged);
            this.Region = this.CreateRegion();
            base.Show(owner);
        }

        /// <summary>
        /// Gets a help chm page based on a Help Resource Item. The Help Resource Item holds all the main information about the main help file to display. 
        /// This information makes up the two panels of the side help form (which can then be overridden if desired).
        /// </summary>
        /// <param name="helpResourceItem">A Help Resource Item object.</param>
        public void LoadHelp(ZALLETIA.Products.Platform.Forms.Help.HelpResourceItem helpResourceItem)
        {
            this.LoadHelp(helpResourceItem.PanelHelpTitle, helpResourceItem.HelpFileFullPath, helpResourceItem.HelpTopic,
                            helpResourceItem.PanelHelpFileFullPath, helpResourceItem.PanelHelpSource);
        }

        /// <summary>
        /// Creates required links based on Main and Panel chm file locations, and loads the Panel page in relation
        /// to the Main document, calllable file, and panel chm file.
        /// </summary>
        /// <param name="headerText">The form header text.</param>
        /// <param name="helpFileMainPath">The full path <b>including file name</b> to the main (or master) help file.</param>
        /// <param name="helpFileMainTopic">When the help topic text is clicked, this main chm helpfile is opened, relative to the helpFileMainPath, to this topic.</param>
        /// <param name="helpFilePanelPath">The full path <b>including file name</b> to the panel help file, to display in this form (relative to the main chm help file).</param>
        /// <param name="helpFilePanelTopic">The help topic in the panel help file to display in this form (it's relative to the main chm help file).</param>
        public void LoadHelp(string headerText, string helpFileMainPath, string helpFileMainTopic, string helpFilePanelPath, string helpFilePanelTopic)
        {
            // All four values must be set before the Url is assigned, because HelpFilePanelURL is
            // computed from them.
            this.HelpFileMainPath = helpFileMainPath;
            this.HelpFileMainTopic = helpFileMainTopic;
            this.HelpFilePanelPath = helpFilePanelPath;
            this.HelpFilePanelTopic = helpFilePanelTopic;
            this.Text = headerText;
            // An invalid path/topic combination gives a notice rather than a URL; it is shown as the page.
            Uri panelUri;
            if (Uri.TryCreate(this.HelpFilePanelURL, UriKind.Absolute, out panelUri))
            {
                this.webBrowser.Url = panelUri;
            }
            else
            {
                this.webBrowser.DocumentText = this.HelpFilePanelURL;
            }
        }

        #region Properties

        /// <summary>
        /// Gets or sets the filesystem path (including the filename) to the chm help file to use
        /// as the basis for the the right panel of the Side Help Form.
        /// </summary>
        public string HelpFileMainPath
        {
            get
            {
                return m_HelpFileMainPath;
            }
            set
            {
                m_HelpFileMainPath = value;
            }
        }

        /// <summary>
        /// Gets or sets the filesystem path (including the filename) to the chm help file topic to use
        /// as the basis for the right panel of the Side Help Form.
        /// </summary>
        public string HelpFileMainTopic
        {
            get
            {
                return m_HelpFileMainTopic;
            }
            set
            {
                m_HelpFileMainTopic = value;
            }
        }

        /// <summary>
        /// Gets the HelpFilePanelURL, which is an mk:@MSITStore string, joining the HelpFilePanelPath 
        /// to the HelpFilePanelTopic together.
        /// </summary>
        [Browsable(false)]
        public string HelpFilePanelURL
        {
            get
            {
                // Both path and topic must be non-null here. The suffix checks are case-sensitive
                // and exact, so ".HTM" or ".html" do not match. An empty topic makes IndexOf
                // return -1, which never equals -4.
                if ((HelpFilePanelTopic.Length == 0) 
                    && (HelpFilePanelPath.Length > 0)
                    && (HelpFilePanelPath.IndexOf(".htm") == HelpFilePanelPath.Length - 4)) // only for .htm, not chm
                {
                    // A plain .htm page with no topic is loaded directly rather than through the
                    // help store.
                    return HelpFilePanelPath;
                }

                if ((HelpFilePanelTopic.IndexOf(".htm") == HelpFilePanelTopic.Length - 4) // topic ends with .htm
                    && (HelpFilePanelPath.IndexOf(".chm") == HelpFilePanelPath.Length - 4)) // and must be CHM or it won't work
                {
                    // For example, path "C:\h\p.chm" with topic "a.htm" gives
                    // "mk:@MSITStore:C:\h\p.chm::/a.htm".
                    return @"mk:@MSITStore:" + HelpFilePanelPath + @"::/" + HelpFilePanelTopic; // simple construction!
                }

                return String.Format(Resources.SideHelpForm_InvalidPathTopicCombinationText, HelpFilePanelTopic, HelpFilePanelPath);
            }
        }

        /// <summary>
        /// Gets the filesystem path (including the filename) to the chm help file to use
        /// as the basis for the the bottom right panel of the Side Help Form.
        /// </summary>
        public string HelpFilePanelPath
        {
            get
            {
                return m_HelpFilePanelPath;
            }
            set
            {
                m_HelpFilePanelPath = value;
            }
        }

        /// <summary>
        /// Gets the filesystem path (including the filename) to the chm help file topic to use
        /// as the basis for the the bottom right panel of the Side Help Form.
        /// </summary>
        public string HelpFilePanelTopic
        {
            get
            {
                return m_HelpFilePanelTopic;
            }
            set
            {
                m_HelpFilePanelTopic = value;
            }
        }

        /// <summary>
        /// Gets or set the form's internal header text to use at the top of the Side Help Form.
        /// </summary>
        [Obsolete("This property is now obsolete, use the Text property instead.", false)]
        public string HeaderText
        {
            get
            {
                return this.Text;
            }
            set
            {
                this.Text = value;
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);

            // Forwards the caption to the border control, which draws the visible header.
            // HeaderText reaches here as well.
            this.sideHelpFormBorderControl.Text = this.Text;
        }

        #endregion

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Clearing the region on resize defers the rebuild to here, where the new size is
            // known. Design mode keeps the full rectangle so the designer can show the whole form.
            if (!this.DesignMode && this.Region == null)
            {
                this.Region = this.CreateRegion();
            }

            base.OnPaintBackground(e); 
        }

        protected override void OnResize(EventArgs e)
        {
            this.Region = null;

            // repaint the background correctly
            base.OnResize(e);
        }

        public Region CreateRegion()
        {
            Region formRegion = null;
            Rectangle sideHelpPanelFormBounds = this.sideHelpFormBorderControl.Bounds;

            // get the left and bottom positions accounting for the difference in width and height
            int left = (this.Width - sideHelpPanelFormBounds.Width)/2;
            // The side margin is reused as the bottom margin, so the region's top sits where the
            // bottom gap equals the side gap. With a 400×500 form and a 380×470 control, left is
            // 10 and the top is 500 − 470 − 10 = 20.
            int bottom = this.Height - sideHelpPanelFormBounds.Height - left;

            // make a rectangle from the height and width    
            Rectangle rect = new Rectangle(left, bottom, sideHelpPanelFormBounds.Width, sideHelpPanelFormBounds.Height);

            // create the region
            formRegion = this.sideHelpFormBorderControl.CreateControlRegion(rect);

            return formRegion;
        }

        #region Evnet Handlers

        void closeButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        void owner_LocationChanged(object sender, EventArgs e)
        {
            if (this.Owner != null)
            {
                // Same offsets as in Show, so the panel keeps its docked position after the owner
                // moves.
                int left = this.Owner.Right - 6; // 6 moves it over for the view method's curvy bits

                if (Owner is ZALLETIA.Products.Platform.Forms.FormBase)
                {
                    left = left - 9; // 9 moves it over for the FormBase's fancy background area
                }

                this.Location = new Point(left, this.Owner.Top);
            }
        }

        void headerLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                
                // The argument uses the same store URL shape as the panel, but points at the main
                // file and topic.
                string arguments = String.Format(HelpArgsFormat, this.HelpFileMainPath, this.HelpFileMainTopic);
                // Only failures to start the process end up in the catch below, for example a
                // missing hh.exe. Once the process has started, anything it does afterwards is
                // outside this handler.
                System.Diagnostics.Process.Start(HelpExe, arguments);

            }
            catch (Exception ex)
            {
                // the main help file could not be opened so show a message
                System.Windows.Forms.MessageBox.Show(String.Format(ZALLETIA.Products.Platform.Forms.Properties.Resources.SideHelpForm_UnableToShowMainHelpFileMessage, Environment.NewLine, ex.Message), 
                                                     ZALLETIA.Products.Platform.Forms.Properties.Resources.SideHelpForm_UnableToShowMainHelpFileTitle, 
                                                     System.Windows.Forms.MessageBoxButtons.OK, 
                                                     MessageBoxIcon.Warning);
            }
        }

        #endregion

        #region Windows Forms Autogenerated Code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SideHelpForm));
            this.closeButtonImageList = new System.Windows.Forms.ImageList(this.components);
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.headerLinkLabel = new System.Windows.Forms.LinkLabel();
            this.closeButton = new ZALLETIA.Products.Platform.Forms.ImageButton();
            this.sideHelpFormBorderControl = new ZALLETIA.Products.Platform.Forms.SideHelpFormBorderControl();
            this.SuspendLayout();
            // 
            // closeButtonImageList
            // 
            this.closeButtonImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("closeButtonImageList.ImageStream")));
            this.closeButtonImageList.TransparentColor = System.Drawing.Color.Magenta;
            this.closeButtonImageList.Images.SetKeyName(0, "CloseFormButton.bmp");
            this.closeButtonImageList.Images.SetKeyName(1, "CloseFormButtonDisabled.bmp");
            this.closeButtonImageList.Images.SetKeyName(2, "CloseFormButtonMouseDown.bmp");
            this.closeButtonImageList.Images.SetKeyName(3, "CloseFormButtonMouseOver.bmp");
            // 
            // webBrowser
            // 
            resources.ApplyResources(this.webBrowser, "webBrowser");
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.Url = new System.Uri("mk:@MSITStore:P:\\Version1.0\\Help\\PanelHelpFiles\\PAI_Panels.chm::/PAI_Load_Links__Link_Files.htm", System.UriKind.Absolute);
            // 
            // headerLinkLabel
            // 
            resources.ApplyResources(this.headerLinkLabel, "headerLinkLabel");
            this.headerLinkLabel.BackColor = System.Drawing.SystemColors.Info;
            this.headerLinkLabel.Name = "headerLinkLabel";
            this.headerLinkLabel.TabStop = true;
            this.headerLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.headerLinkLabel_LinkClicked);
            // 
            // closeButton
            // 
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.closeButton.ImageIndexDisabled = 1;
            this.closeButton.ImageIndexMouseDown = 2;
            this.closeButton.ImageIndexMouseOver = 3;
            this.closeButton.ImageList = this.closeButtonImageList;
            this.closeButton.Name = "closeButton";
            this.closeButton.UseVisualStyleBackColor = false;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // sideHelpFormBorderControl
            // 
            this.sideHelpFormBorderControl.BackColor = System.Drawing.SystemColors.Info;
            resources.ApplyResources(this.sideHelpFormBorderControl, "sideHelpFormBorderControl");
            this.sideHelpFormBorderControl.MinimumSize = new System.Drawing.Size(100, 100);
            this.sideHelpFormBorderControl.Name = "sideHelpFormBorderControl";
            // 
            // SideHelpForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Info;
            this.Controls.Add(this.webBrowser);
            this.Controls.Add(this.headerLinkLabel);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.sideHelpFormBorderControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SideHelpForm";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ImageList closeButtonImageList;
        private ImageButton closeButton;
        private SideHelpFormBorderControl sideHelpFormBorderControl;
        private System.Windows.Forms.WebBrowser webBrowser;
        private System.Windows.Forms.LinkLabel headerLinkLabel;
        #endregion
    }
}
