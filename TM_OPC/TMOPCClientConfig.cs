/*
 * Implements the extension hooks for an OPC client system node, its configuration and its groups,
 * and adds a license check that shows a message once and decides whether the demo period has run
 * out. The system node's MalNode setter stores the first node it is given in a static field, and
 * CheckLicenseKey can only run after that. CheckLicenseKey reads the license code and, for a demo
 * license, works out the days left from an install date in the registry. The result is kept in a
 * static flag that the configuration reads in PreInitHardware to switch off every child channel.
 */
using System;
using System.Windows.Forms;
using Calrito.OPCToolbox;

using System.Collections.Generic;

using IPETRONIK.IPEmotion.Acquisition.MalApi;
using IPETRONIK.Shared.Types;
using Microsoft.Win32;


namespace TM_OPC
{
	// -----------------------------------------------------------------------------
	// CTMOPCSystem
	// -----------------------------------------------------------------------------
	public class CTMOPCSystem : IMalNodeExtension
	{		

		// -------------------------------------------------------------------------
		// Members
		private IMalNode		malNode = null;

        /// <summary>
        /// Set only after a check that does not throw, so the message appears at most once per
        /// process; after an exception the next Init call tries again.
        /// </summary>
        private static bool m_bLicenceMessageAlreadyShowed = false;
        /// <summary>
        /// Shared across all system nodes and read by CTMOPCClientConfiguration; it stays true
        /// until a check clears it.
        /// </summary>
        private static bool m_bDemoLicenseExpired = true;
        private static int m_iDemoDaysLeft = 0;
        /// <summary>
        /// Holds the node of the first CTMOPCSystem whose MalNode was set, and every later license
        /// check and log entry uses it.
        /// </summary>
        private static IMalNode m_PublicMalNode = null;

        private const int LIZENZ = 83;		
		private const int LICENSE_DEMO			= 0;
		private const int LICENSE_DISTRIBUTOR	= 1;
		private const int LICENSE_FULL			= 2;

		private const int DEMOTIME =  30;

		// ## Zeigfenster Anzeigen? - Show dialog for demo / distributor / full license
		private const Boolean SHOW_WINDOWS_FORM = true;

		// ## Soll eine Volllizenz - LICENSE_FULL - angezeigt werden?
		// ## Show the message for a full License?
		private const Boolean SHOW_FULL_LICENSE_MSG = false;

        /// <summary>
        /// Reads the INST_D install date from the registry and counts DEMOTIME minus whole elapsed
        /// days; if the key is missing or the value is not a string, the flag and days left keep
        /// their previous values.
        /// </summary>
        public static bool CheckDemoExpiration()
        {
            string strSubkey = @"SOFTWARE\IPETRONIK\IPEmotion\MAL\3354454D-0001-1507-544D-4F5043202020\General";
            RegistryKey E1 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strSubkey);

            if (E1 != null)
            {
                object ValINST = E1.GetValue("INST_D");
                Type ttype = ValINST.GetType();
                if (ttype.Equals("".GetType()))
                {
                    DateTime tm_INST = DateTime.Parse((string)ValINST);
                    // The cast truncates toward zero, so an install 10.9 days ago gives 30 - 10 =
                    // 20 days left.
                    m_iDemoDaysLeft = DEMOTIME - (int)(DateTime.Now - tm_INST).TotalDays;
                    // Valid results run from 0 to 30. An install 31 days ago gives -1 and is
                    // expired, and an install date 5 days in the future gives 35 and is expired
                    // too.
                    if (m_iDemoDaysLeft <= DEMOTIME && m_iDemoDaysLeft >= 0)
                    { 
                        m_bDemoLicenseExpired = false;
                    }
                    else 
                    { 
                        m_bDemoLicenseExpired = true;
                    }
                }
            }
            return m_bDemoLicenseExpired;
        }

