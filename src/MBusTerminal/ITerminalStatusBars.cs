/*
 * Declares the connection and activity states the terminal reports, and two interfaces through
 * which code pushes device details, connection state and application status, or asks whether a
 * command may run.
 */
namespace MBusTerminal
{
	public enum ApplicationConnectStates
	{
		Disconnected = 0,
		Connected = 1,
		ConnectionLost = 2,
	}

	public enum UserApplicationStatus
	{
		Initializing = 0,
		Idle = 1,
		ProcessingCommand = 2,
		ProcessingBatch = 3,
		ProcessingScript = 4,
		Error = 5,
		EndingScript = 6,
	}

	public interface IUserInformation
	{
		void SetManufacturer(string manufacturerInfo);
		void SetDevice(string deviceInfo);
		void SetApplicationContext(string context);
		void SetConnectedState(ApplicationConnectStates status);
	}

	public interface IUserApplicationStatus
	{
		bool ApplicationCanExecute();
		void SetApplicationStatus(UserApplicationStatus state, string message = "");
	}
}
