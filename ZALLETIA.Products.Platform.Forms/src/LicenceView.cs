/*
 * Shows one product licence in the designer-built labels, and RefreshLicence fills them again each
 * time the Licence property is set. Clicks on most child controls are passed on as this control's
 * own Click, and the agreement link raises the internal LicenceAgreementClick event. Selected only
 * changes painting: when it is true, OnPaintBackground draws a highlight border. The control's
 * height follows the bottom of the auto-sizing table panel.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ZALLETIA.Products.Platform.Forms
{
  /// <summary>
  /// A read-only UserControl that displays the details of a Product Licence.
  /// </summary>
  public partial class LicenceView : UserControl
  {
    private ProductLicence m_Licence;
    /// <summary>
    /// Initializes a new instance of the LicenceView class.
    /// </summary>
    /// <param name="licence">ProductLicence to display.</param>
    public LicenceView(ProductLicence licence)
    {
      InitializeComponent();
      // These colours replace the ones the designer set, so they must come after
      // InitializeComponent.
      gradientControl.GradientColor1 = Color.FromArgb(0x00, 0x66, 0xCB);
      gradientControl.GradientColor2 = Color.FromArgb(0xE9, 0xF2, 0xFB);
      // The setter rejects null and fills the labels, so the next line can read Licence without a
      // null check.
      this.Licence = licence;
      licenceAgreementlinkLabel.Enabled = (!(String.IsNullOrEmpty(Licence.LicenceAgreement)));
    }

    /// <summary>
    /// The ProductLicence to display.
    /// </summary>
    public ProductLicence Licence
    {
      get { return m_Licence; }
      set 
      {
        // RefreshLicence and the constructor read Licence members with no null checks, so null is
        // refused here.
        if (value == null) { throw new ArgumentNullException("value", "Attempt to set licence to null"); }
        m_Licence = value;
        RefreshLicence();
      }
    }

    private bool m_Selected;
    /// <summary>
    /// Gets and sets whether the LicenceView should be drawn as selected.
    /// </summary>
    public bool Selected
    {
      get { return m_Selected; }
      set
      {
        m_Selected = value;
        // Refresh repaints at once, so OnPaintBackground draws or clears the selection border.
        this.Refresh();
      }
    }

    /// <summary>
    /// Updates the display of the licence information.
    /// </summary>
    public void RefreshLicence()
    {
      if (String.IsNullOrEmpty(Licence.LicenceFor))
      {
        licenceNameLabel.Text = Properties.Resources.LicenceView_UnknownLicenceText;
      }
      else
      {
        // For example, LicenceFor "Suite" with path "C:\a\lic.xml" gives "Suite (lic.xml)".
        licenceNameLabel.Text = String.Format("{0} ({1})",
          Licence.LicenceFor, System.IO.Path.GetFileName(Licence.LicenceFilePath));
      }
      if (String.IsNullOrEmpty(Licence.LicenceFilePath))
      {
        licenceFileLabel.Text = Properties.Resources.LicenceView_InvalidFilePathText;
      }
      else
      {
        licenceFileLabel.Text = Licence.LicenceFilePath;
      }
      statusLabel.Text = Licence.State.ToString();
      if (Licence.ExpiryDate == null)
      {
        expiryLabel.Text = Properties.Resources.LicenceView_NotApplicableText;
      }
      else if (Licence.HasExpired)
      {
        expiryLabel.Text = String.Format("{0} {1}", Licence.ExpiryDate.Value.ToShortDateString(), Properties.Resources.LicenceView_ExpiredText);
        // Red marks an expired date. The other dated branch sets the colour back, so a licence
        // shown later does not stay red.
        expiryLabel.ForeColor = Color.Red;
      }
      else
      {
        expiryLabel.Text = Licence.ExpiryDate.Value.ToShortDateString();
        expiryLabel.ForeColor = System.Drawing.SystemColors.ControlText;
      }
      if (Licence.ComputersLicenced != null)
      {
        string computerText = String.Empty;
        // The names are joined with CRLF so each shows on its own line; {"A","B"} becomes
        // "A\r\nB". An empty list gives empty text, not the not-applicable text.
        foreach (string computerName in Licence.ComputersLicenced)
        {
          if (!String.IsNullOrEmpty(computerText)) { computerText += "\r\n"; }
          computerText += computerName;
        }
        computersLabel.Text = computerText;
      }
      else
      {
        computersLabel.Text = Properties.Resources.LicenceView_NotApplicableText;
      }
      if (Licence.FeaturesLicenced != null)
      {
        string featureText = String.Empty;
        foreach (string featureName in Licence.FeaturesLicenced)
        {
          if (!String.IsNullOrEmpty(featureText)) { featureText += "\r\n"; }
          featureText += featureName;
        }
        featuresLabel.Text = featureText;
      }
      else
      {
        featuresLabel.Text = Properties.Resources.LicenceView_NotApplicableText;
      }
    }

    private void tableLayoutPanel_SizeChanged(object sender, EventArgs e)
    {
      // Long computer or feature lists make the auto-sizing panel taller, and the control grows
      // with it, keeping 5 pixels below the panel.
      Height = tableLayoutPanel.Bottom + 5;
    }
    private void childControls_Click(object sender, EventArgs e)
    {
      // Clicks on the labels are raised as clicks on the view itself.
      OnClick(new EventArgs());
    }
    private void licenceAgreementlinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      OnLicenceAgreementClick(new EventArgs());
    }
    /// <summary>
    /// Raises the PaintBackground event.
    /// </summary>
    /// <param name="e">A PaintEventArgs that containg the event data.</param>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
      base.OnPaintBackground(e);
      if (Selected)
      {
        // Width - 1 and Height - 1 keep the one-pixel border inside the client area.
        e.Graphics.DrawRectangle(SystemPens.MenuHighlight, 0, 0, this.Width - 1, this.Height - 1);
      }
    }

    #region LicenceAgreementClick event
    internal event EventHandler LicenceAgreementClick;
    internal void OnLicenceAgreementClick(EventArgs e)
    {
      if (LicenceAgreementClick != null)
      {
        LicenceAgreementClick(this, e);
      }
    }
    #endregion
  }
}