        /// <summary>
        /// Does nothing until the MalNode setter has stored a node, and does nothing after the
        /// first check that succeeds.
        /// </summary>
        public static void CheckLicenseKey(string strCallingMethod)
        {
            if (m_PublicMalNode == null) return;

            string strMessage = "";
            bool bShowWindow = true;

            if (!m_bLicenceMessageAlreadyShowed)
            {
                try
                {
                    uint licenseKey = m_PublicMalNode.MalDescription.GetLicenseCode((uint)LIZENZ);
                    bool bDemoLicenseExpired = true;
                    // A demo license gets its expiry from the registry, while distributor and full
                    // licenses clear the flag. Any other code shows nothing and leaves the flag as
                    // it was.
                    if (licenseKey == LICENSE_DEMO)
                    {
                        bDemoLicenseExpired = CheckDemoExpiration();
                        if (bDemoLicenseExpired) strMessage = Configuration.ConfigurationMessages.MsgDemoLicenseExpired;
                        else strMessage = string.Format(Configuration.ConfigurationMessages.MsgDemoLicense, m_iDemoDaysLeft);
                    }
                    else if (licenseKey == LICENSE_DISTRIBUTOR)
                    {
                        strMessage = Configuration.ConfigurationMessages.MsgDistributorLicense;
                        m_bDemoLicenseExpired = false;
                    }
                    else if (licenseKey == LICENSE_FULL)
                    {
                        if (SHOW_FULL_LICENSE_MSG) strMessage = Configuration.ConfigurationMessages.MsgFullLicense;
                        else bShowWindow = false;  // don't show message
                        m_bDemoLicenseExpired = false;
                    }
                    else
                    {
                        bShowWindow = false; // don't show message
                    }

                    if (bShowWindow)
                    {
                        // The form is opened with Show rather than ShowDialog, so the check
                        // returns at once. The popup branch is used only when SHOW_WINDOWS_FORM is
                        // false.
                        if (SHOW_WINDOWS_FORM)
                        {
                            Configuration.DemoLicenseForm demoLicenseForm = new Configuration.DemoLicenseForm();
                            demoLicenseForm.TbMessage.Text = strMessage;
                            demoLicenseForm.Show();
                        }
                        else m_PublicMalNode.AddPopupMessage(StatusType.StatusType_Warning, strMessage);
                    }

                    // The license message is replaced at this point, so the log gets the caller's
                    // name followed by the raw code.
                    strMessage = strCallingMethod;
                    strMessage += "License Code = " + licenseKey.ToString();

                    m_PublicMalNode.AddLoggingInformation(DateTime.Now, strMessage);

                    m_bLicenceMessageAlreadyShowed = true;

                }
                catch (Exception exc)
                {
                    // If reading the code or showing the form throws, only an error is logged, and
                    // the once-only flag stays false.
                    strMessage = strCallingMethod;
                    strMessage += ", Exception: " + exc.ToString();
                    m_PublicMalNode.AddLoggingError(DateTime.Now, strMessage);
                }
            }
        }


        /// <summary>
        /// Starts an OPC client, opens the browse dialog modally on the configuration instance held
        /// in the static mConfig, and then terminates the client.
        /// </summary>
        public void browseItemsNotification(object newValue)
        {
			TM_OPCOutProc	_opc = new TM_OPCOutProc();
			TM_OPCClient	_client = null;

			TM_OPCForm		Dialog;

			try 
			{
				// The client is created by the out-of-process wrapper and read back from its
				// OpcClient property.
				_opc.CreateOpcClient();

				_client = _opc.OpcClient;

				// start toolkit
				if(ResultCode.SUCCEEDED(_client.Initialize()))
				{
					//Create the dialog
					Dialog = new TM_OPCForm(_opc);

					// fill tree view
					Dialog.CreateSystemTree(CTMOPCClientConfiguration.mConfig);

					//Open dialog
					Dialog.ShowDialog();
					// ShowDialog blocks until the user closes the dialog, so the dialog is
					// disposed and the client terminated only after browsing ends.
					Dialog.Dispose();


					_client.Terminate();
					_client = null;

				}
				else
				{
					_client = null;
				}
			}
			catch(Exception Exc)
			{
				// _client is null again after a normal Terminate, so Terminate runs at most once
				// in either path.
				if(_client != null)
					_client.Terminate();
				System.Windows.Forms.MessageBox.Show(Exc.ToString());
			}

		} // browseItemsNotification(object newValue)


