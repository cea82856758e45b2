/*
 * Pairs a data information block with a value information block to form the header of one M-Bus
 * data record. Encoding concatenates the DIB bytes and the VIB bytes. Decoding reads the DIB and
 * then the VIB from the same stream, so the order of the two reads must match the order on the
 * wire.
 */
using System.IO;
using System.Collections.Generic;

namespace Ralvenor.Drivers.DriverMBus.Models.Telegrams
{
    /// <summary>
    /// Class to handle MBus data record header
    /// </summary>
    public class Telegram_DRH
    {
        #region Constructors and destructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dib"></param>
        /// <param name="vib"></param>
        public Telegram_DRH(Telegram_DIB dib, Telegram_VIB vib)
        {
            this.dib = dib;
            this.vib = vib;
            drh = new MemoryStream(encode());
        }

        /// <summary>
        /// The CI field is passed on to Telegram_VIB; DRH stays null for records built this way.
        /// </summary>
        public Telegram_DRH(byte ciField, MemoryStream stream)
        {
            decode(ciField, stream);
        }
        #endregion

        #region Public attributes
        public MemoryStream DRH
        {
            get { return drh; }
        }

        public Telegram_DIB DIB
        {
            get { return dib; }
        }

        public Telegram_VIB VIB
        {
            get { return vib; }
        }
        #endregion

        #region Private methodes
        private byte[] encode()
        {
            List<byte> allBytes = new List<byte>();
            // MemoryStream.ToArray copies the whole buffer regardless of the stream position.
            allBytes.AddRange(dib.DIB.ToArray());
            allBytes.AddRange(vib.StreamVIB.ToArray());
            return allBytes.ToArray();
        }

        private void decode(byte ciField, MemoryStream stream)
        {
            dib = new Telegram_DIB(stream);
            vib = new Telegram_VIB(ciField, stream);
        }
        #endregion

        #region Member variables
        private Telegram_DIB dib;
        private Telegram_VIB vib;
        private MemoryStream drh;
        #endregion
    }
}
