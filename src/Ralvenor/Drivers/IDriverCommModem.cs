using System.IO.Ports;
using System.Net.Sockets;


namespace Ralvenor.Drivers
{
	/// <summary>
	/// Interface class for setting up a modem connection for telephone access
    /// </summary>
    public interface IDriverCommModem : IDriverCommInterface
    {
        #region Modem driver properties
        /// <summary>
        /// PhoneNumber gets or sets the phone number dailed
        /// </summary>
        string PhoneNumber { get; set; }

        /// <summary>
        ///  gets or sets the modem init string
        /// </summary>
        string ModemInitString { get; set; }

        /// <summary>
        /// Gets or sets the command cmd mode escape
        /// </summary>
        string CommandCmdMode { get; set; }

        /// <summary>
        /// Gets or sets the command cmd mode delay
        /// </summary>
		int CommandCmdModeDelay { get; set; }

        /// <summary>
        /// Gets or sets the command off hook
        /// </summary>
        string CommandOffHook { get; set; }

        /// <summary>
        /// Gets or sets the command dail
        /// </summary>
        string CommandDail { get; set; }

        /// <summary>
        /// Gets or sets the command reset
        /// </summary>
        string CommandReset { get; set; }

        /// <summary>
        /// Gets or sets the off hook delay
        /// </summary>
        int OffHookDelay { get; set; }

        /// <summary>
        /// Gets or sets the off hook with AT command
        /// </summary>
        bool OffHookWithATCommand { get; set; }

        /// <summary>
        /// Gets or sets the answer OK
        /// </summary>
        string AnswerOK { get; set; }

        /// <summary>
        /// Gets or sets the answer connect
        /// </summary>
        string AnswerConnect { get; set; }

        /// <summary>
        /// Gets or sets the answer busy
        /// </summary>
        string AnswerBusy { get; set; }

        /// <summary>
        /// Gets or sets the answer ring
        /// </summary>
        string AnswerRing { get; set; }

        /// <summary>
        /// Gets or sets the answer dail tone
        /// </summary>
        string AnswerDailTone { get; set; }

        /// <summary>
        /// Gets or sets the answer no carrier
        /// </summary>
        string AnswerNoCarrier { get; set; }

        #endregion
    }
}
