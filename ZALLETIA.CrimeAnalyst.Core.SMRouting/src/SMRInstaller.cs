/*
 * Registers this assembly's COM types when the assembly is installed and unregisters them when it
 * is uninstalled. The RunInstaller attribute lets installer tools find and run this class. Each
 * step first runs the base installer logic and then the registration call. Any exception is
 * written as a warning to the Windows Application event log and is not rethrown, so the install or
 * uninstall goes on.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.Runtime.InteropServices;
using ZALLETIA.CrimeAnalyst.Core;
namespace ZALLETIA.CrimeAnalyst.Core.SMRouting
{

	[RunInstaller(true)]
	public class SMRInstaller : System.Configuration.Install.Installer
	{
		private System.ComponentModel.Container components;

		#region Constructors

		public SMRInstaller()
		{
			//'This call is required by the Designer.
			InitializeComponent();
		}

		#endregion

		#region Methods
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if ( components != null ) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		#region Install/Uninstall methods

		override public void Install(IDictionary stateSaver)
		{
			try
			{
				base.Install(stateSaver);
				System.Runtime.InteropServices.RegistrationServices regAsm = new RegistrationServices();

				// SetCodeBase also records the assembly's file location with its COM registration.
				regAsm.RegisterAssembly(this.GetType().Assembly, AssemblyRegistrationFlags.SetCodeBase);
			}
			catch ( System.Exception ex )
			{
				// The "Crime Analyst" source is created under the Application log the first time
				// it is needed, because WriteEntry needs an existing source.
				if ( ! System.Diagnostics.EventLog.SourceExists( "Crime Analyst" ) )
				{
					System.Diagnostics.EventLog.CreateEventSource( "Crime Analyst", "Application" );
				}
				System.Diagnostics.EventLog log = new System.Diagnostics.EventLog();
				log.Source              = "Crime Analyst";
				log.WriteEntry( "Error installing Crime Analyst. Error: " + ex.ToString(), EventLogEntryType.Warning );
			}
		}

		/// <summary>
		/// Mirrors Install: a failure is logged as a warning and swallowed.
		/// </summary>
		override public void Uninstall(IDictionary savedState)
		{

			try
			{
				base.Uninstall(savedState);
				System.Runtime.InteropServices.RegistrationServices regAsm = new RegistrationServices();

				regAsm.UnregisterAssembly(this.GetType().Assembly);
			}
			catch ( System.Exception ex )
			{
				if ( ! System.Diagnostics.EventLog.SourceExists( "Crime Analyst" ) )
				{
					System.Diagnostics.EventLog.CreateEventSource( "Crime Analyst", "Application" );
				}
				System.Diagnostics.EventLog log = new System.Diagnostics.EventLog();
				log.Source              = "Crime Analyst";
				log.WriteEntry( "Error uninstalling Crime Analyst. Error: " + ex.ToString(), EventLogEntryType.Warning );
			}
		}
		#endregion

		#endregion
	}
}
