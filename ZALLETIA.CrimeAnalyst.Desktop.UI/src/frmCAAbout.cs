/*
 * Shows a borderless About dialog. The constructor fills each label from the "CrimeAnalyst"
 * resource set, adding the running assembly's version and the current year, and shows an error box
 * if any lookup fails. The header panel's mouse handlers share the drag fields below, so the user
 * can move the window by its header. The paint handlers draw the header logo, a line under the
 * header and a two-pixel frame round the form. OK closes the dialog, Help hands the window handle
 * to CAUtility.ShowHelp, and the link opens the URL from the resources.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Diagnostics;
using System.Resources;
using System.Reflection;

using ZALLETIA.CrimeAnalyst.Core;

namespace ZALLETIA.CrimeAnalyst.Desktop.UI
{
    public class frmCAAbout : Form
    {
        /// <summary>
        /// Shared instance that serves every text and image lookup in the constructor, each from
        /// the "CrimeAnalyst" resource set.
        /// </summary>
        private CAResourceManager _resManager = CAResourceManager.Instance;

        #region Form Variables

        /// <summary>
        /// Set on a left-button press in the header and cleared on its release; MouseMove only
        /// moves the form while it is true.
        /// </summary>
        private bool m_mouseDown = false;
        /// <summary>
        /// m_lightColor and m_darkColor are the ends of the frame gradient; m_darkColor also draws
        /// the outer outline and the header's bottom line.
        /// </summary>
        private Color m_lightColor = Color.FromArgb(241, 246, 252);
        private Color	m_darkColor = Color.FromArgb(1, 103, 204);
        private Color    m_midColor = Color.FromArgb(121, 175, 228);

        /// <summary>
        /// Cursor position at the last drag step, in screen coordinates; with m_formPos it is the
        /// baseline each MouseMove measures its offset from.
        /// </summary>
        private Point m_mouseCurrentPos;
        private Point m_mouseNewPos = new Point(0,0);
        private Point m_formPos;
        private Point m_formNewPos = new Point(0, 0);


        /// <summary>
        /// Logo loaded in the constructor and drawn at the header's top-left corner on every header
        /// paint.
        /// </summary>
        private Bitmap m_headerPicture;
        /// <summary>
        /// Address read from the resources, shown as the clickable part of lnkWebsite and opened
        /// when it is clicked.
        /// </summary>
        private string m_url;



        private System.Windows.Forms.Panel pnlHeader;
        private System.Windows.Forms.Label lblProduct;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.Label lblContact;
        private System.Windows.Forms.Label lblTelephone;
        private System.Windows.Forms.Label lblSupport;
        private System.Windows.Forms.LinkLabel lnkWebsite;

        private DevExpress.XtraEditors.SimpleButton btnOK;
        private DevExpress.XtraEditors.SimpleButton btnShowHelp;
        private System.ComponentModel.Container components = null;

        #endregion

        /// <summary>
        /// Represents the Crime Analyst About window
        /// </summary>
        public frmCAAbout()
        {
            // Must come before the try block, because it creates the controls whose Text the block
            // sets.
            InitializeComponent();            

            ///initialise resources to current locale of app.
            try
            {
                // The casts assume each resource has the expected type; if a lookup or cast
                // throws, the catch runs and labels not yet set keep their designer text.
                m_headerPicture = (Bitmap)_resManager.GetResource("CrimeAnalyst", "logohead_medium");                
                btnOK.Text = (string)_resManager.GetResource("CrimeAnalyst", "OK");
                btnShowHelp.Text = (string)_resManager.GetResource("CrimeAnalyst", "Help");

                this.Text = (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"); 
                lblProduct.Text = (string)_resManager.GetResource("CrimeAnalyst", "Title") + "     (" +
                    (string)_resManager.GetResource("CrimeAnalyst", "BuildText") + " " +
                    System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major.ToString() + "." +
                    System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString() + "." +
                    System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Build.ToString() + "." +
                    System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Revision.ToString() + ")";


                string crimeText = (string)_resManager.GetResource("CrimeAnalyst", "AboutCopyrights");
                crimeText = crimeText.Replace("2012", DateTime.Now.Year.ToString());
                lblInfo.Text = crimeText;

                lblContact.Text = (string)_resManager.GetResource("CrimeAnalyst", "AboutAddress1") + "\r\n" + (string)_resManager.GetResource("CrimeAnalyst", "AboutAddress2") + "\r\n" +
                                                               (string)_resManager.GetResource("CrimeAnalyst", "AboutAddress3") + "\r\n" + (string)_resManager.GetResource("CrimeAnalyst", "AboutAddress4") + "\r\n" +
                                                               (string)_resManager.GetResource("CrimeAnalyst", "AboutAddress5") + "\r\n" + (string)_resManager.GetResource("CrimeAnalyst", "AboutAddress6");


                lblTelephone.Text = (string)_resManager.GetResource("CrimeAnalyst", "TelText") + " " + (string)_resManager.GetResource("CrimeAnalyst", "AboutTelNo") + "\r\n" +
                                                                (string)_resManager.GetResource("CrimeAnalyst", "FaxText") + " " + (string)_resManager.GetResource("CrimeAnalyst", "AboutFaxNo") + "\r\n" +
                                                                (string)_resManager.GetResource("CrimeAnalyst", "EmailText") + " " + (string)_resManager.GetResource("CrimeAnalyst", "AboutEmail");


                lblSupport.Text = (string)_resManager.GetResource("CrimeAnalyst", "TechSupportText") + "\r\n" + (string)_resManager.GetResource("CrimeAnalyst", "TelText") + " " + 
                                                               (string)_resManager.GetResource("CrimeAnalyst", "AboutTechSupportNo") + "\r\n" + (string)_resManager.GetResource("CrimeAnalyst", "EmailText") + " " +
                                                               (string)_resManager.GetResource("CrimeAnalyst", "AboutTechSupportEmail"); 

                string URLString = (string)_resManager.GetResource("CrimeAnalyst", "AboutURLText") + " ";
                m_url = (string)_resManager.GetResource("CrimeAnalyst", "AboutURL");
                lnkWebsite.Text = URLString + m_url;
                // The link area starts right after the prefix and its trailing space, so only the
                // URL is clickable; e.g. prefix "Web: " (5 chars) and a 20-char URL give
                // LinkArea(5, 20).
                lnkWebsite.LinkArea = new LinkArea(URLString.Length, m_url.Length);
            }
            catch (Exception ex)
            {
                // The dialog is still created after this message; it includes the full exception
                // text.
                MessageBox.Show((string)_resManager.GetResource("CrimeAnalyst", "ErrorMessage") + " " + (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle") +
                    ".\n" + ex.ToString(), (string)_resManager.GetResource("CrimeAnalyst", "ShortTitle"));
            }

        }

        #region Form Methods
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Setting FormBorderStyle to None removes the title bar, which is why dragging is done
        /// through the header panel and the frame is painted by hand.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCAAbout));
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.lblProduct = new System.Windows.Forms.Label();
            this.lblInfo = new System.Windows.Forms.Label();
            this.lblContact = new System.Windows.Forms.Label();
            this.lnkWebsite = new System.Windows.Forms.LinkLabel();
            this.btnOK = new DevExpress.XtraEditors.SimpleButton();
            this.btnShowHelp = new DevExpress.XtraEditors.SimpleButton();
            this.lblTelephone = new System.Windows.Forms.Label();
            this.lblSupport = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // pnlHeader
            // 
            resources.ApplyResources(this.pnlHeader, "pnlHeader");
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlHeader_Paint);
            this.pnlHeader.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PanelHeader_MouseMove);
            this.pnlHeader.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PanelHeader_MouseDown);
            this.pnlHeader.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PanelHeader_MouseUp);
            // 
            // lblProduct
            // 
            resources.ApplyResources(this.lblProduct, "lblProduct");
            this.lblProduct.Name = "lblProduct";
            // 
            // lblInfo
            // 
            resources.ApplyResources(this.lblInfo, "lblInfo");
            this.lblInfo.Name = "lblInfo";
            // 
            // lblContact
            // 
            resources.ApplyResources(this.lblContact, "lblContact");
            this.lblContact.Name = "lblContact";
            // 
            // lnkWebsite
            // 
            resources.ApplyResources(this.lnkWebsite, "lnkWebsite");
            this.lnkWebsite.Name = "lnkWebsite";
            this.lnkWebsite.TabStop = true;
            this.lnkWebsite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkWebsite_LinkClicked);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnShowHelp
            // 
            resources.ApplyResources(this.btnShowHelp, "btnShowHelp");
            this.btnShowHelp.Name = "btnShowHelp";
            this.btnShowHelp.Click += new System.EventHandler(this.btnShowHelp_Click);
            // 
            // lblTelephone
            // 
            resources.ApplyResources(this.lblTelephone, "lblTelephone");
            this.lblTelephone.Name = "lblTelephone";
            // 
            // lblSupport
            // 
            resources.ApplyResources(this.lblSupport, "lblSupport");
            this.lblSupport.Name = "lblSupport";
            // 
            // frmCAAbout
            // 
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.lblSupport);
            this.Controls.Add(this.lblTelephone);
            this.Controls.Add(this.btnShowHelp);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lnkWebsite);
            this.Controls.Add(this.lblContact);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.lblProduct);
            this.Controls.Add(this.pnlHeader);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmCAAbout";
            this.ShowInTaskbar = false;
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmCAAbout_Paint);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Records the cursor and form positions at the press; both are needed before the first
        /// MouseMove can compute an offset.
        /// </summary>
        private void PanelHeader_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                m_mouseDown = true;
                m_mouseCurrentPos = Control.MousePosition;
                m_formPos = this.Location;                
            }
        }

        private void PanelHeader_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                m_mouseDown = false;    
            }
        }
        
        /// <summary>
        /// Moves the form by the cursor's offset since the last event; e.g. a cursor going from
        /// (500,300) to (510,305) with the form at (100,100) puts the form at (110,105), and both
        /// baselines then move to the new values.
        /// </summary>
        private void PanelHeader_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_mouseDown == true)
            {
                m_mouseNewPos = Control.MousePosition;
                m_formNewPos.X = m_mouseNewPos.X - m_mouseCurrentPos.X +  m_formPos.X;
                m_formNewPos.Y = m_mouseNewPos.Y - m_mouseCurrentPos.Y + m_formPos.Y;
                this.Location = m_formNewPos;
                m_formPos = m_formNewPos;
                m_mouseCurrentPos = m_mouseNewPos;
            }
        }

        private void pnlHeader_Paint(object sender, PaintEventArgs e)
        {
            Pen pen = new Pen(m_darkColor, 1);
            // Draws a rectangle one pixel tall along the header's bottom edge, as wide as the
            // form; the logo is then drawn over the panel's top-left corner.
            e.Graphics.DrawRectangle(pen, 0, pnlHeader.Size.Height - 1, Size.Width - 1, 1);
            e.Graphics.DrawImage(m_headerPicture, 0, 0);
        }

        private void lnkWebsite_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens the URL with the shell's default handler, then marks the link as visited.
            System.Diagnostics.Process.Start(this.m_url);
            this.lnkWebsite.LinkVisited = true;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // btnOK's DialogResult is Cancel, so a caller using ShowDialog gets Cancel back.
            Close();            
        }

        private void frmCAAbout_Paint(object sender, PaintEventArgs e)
        {
            // Each rectangle below is one pixel smaller than its area on each side, because
            // DrawRectangle covers width + 1 pixels.
            Rectangle bkgRectangle = new Rectangle(0, 0, Size.Width, Size.Height);
            // The gradient runs at 60 degrees from light to dark across the whole form.
            LinearGradientBrush linearBrush = new LinearGradientBrush(bkgRectangle, m_lightColor, m_darkColor, 60, false);
            Pen pen = new Pen(m_darkColor, 1);
            e.Graphics.DrawRectangle(pen, 0, 0, Size.Width - 1, Size.Height - 1);
            // This inner rectangle sits one pixel inside the solid dark outline, so the frame is
            // two pixels wide.
            pen = new Pen(linearBrush, 1);
            e.Graphics.DrawRectangle(pen, 1, 1, Size.Width - 3, Size.Height - 3);
        }

        private void btnShowHelp_Click(object sender, EventArgs e)
        {
            // Passes the form's window handle to the help call as a 32-bit integer.
            CAUtility.ShowHelp(this.Handle.ToInt32());
        }


        #endregion

    }
}
