/*
 * Modal dialog that asks for one line of text. The static Show methods fill in the prompt, title
 * and default text, optionally place the dialog, and attach a caller's validator. They return an
 * InputBoxResult, or null when anything throws. While the dialog is open, the caller's validator
 * runs whenever the text box validates. The Closing handler keeps the dialog open when OK is
 * pressed with text that is empty after removing spaces, while Cancel clears the validator and
 * closes without that check.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;


namespace ZALLETIA.Products.Platform.Forms
{
    public class InputBox : System.Windows.Forms.Form
    {

        /// <summary>
        /// The OK click sets this just before Close, so the Closing handler knows the close came
        /// from OK.
        /// </summary>
        private bool okpressed = false;
        private InputBoxValidatingHandler _validator;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.TextBox InputBoxOutput;
        private System.Windows.Forms.Label InputBoxPrompt;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.Button buttonOK;
        private System.ComponentModel.IContainer components;

        public InputBox()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        protected InputBoxValidatingHandler Validator
        {
            get { return _validator; }
            set { _validator = value; }
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InputBox));
            this.buttonOK = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.InputBoxOutput = new System.Windows.Forms.TextBox();
            this.InputBoxPrompt = new System.Windows.Forms.Label();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // bCancel
            // 
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.bCancel, "bCancel");
            this.bCancel.Name = "bCancel";
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // InputBoxOutput
            // 
            resources.ApplyResources(this.InputBoxOutput, "InputBoxOutput");
            this.InputBoxOutput.Name = "InputBoxOutput";
            this.InputBoxOutput.Validating += new System.ComponentModel.CancelEventHandler(this.InputBoxOutput_Validating);
            this.InputBoxOutput.TextChanged += new System.EventHandler(this.InputBoxOutput_TextChanged);
            // 
            // InputBoxPrompt
            // 
            resources.ApplyResources(this.InputBoxPrompt, "InputBoxPrompt");
            this.InputBoxPrompt.Name = "InputBoxPrompt";
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // InputBox
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.InputBoxPrompt);
            this.Controls.Add(this.InputBoxOutput);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "InputBox";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmInputBox_Closing);
            this.Load += new System.EventHandler(this.frmInputBox_Load);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Puts the cursor in the text box when the dialog opens.
        /// </summary>
        private void frmInputBox_Load(object sender, System.EventArgs e)
        {
            try
            {
                InputBoxOutput.Focus();
            }
            catch{}
        }

        /// <summary>
        /// If Close throws, the flag is reset so a later close is not treated as OK.
        /// </summary>
        private void buttonOK_Click(object sender, System.EventArgs e)
        {

            try
            {
                okpressed = true;
                this.Close();
            }
            catch
            {
                okpressed = false;
            }
        }
        private void bCancel_Click(object sender, System.EventArgs e)
        {

            try
            {
                okpressed = false;
                // With the validator cleared, any Validating raised after this point skips the
                // caller's check.
                this.Validator = null;
                this.Close();
            }
            catch{}
        }

        /// <summary>
        /// Passes the current text to the caller's validator. When the validator sets Cancel, focus
        /// stays in the text box and the validator's Message is shown beside it.
        /// </summary>
        private void InputBoxOutput_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (Validator != null)
            {
                InputBoxValidatingArgs args = new InputBoxValidatingArgs();
                args.Text = InputBoxOutput.Text;
                Validator(this, args);
                if (args.Cancel)
                {
                    e.Cancel = true;
                    errorProvider1.SetError(InputBoxOutput, args.Message);
                }
            }
        }

        /// <summary>
        /// A negative xpos or ypos keeps the start position from the form resources. Only an OK
        /// result fills Text and sets OK; any other result returns OK false and Text null. The
        /// using block disposes the dialog once the result has been read.
        /// </summary>
        public static InputBoxResult Show(string prompt, string title, string defaultResponse, InputBoxValidatingHandler validator, int xpos, int ypos)
        {
            try
            {

                using (InputBox frmInput = new InputBox())
                {
                    frmInput.InputBoxPrompt.Text = prompt;
                    frmInput.Text = title;
                    frmInput.InputBoxOutput.Text = defaultResponse;
                    if (xpos >= 0 && ypos >= 0)
                    {
                        frmInput.StartPosition = FormStartPosition.Manual;
                        frmInput.Left = xpos;
                        frmInput.Top = ypos;
                    }
                    frmInput.Validator = validator;
                    DialogResult result = frmInput.ShowDialog();
                    InputBoxResult ib = new InputBoxResult();
                    if (result== System.Windows.Forms.DialogResult.OK)
                    {
                        ib.Text=frmInput.InputBoxOutput.Text;
                        ib.OK=true;
                    }
                    return ib;
                }
            }
            catch
            {
                return null;
            }
        }

        private void frmInputBox_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // The close is only blocked when it comes from OK (Mono closes as soon as the OK
                // button sets DialogResult, before its Click handler runs). After a blank OK the flag
                // is reset, so a later Cancel or window close still goes through.
                if (okpressed == true || DialogResult == DialogResult.OK)
                {
                    // A blank entry cancels the close, keeping the dialog open with the
                    // required-field error shown.
                    if (ValidateNull() == true)
                    {
                        e.Cancel = true;
                        okpressed = false;
                    }
                }
            }
            catch
            {
            }
        }

        private void InputBoxOutput_TextChanged(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Returns true when the text is empty after removing space characters, and shows the
        /// required-field message. For example, "  " gives true, while " a " gives false and clears
        /// the error. An exception counts as not blank, so the close goes through.
        /// </summary>
        private bool ValidateNull()
        {
            try
            {
                string strTrim = System.Text.RegularExpressions.Regex.Replace(InputBoxOutput.Text, " ", "");
                if (strTrim == "")
                {
                    // The resource string is formatted with the platform newline as its first
                    // argument.
                    errorProvider1.SetError(InputBoxOutput, String.Format(Forms.Properties.Resources.InputBox_RequiredField, Environment.NewLine));
                    return true;
                }
                else
                {
                    errorProvider1.SetError(InputBoxOutput, "");
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Passes -1 for both coordinates, so the dialog keeps its default start position.
        /// </summary>
        public static InputBoxResult Show(string prompt, string title, string defaultText, InputBoxValidatingHandler validator)
        {
            try
            {
                return Show(prompt, title, defaultText, validator, -1, -1);
            }
            catch
            {
                return null;
            }
        }


    }
}