        /// <summary>
        /// Both the create and the load paths run the same once-per-process license check, with the
        /// caller's name passed on for the log.
        /// </summary>
        public void InitAfterUserCreate()
        {
            CheckLicenseKey("InitAfterUserCreate");
        }

        public void InitAfterLoad()
        {
            CheckLicenseKey("InitAfterLoad");
        }

        /// <summary>
        /// Returns whatever the last check left, which is true if no check has cleared it yet.
        /// </summary>
        public static bool IsLicencseExpired()
        {
            return m_bDemoLicenseExpired;
        }

        public void CleanupBeforeUserDelete()
        {
        }

        public IMalNode MalNode
        {
            get { return malNode; }
            set
            {
                // Only the first assignment sets the shared node; later system instances keep
                // their own malNode but never replace it.
                if (m_PublicMalNode == null) m_PublicMalNode = value;
                malNode = value;
            }
        }

    } // class CTMOPCSystem



//-----------------------------------------------------------------------------
// CTMOPCClientConfiguration
//-----------------------------------------------------------------------------
public class CTMOPCClientConfiguration: IMalConfigurationExtensionV2
{
    private IMalNode	malNode = null;
    /// <summary>
    /// The constructor overwrites this field, so it holds the most recently built configuration,
    /// which browseItemsNotification passes to the dialog.
    /// </summary>
    public static CTMOPCClientConfiguration mConfig = null;

    public CTMOPCClientConfiguration()
    {
        mConfig = this;
    }


    public void InitAfterUserCreate()
    {
    }

    public void InitAfterLoad()
    {
    }

    public void CleanupBeforeUserDelete()
    {
    }

    public IMalNode MalNode
    {
        get { return malNode; }
        set { malNode = value; }
    }

    public void PreDetectHardware()
    {
    }

    public void PostDetectHardware()
    {
    }

    /// <summary>
    /// Runs before hardware setup and reads only the stored flag, so it depends on a license check
    /// having run first in order to see a cleared value.
    /// </summary>
    public void PreInitHardware()
    {
        if (CTMOPCSystem.IsLicencseExpired())
        {
            List<IMalNode> cmn = MalNode.ChildMalNodeList;
            // Each child node is set inactive, so an expired demo cannot run any channel. An empty
            // child list leaves nothing to change.
            for (int i = 0; i < cmn.Count; i++) // disable all Channels in config mode
            {
                cmn[i].Active = false;
            }
        }
    }

    public void PostInitHardware()
    {
    }

    public void PreResetHardware()
    {
    }

    public void PostResetHardware()
    {
    }

    public void PreSyncHardware()
    {
    }

    public void PostSyncHardware()
    {
    }

    public void PreExitConfiguration()
    {
    }

    public void PostExitConfiguration()
    {
    }

    public void PreStartAcquisition()
    {
    }

    public void PostStartAcquisition()
    {
    }

    public void PreStopAcquisition()
    {
    }

    public void PostStopAcquisition()
    {
    }

} // class CTMOPCClientConfiguration

    // -----------------------------------------------------------------------------
    // CTMOPCGroup
    // -----------------------------------------------------------------------------
    public class CTMOPCGroup : IMalNodeExtension
	{
//		-------------------------------------------------------------------------
//		Members
		private IMalNode		malNode = null;

		public void InitAfterUserCreate()
		{
		}

		public void InitAfterLoad()
		{

		}

		public void CleanupBeforeUserDelete()
		{
		}

		public IMalNode MalNode
		{
			get { return malNode; }
			set
			{
				malNode = value;
			}
		}

	} // class CTMOPCGroup
} // namespace TM_OPC
