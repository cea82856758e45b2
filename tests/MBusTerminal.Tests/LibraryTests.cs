/*
 * Tests two library helpers on their own: the messenger's delivery by token and message type, and
 * the license provider's conversion of a date to text and back.
 */
using System;
using System.Collections.Generic;
using Ralvenor.Library.MVVM.Messaging;
using Ralvenor.Std.Libraries.Providers.License;
using Xunit;

namespace MBusTerminal.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void MessengerSendsToEveryRecipientOfTokenAndTypeOnly()
        {
            var messenger = new Messenger();
            var received = new List<string>();
            messenger.Register<string>(this, "DataFileChanged", m => received.Add("a:" + m));
            messenger.Register<string>(new object(), "DataFileChanged", m => received.Add("b:" + m));
            messenger.Register<string>(this, "DataFileNameChanged", m => received.Add("other token:" + m));
            messenger.Register<bool>(this, "DataFileChanged", m => received.Add("other type"));

            messenger.Send("SSDF", "DataFileChanged");

            // Both recipients sharing the token and type get the message, in registration order;
            // the other token and the bool registration get nothing.
            Assert.Equal(new[] { "a:SSDF", "b:SSDF" }, received);
        }

        [Fact]
        public void LicenseDateReadsBackAsWritten()
        {
            // The value has a millisecond part, so the round trip must keep milliseconds and not
            // only whole seconds.
            var date = new DateTime(2024, 2, 29, 13, 45, 30, 123);

            string text = RalvenorLicenseProvider.DateTimeToString(date);

            Assert.Equal(date, RalvenorLicenseProvider.StringToDateTime(text));
        }
    }
}
