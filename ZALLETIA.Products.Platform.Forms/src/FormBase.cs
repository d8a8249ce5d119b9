namespace ZALLETIA.Products.Platform.Forms
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A borderless form drawn with a <see cref="FormBorderControl"/> (header with the form's text,
    /// borders, dragging) inside a 9 pixel background margin. Subclasses put their controls on
    /// <see cref="ContentPanel"/>, which is kept over the border control's contents area; the
    /// <see cref="CloseButton"/> in the header closes the form.
    /// </summary>
    public class FormBase : Form
    {
        private const int BackgroundMargin = 9;
        private const int CloseButtonMargin = 6;

        private FormBorderControl m_FormBorderControl;
        private Panel m_ContentPanel;
        private Button m_CloseButton;

        public FormBase()
        {
            m_FormBorderControl = new FormBorderControl();
            m_ContentPanel = new Panel();
            m_CloseButton = new Button();
            SuspendLayout();

            m_FormBorderControl.Dock = DockStyle.Fill;
            m_FormBorderControl.Name = "FormBorderControl";

            m_ContentPanel.Name = "ContentPanel";

            m_CloseButton.Name = "CloseButton";
            m_CloseButton.Size = new Size(21, 21);
            m_CloseButton.Text = "X";
            m_CloseButton.Click += new EventHandler(CloseButton_Click);

            FormBorderStyle = FormBorderStyle.None;
            Padding = new Padding(BackgroundMargin);
            Controls.Add(m_ContentPanel);
            Controls.Add(m_CloseButton);
            Controls.Add(m_FormBorderControl);
            ResumeLayout(false);
        }

        /// <summary>
        /// The panel that holds the form's content.
        /// </summary>
        protected Panel ContentPanel
        {
            get { return m_ContentPanel; }
        }

        /// <summary>
        /// The button in the header that closes the form.
        /// </summary>
        protected Button CloseButton
        {
            get { return m_CloseButton; }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            m_FormBorderControl.Text = Text;
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            // Docking has sized the border control; the content and close button follow it.
            Rectangle contentsRectangle = m_FormBorderControl.ContentsRectangle;
            contentsRectangle.Offset(m_FormBorderControl.Location);
            m_ContentPanel.Bounds = contentsRectangle;
            m_CloseButton.Location = new Point(m_FormBorderControl.Right - m_CloseButton.Width - CloseButtonMargin, m_FormBorderControl.Top + CloseButtonMargin);
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
