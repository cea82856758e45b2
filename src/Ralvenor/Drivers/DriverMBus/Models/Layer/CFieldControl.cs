using System;


namespace Ralvenor.Drivers.DriverMBus.Models.Layer
	{
	/// <summary>
	/// Builds C fields and keeps per-address FCB, ACD and DFC bits. There is one byte for each of
	/// the 256 addresses: bit 0x01 is the SND_UD FCB, 0x02 the REQ_UD1 and REQ_UD2 FCB, 0x10 ACD, 0x20 DFC.
	/// </summary>
	public class CFieldControl
		{
		[Flags]
		public enum C_FieldDirections : byte
			{
			Calling = 0x40,
			Reply = 0x00,
			} // end of enum C_FieldDirections

		public enum C_FieldFunction : byte
			{
			SND_NKE = 0x00,
			SND_UD = 0x03,
			REQ_UD2 = 0x0B,
			REQ_UD1 = 0x0A,
			RSP_UD = 0x08,

			/// <summary>
			/// MASK doubles as the "no function yet" value for last_function.
			/// </summary>
			MASK = 0x0F
			} // end of enum C_FieldFunction

		[Flags]
		public enum C_FieldFCV : byte
			{
			NOTSET = 0x00,
			SET = 0x10
			} // end of enum C_FieldFCV

		[Flags]
		public enum C_FieldFCB : byte
			{
			NOTSET = 0x00,
			SET = 0x20
			} // end of enum C_FieldFCB
		[Flags]
		public enum C_FieldACD : byte
			{
			NOTSET = 0x00,
			SET = 0x20
			} // end of enum C_FieldACD
		[Flags]
		public enum C_FieldDFC : byte
			{
			NOTSET = 0x00,
			SET = 0x10
			} // end of enum C_FieldDFC

		private const int fcb_array_length = 256;
		private const byte BIT_SND = 0x01;
		private const byte BIT_REQ = 0x02;
		private const byte BIT_ACD = 0x10;
		private const byte BIT_DFC = 0x20;

		private byte[] bit_array;
		private C_FieldFunction last_function;
		private C_FieldFCV last_fcv_bit;



		public CFieldControl()
			{
			bit_array = new Byte[fcb_array_length];
			clearAll();
			last_function = C_FieldFunction.MASK;
			last_fcv_bit = C_FieldFCV.NOTSET;
			}

		/// <summary>
		/// Returns the C field for a frame and records the function, so a following ToggleFCB knows
		/// which bit to flip.
		/// </summary>
		public byte GetC(byte A, C_FieldDirections direction, C_FieldFunction function)
			{
			byte c = 0;

			last_function = function;

			// set direction flag
			c |= (byte)direction;

			// set function
			c |= (byte)function;

			if (direction == C_FieldDirections.Calling)
				{
				// FCV is cleared for every calling frame. It is set only for REQ_UD1, REQ_UD2 or SND_UD to
				// a non-broadcast address, since 0xFF gets no FCB tracking.
				last_fcv_bit = C_FieldFCV.NOTSET;

				if (function == C_FieldFunction.SND_NKE)
					{
					// SND_NKE clears the address's FCB bits (low nibble) but keeps ACD and DFC.
					resetBitsFCB(A);
					}
				else
					{
					if (((function == C_FieldFunction.REQ_UD1) || (function == C_FieldFunction.REQ_UD2) || (function == C_FieldFunction.SND_UD)) && (A != DriverMBus.ADDR_BROADCAST))
						{
						last_fcv_bit = C_FieldFCV.SET;
                        c |= (byte)last_fcv_bit;

                        // Example: REQ_UD2 (0x0B) calling (0x40) with FCV (0x10) and the REQ bit
                        // stored yields 0x7B; without the stored bit it yields 0x5B.
                        c |= (byte)getFCB(A, function);
                        }
					}
				}
			else
				{
				// response
				if (function == C_FieldFunction.RSP_UD)
					{
					c |= (byte)getACD(A);
					c |= (byte)getDFC(A);
					}
				}

			return c;
			}


		/// <summary>
		/// Call after a successful exchange; it uses the function from the last GetC.
		/// </summary>
		public void ToggleFCB(byte A)
			{
			if (A != DriverMBus.ADDR_BROADCAST)
				{
				if (last_function == C_FieldFunction.SND_NKE)
					{
					setBitsFCB(A);
					// After SND_NKE both FCBs of the address and of 0xFD are set to 1, so the next
					// REQ_UD1, REQ_UD2 or SND_UD sends FCB set.
					setBitsFCB(DriverMBus.ADDR_SECONDARY);
                    }

				// Toggles only when the last frame actually carried FCV, so frames without FCV
				// leave the bit as is.
				if (((last_function == C_FieldFunction.REQ_UD1) || (last_function == C_FieldFunction.REQ_UD2)) && (last_fcv_bit == C_FieldFCV.SET))
					{
					toggleBitFCB(A, BIT_REQ);
                    }

				if ((last_function == C_FieldFunction.SND_UD) && (last_fcv_bit == C_FieldFCV.SET))
					{
					toggleBitFCB(A, BIT_SND);
                    }
				}
			}


		private void toggleBitFCB(byte A, byte bit)
			{
			if ((bit_array[A] & bit) == bit)
				{
				bit_array[A] &= (byte)(~bit);
				}
			else
				{
				bit_array[A] |= bit;
				}
			}

		private void resetBitsFCB(byte A)
			{
			// Clears only the low nibble, i.e. the SND and REQ FCB bits.
			bit_array[A] &= 0xF0;
			}

		private void setBitsFCB(byte A)
			{
			bit_array[A] |= BIT_SND;
			bit_array[A] |= BIT_REQ;
			}

		private C_FieldFCB getFCB(byte A, C_FieldFunction function)
			{
			if ((function == C_FieldFunction.REQ_UD1) || (function == C_FieldFunction.REQ_UD2))
				{
				if ((bit_array[A] & BIT_REQ) == BIT_REQ)
					{
					return C_FieldFCB.SET;
					}
				else
					{
					return C_FieldFCB.NOTSET;
					}
				}
			else
				{
				if (function == C_FieldFunction.SND_UD)
					{
					if ((bit_array[A] & BIT_SND) == BIT_SND)
						{
						return C_FieldFCB.SET;
						}
					else
						{
						return C_FieldFCB.NOTSET;
						}
					}
				}

			return C_FieldFCB.NOTSET;
			}

		private C_FieldACD getACD(byte A)
			{
			if ((bit_array[A] & BIT_ACD) == BIT_ACD)
				{
				return C_FieldACD.SET;
				}
			else
				{
				return C_FieldACD.NOTSET;
				}
			}
		/// <summary>
		/// ACD and DFC are stored per address and echoed only in RSP_UD replies built by GetC.
		/// </summary>
		public void SetACD(byte A)
			{
			bit_array[A] |= BIT_ACD;
			}
		public void ResetACD(byte A)
			{
			byte Q = BIT_ACD;
			bit_array[A] &= (byte)(~Q);
			}

		public void SetDFC(byte A)
			{
			bit_array[A] |= BIT_DFC;
			}
		public void ResetDFC(byte A)
			{
			byte Q = BIT_DFC;
			bit_array[A] &= (byte)(~Q);
			}
		private C_FieldDFC getDFC(byte A)
			{
			if ((bit_array[A] & BIT_DFC) == BIT_DFC)
				{
				return C_FieldDFC.SET;
				}
			else
				{
				return C_FieldDFC.NOTSET;
				}
			}

		/// <summary>
		/// A new byte array is already zero; this makes the starting state explicit.
		/// </summary>
		private void clearAll()
			{
			for (int i = 0; i < bit_array.Length; i++)
				{
				bit_array[i] = 0x00;
				}
			}
		} // end of class CFieldControl
	} // end of namespace Ralvenor.Drivers.DriverMBus.Models.Layer
