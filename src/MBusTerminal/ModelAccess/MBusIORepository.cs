/*
 * Runs blocking M-Bus driver requests on background tasks and hands each finished task to a
 * callback on a scheduler the caller supplies as uiSched. Every method takes the same path:
 * Task.Factory.StartNew runs the driver call off the calling thread, and ContinueWith schedules
 * resultMethod on uiSched once that task ends. The three delegate types match the response kinds:
 * the alarm type for user data class 1, RSPUD for class 2, and ACK for the commands. No state is
 * kept between calls.
 */
using System.Threading.Tasks;
using Ralvenor.Drivers.DriverMBus;
using Ralvenor.Drivers.DriverMBus.Interfaces;
using Ralvenor.Drivers.DriverMBus.Models;
using Ralvenor.Drivers.DriverMBus.Models.MBus;

namespace MBusTerminal.ModelAccess
{
    public class MBusIORepository
    {
        /// <summary>
        /// Callbacks receive the whole task rather than its result, so they can check IsFaulted or
        /// Exception before reading Result, which rethrows any driver exception.
        /// </summary>
        public delegate void RepoMBusIOMethodALARM(Task<MBusResponse_ALARM> task);

        public delegate void RepoMBusIOMethodRSPUD(Task<MBusResponse_RSPUD> task);

        public delegate void RepoMBusIOMethodACK(Task<MBusResponse_ACK> task);

        public Task TaskRequestUserData2(IMbusDriver driver, int address, RepoMBusIOMethodRSPUD resultMethod,
            TaskScheduler uiSched)
        {
            // ContinueWith without options runs the callback whether the driver call succeeded,
            // faulted or was canceled. The returned Task is the continuation, so awaiting it also
            // waits for the callback.
            return Task.Factory.StartNew(() =>
            {
                return driver.RequestUserData2(address);
            }).ContinueWith(t => { resultMethod(t); }, uiSched);
        }

        public Task TaskRequestUserData1(IMbusDriver driver, int address, RepoMBusIOMethodALARM resultMethod,
            TaskScheduler uiSched)
        {
            return Task.Factory.StartNew(() =>
            {
                return driver.RequestUserData1(address);
            }).ContinueWith(t => { resultMethod(t); }, uiSched);
        }

        public Task TaskSlaveInitialization(IMbusDriver driver, int address, RepoMBusIOMethodACK resultMethod,
            TaskScheduler uiSched)
        {
            return Task.Factory.StartNew(() =>
            {
                return driver.SlaveInitialization(address);
            }).ContinueWith(t => { resultMethod(t); }, uiSched);
        }

        public Task TaskApplicationReset(IMbusDriver driver, int address, ApplicationResetCodes resetCode,
            RepoMBusIOMethodACK resultMethod, TaskScheduler uiSched)
        {
            return Task.Factory.StartNew(() =>
            {
                return driver.ApplicationReset(address, resetCode);
            }).ContinueWith(t => { resultMethod(t); }, uiSched);
        }

        public Task TaskMasterSendToSlave(IMbusDriver driver, int address, MBusDataRSPUD rspud,
            RepoMBusIOMethodACK resultMethod, TaskScheduler uiSched)
        {
            return Task.Factory.StartNew(() =>
            {
                return driver.MasterSendToSlave(rspud);
            }).ContinueWith(t => { resultMethod(t); }, uiSched);
        }

        public Task TaskSetBaudrate(IMbusDriver driver, int address, int baudrate, RepoMBusIOMethodACK resultMethod,
            TaskScheduler uiSched)
        {
            return Task.Factory.StartNew(() =>
            {
                // An exception thrown by the driver inside the lambda is stored in the task and
                // shows up only in the callback.
                return driver.SetBaudrate(address, baudrate);
            }).ContinueWith(t => { resultMethod(t); }, uiSched);
        }

        public Task TaskSlaveSelection(IMbusDriver driver, int address, MBusDataSLSEL mbusSlaveSelection,
            RepoMBusIOMethodACK resultMethod, TaskScheduler uiSched)
        {
            return Task.Factory.StartNew(() =>
            {
                return driver.SlaveSelection(mbusSlaveSelection);
            }).ContinueWith(t => { resultMethod(t); }, uiSched);
        }
    }
}
