/*
 * Builds and parses the value information part of an M-Bus data record: a VIF byte, an optional
 * chain of VIFE bytes, and, for VIF 0x7C, a plain-text unit. The constructor taking vif, vifes and
 * text stores them and runs encode to fill StreamVIB. The stream constructor runs decode instead,
 * which reads the same layout back from the caller's stream into VIF, VIFEs and VIFPlainText. In
 * that layout every extension byte except the last has bit7 set, and this is how decode knows
 * where the chain ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace Ralvenor.Drivers.DriverMBus.Models.Telegrams
{
    /// <summary>
    /// Telegram manages the Value Information Block
    /// </summary>
    public class Telegram_VIB
    {
        System.IO.MemoryStream stream_vib;
        byte vif;
        /// <summary>
        /// This is never null: the encoding constructor replaces null with an empty array, and
        /// decoding starts from an empty one.
        /// </summary>
        byte[] vifes;
        string vifPlainText;

        public Telegram_VIB( byte vif, byte[] vifes, string vifPlainText )
        {
            this.vif = vif;
            if( vifes == null )
            {
                this.vifes = new byte[0];
            }
            else
            {
                this.vifes = vifes;
            }
            this.vifPlainText = vifPlainText;
            this.stream_vib = new MemoryStream( encode() );
        }

        /// <summary>
        /// The fields are reset before decode, so any field a branch does not assign reads as
        /// empty. stream_vib stays null on this path.
        /// </summary>
        public Telegram_VIB( byte ciField, System.IO.MemoryStream stream )
        {
            vif = 0;
            vifes = new byte[0];
            vifPlainText = "";
            decode( ciField, stream );
        }

      #region PROPERTIES ..............................................................

        public System.IO.MemoryStream StreamVIB
        {
            get{ return stream_vib; }
        }

        public byte VIF
        {
            get { return vif; }
        }

        public byte[] VIFEs
        {
            get { return vifes; }
        }

        public string VIFPlainText
        {
            get { return vifPlainText; }
        }

      #endregion .......................................................................

      #region AUXILINAR METHODS .......................................................

        /// <summary>
        /// 0xFB, 0xFD and 0xEF must come with at least one VIFE. For 0x7C the output is 0xFC, a
        /// length byte and the ASCII text reversed, so "kWh" becomes FC 03 'h' 'W' 'k', and vifes
        /// are not written. With extensions, vif 0x13 and vifes {0x3C, 0x01} give 93 BC 01.
        /// </summary>
        private byte[] encode()
        {
            List<byte> buffer = new List<byte>();

            byte b = vif;
            if((b == 0xFB)
            || (b == 0xFD)
            || (b == 0xEF))
            {
                if( vifes.Length==0 )
                {
                    throw new System.ApplicationException(string.Format("Error VIFE not given for main or alternate extension table"));
                }
            }
            
            if (b == 0x7C)
            {
                byte[] ascii = System.Text.Encoding.ASCII.GetBytes(vifPlainText);

                buffer.Add( Convert.ToByte(b | 0x80) ); // set bit7
                // Convert.ToByte throws OverflowException for text longer than 255 bytes, because
                // the length must fit in one byte.
                buffer.Add( Convert.ToByte(ascii.Length) );

                int n = ascii.Length - 1;
                for (int i = n; i > -1; i--)
                {
                    buffer.Add(ascii[i]);
                }

            }
            else if( vifes.Length==0 )
            {
                buffer.Add(b);
            }
            else
            {
                // For 0xFB, 0xFD and 0xEF bit7 is already set, so those bytes are unchanged.
                buffer.Add( Convert.ToByte(b | 0x80) ); // set bit7
                
                byte[] va = new byte[vifes.Length];
                for( int i = 0; i < va.Length; i++)
                {
                    va[i] = Convert.ToByte(vifes[i] | 0x80); // set bit7 
                }
                // Clearing bit7 on the last VIFE marks the end of the chain for decode.
                va[va.Length - 1] = Convert.ToByte(va[va.Length - 1] & 0x7F); // clear bit7
                
                buffer.AddRange(va);
            }
            return buffer.ToArray();
        }

        private void decode(byte ciField, System.IO.MemoryStream stream)
        {
            byte vf;
            List<byte> efList = new List<byte>();
            
            // At end of stream ReadByte returns -1, which the cast turns into 0xFF; that takes the
            // extension branch, where readVIFE then throws.
            vf = (byte)stream.ReadByte();
            // A plain-text VIF arrives as 0x7C or, as encode writes it, 0xFC.
            if ((vf & 0x7F) == 0x7C)
            {
                this.vif = 0x7C;
                // The length byte must be there; a short Read leaves the rest of the buffer as
                // zeros.
                int n = readVIFE(stream);
                byte[] ascii = new byte[n];
                stream.Read(ascii, 0, n);
                int i = 0;
                // The text arrives reversed, as encode writes it, so it is flipped back: 'h' 'W'
                // 'k' becomes "kWh". No VIFE is read after the text, and vifes stays empty.
                byte[] reverse = new byte[n];
                for (int j = ascii.Length - 1; j > -1; j--)
                {
                    reverse[i++] = ascii[j];
                }
                this.vifPlainText = System.Text.Encoding.ASCII.GetString( reverse );
            }
            else
            {
                // These three VIFs are kept whole, bit7 included, and at least one VIFE is always
                // read after them. For example, FD 8E 05 gives vif 0xFD and vifes {0x0E, 0x05}.
                if (vf == 0xFB
                    || vf == 0xFD
                    || vf == 0xEF)
                {
                    this.vif = vf;
                    do
                    {
                        vf = readVIFE(stream);
                        efList.Add( (byte)(vf & 0x7F) );  // strip bit7
                    } while ((vf & 0x80) == 0x80);
                }
                else
                {
                    // For other VIFs, bit7 signals extensions: 93 BC 01 gives vif 0x13 and vifes
                    // {0x3C, 0x01}, while 13 alone gives vif 0x13 with none.
                    if ((vf & 0x80) == 0x80)
                    {
                        this.vif = Convert.ToByte(vf & 0x7F); // clear bit7
                        
                        do
                        {
                            vf = readVIFE(stream);
                            efList.Add(Convert.ToByte(vf & 0x7F)); // clear bit7
                        } while ((vf & 0x80) == 0x80);
                    }
                    else
                    {
                        this.vif = vf;
                    }
                }
                this.vifes = efList.ToArray();
            }
        }

        /// <summary>
        /// Turns the -1 that ReadByte returns at end of stream into an ApplicationException, so a
        /// cut-off chain or missing length byte fails instead of yielding 0xFF.
        /// </summary>
        private static byte readVIFE(System.IO.MemoryStream stream)
        {
            int r = stream.ReadByte();
            if (r < 0)
            {
                throw new System.ApplicationException("Unexpected end of telegram while reading VIFE");
            }
            return (byte)r;
        }

      #endregion .......................................................................
    }
}
