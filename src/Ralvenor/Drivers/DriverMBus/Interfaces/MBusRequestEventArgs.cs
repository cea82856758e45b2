/*
 * Carries an MBusRequest as event data, passed to the constructor or set later through the
 * property.
 */
using System;
using Ralvenor.Drivers.DriverMBus.Models.MBus;

namespace Ralvenor.Drivers.DriverMBus.Interfaces
{
    public class MBusRequestEventArgs : EventArgs
    {
        public MBusRequest Request { get; set; }
        /// <summary>
        /// Request stays null until it is assigned.
        /// </summary>
        public MBusRequestEventArgs() { }
        public MBusRequestEventArgs(MBusRequest request) => Request = request;
    }
}
