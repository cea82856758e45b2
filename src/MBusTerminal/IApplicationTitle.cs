namespace MBusTerminal
{
	/// <summary>
	/// Interface for ivoking set application title
	/// </summary>
	public interface IApplicationTitle
	{
		/// <summary>
		/// Set the application title
		/// </summary>
		/// <param name="channel">channel name</param>
		/// <param name="port">port name</param>
		/// <param name="configFile">configuration file name</param>
		/// <param name="company">company name</param>
		void SetApplicationTitle(string channel, string port, string configFile, string company);
	}
}
