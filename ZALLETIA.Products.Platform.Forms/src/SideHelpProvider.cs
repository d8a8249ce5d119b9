namespace ZALLETIA.Products.Platform.Forms
{
	using System;
	using System.Windows.Forms;
	using ZALLETIA.Products.Platform.Forms.Help;
	using System.ComponentModel;
	using ZALLETIA.Products.Platform.Forms.Properties;

	/// <summary>
	/// Provides a toggleable SideHelpForm for a Form.
	/// </summary>
	public class SideHelpProvider : Component
	{
		/// <summary>
		/// The help button to inform the SideHelpProvider about help display toggle requests.
		/// </summary>
		private Button m_HelpButton;
		/// <summary>
		/// The <see cref="SideHelpForm"/> to provide help for.
		/// </summary>
		private SideHelpForm m_SideHelp;
		/// <summary>
		/// The <see cref="HelpFileConfigBase"/> object to use to supply help.
		/// </summary>
		private HelpFileConfigBase m_HelpConfig;
		/// <summary>
		/// The name to find within the HelpConfig object to retreive the correct HelpItem to display.
		/// <remarks>This is the Value set for the ComboBox.DisplayName in the .resx file.</remarks>
		/// </summary>
		private string m_HelpItemName;
		/// <summary>
		/// The <see cref="HelpResourceItem"/> to provide help for.
		/// </summary>
		private HelpResourceItem m_HelpItem;
		/// <summary>
		/// The <see cref="Form"/> that owns the side help.
		/// </summary>
		private Form m_ParentForm;

		/// <summary>
		/// The path of the help file to use at design time, this isn't used during runtime.
		/// </summary>
		private string m_DesignTimeHelpConfigFile;
		/// <summary>
		/// A string containing the text that the help button will use when clicked to show the side Help
		/// </summary>
		private static readonly string HelpButtonTextShow = Resources.SideHelpProvider_HelpButtonTextShow;
		/// <summary>
		/// A string containing the text the help button will use when clicked to hide the side help.
		/// </summary>
		private static readonly string HelpButtonTextHide = Resources.SideHelpProvider_HelpButtonTextHide;

		/// <summary>
		/// Gets or sets the path to the configuration file to use at design time.
		/// <remarks>This is used by the design time <see cref="ZALLETIA.Products.Platform.Forms.Help.Design.HelpResourceConverter"/> object
		/// to supply value strings for the HelpItemName, this DOES NOT set the HelpConfig property.
		/// Set HelpConfig as normal during Runtime</remarks>
		/// </summary>
		[Category("Design Time Support")]
		public string DesignTimeHelpConfigFile
		{
			get { return m_DesignTimeHelpConfigFile; }
			set { m_DesignTimeHelpConfigFile = value; }
		}

		/// <summary>
		/// Gets or sets the help button to inform the SideHelpProvider about help display toggle requests.
		/// </summary>
		public Button HelpButton
		{
			get { return m_HelpButton; }
			set
			{
				// Unsubscribe from the old button first, so a replaced button no longer toggles
				// help and the same button set twice is not handled twice per click.
				if (m_HelpButton != null)
				{
					m_HelpButton.Click -= HelpButton_Click;
				}

				m_HelpButton = value;

				if (m_HelpButton != null)
				{
					m_HelpButton.Click += HelpButton_Click;
				}
			}
		}

		/// <summary>
		/// The <see cref="SideHelpForm"/> to provide help for.
		/// </summary>
		public SideHelpForm SideHelp
		{
			get { return m_SideHelp; }
			private set
			{
				// Detach from the previous form before replacing it, so a stale form's closing
				// cannot reset the current one.
				if (SideHelp != null)
				{
					SideHelp.FormClosing -= SideHelp_FormClosing;
				}

				m_SideHelp = value;

				if (SideHelp != null)
				{
					SideHelp.FormClosing += SideHelp_FormClosing;
				}
				else
				{
					// Clearing SideHelp, which happens whenever the form closes, puts the button
					// back to its "show" text.
					if (HelpButton != null)
					{
						HelpButton.Text = HelpButtonTextShow;
					}
				}
			}
		}

		/// <summary>
		/// True if SideHelp is not NULL and visible.
		/// </summary>
		public bool IsSideHelpVisible
		{
			get
			{
				bool returnVisibility = false;
				if (SideHelp != null && SideHelp.Visible)
				{
					returnVisibility = true;
				}

				return returnVisibility;
			}
		}

		/// <summary>
		/// The <see cref="HelpFileConfigBase"/> object to use to supply help.
		/// </summary>
		public HelpFileConfigBase HelpConfig
		{
			get { return m_HelpConfig; }
			set
			{
				// Changing the source invalidates the cached item, so the next HelpItem get
				// repeats the lookup.
				m_HelpItem = null;
				m_HelpConfig = value;
			}
		}

		/// <summary>
		/// The name to find within the HelpConfig object to retreive the correct HelpItem to display.
		/// <remarks>This is the Value set for the ComboBox.DisplayName in the .resx file.</remarks>
		/// </summary>
		public string HelpItemName
		{
			get { return m_HelpItemName; }
			set
			{
				m_HelpItem = null;
				m_HelpItemName = value;
				// An open help window reloads right away with the new topic; a hidden one picks it
				// up on the next ShowHelp.
				if (IsSideHelpVisible)
				{
					SideHelp.LoadHelp(HelpItem);
				}
			}
		}

		/// <summary>
		/// The item that holds the help topics to use.
		/// </summary>
		public HelpResourceItem HelpItem
		{
			get
			{
				// Null is returned while HelpConfig is null or the name is empty. A lookup that
				// returns null is not cached, so it runs again on every get.
				if (m_HelpItem == null &&
					HelpConfig != null &&
					!string.IsNullOrEmpty(HelpItemName))
				{
					m_HelpItem = m_HelpConfig.GetHelpResourceItem(HelpItemName);
				}
				return m_HelpItem;
			}
		}

		/// <summary>
		/// The <see cref="Form"/> that owns the side help.
		/// </summary>
		public Form ParentForm
		{
			get { return m_ParentForm; }
			set { m_ParentForm = value; }
		}

		/// <summary>
		/// Shows the SideHelp of this provider.
		/// </summary>
		public void ShowHelp()
		{
			if (SideHelp == null)
			{
				// A fresh form is created after each close, because SideHelp_FormClosing drops the
				// old reference.
				SideHelp = new SideHelpForm();
			}

			if (!SideHelp.Visible)
			{
				// Showing with ParentForm as owner keeps the help window above that form; a null
				// ParentForm gives an unowned window.
				SideHelp.Show(ParentForm);
			}

			if (SideHelp != null && HelpItem != null)
			{
				// Loads the help after Show, so the form already exists on screen when the topic
				// is filled in. With no resolvable HelpItem the window opens without loading a
				// topic.
				SideHelp.LoadHelp(HelpItem);
			}

			if (HelpButton != null)
			{
				HelpButton.Text = HelpButtonTextHide;
			}
		}

		/// <summary>
		/// Hides the SideHelp of this provider.
		/// </summary>
		public void HideHelp()
		{
			if (IsSideHelpVisible)
			{
				// Close raises FormClosing, whose handler clears SideHelp and resets the button
				// text.
				SideHelp.Close();
			}
		}

		/// <summary>
		/// Deals with the user clicking the help button by toggling the visibility state of the help.
		/// </summary>
		/// <param name="sender">The object that raised this event.</param>
		/// <param name="e">The EventArgs data of the event.</param>
		private void HelpButton_Click(object sender, EventArgs e)
		{
			if (IsSideHelpVisible)
			{
				HideHelp();
			}
			else
			{
				ShowHelp();
			}
		}

		/// <summary>
		/// Deals with the user using the SideHelp's close button.
		/// </summary>
		/// <param name="sender">The object that raised this event.</param>
		/// <param name="e">The EventArgs data of the event.</param>
		private void SideHelp_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Every close path, whether the user's close button or HideHelp, ends here, so the
			// provider never keeps a closed form.
			SideHelp = null;
		}
	}
}
