//********************************************************************
// SecureGuard Client API
//    Declarations for the SecureGuard client API.
//
// CSecureVarBase, CSecureVar class declare.
//********************************************************************
using System;
using System.Runtime.InteropServices;

namespace SGuard
{
	/// <summary>
	/// WELL512 algorithm
	/// </summary>
	public class WellRng
	{
		private static UInt32 _index = 0;

		/// <summary>
		/// initial value of _state.
		/// create random number by shl and shr.
		/// </summary>
		private static UInt32[] _state = new UInt32[] 
		{ 
			0x18b74777, 0x88085ae6, 0xff0f6a70, 0x66063bca,
			0x8f659eff, 0xf862ae69, 0x616bffd3, 0x166ccf45,
			0xd70dd2ee, 0x4e048354, 0x3903b3c2, 0xa7672661,
			0x4969474d, 0x3e6e77db, 0xaed16a4a, 0xd9d65adc,
		};

		/// <summary>
		/// initialize : set random index.
		/// does not initialize _state
		/// </summary>
		public static void WELLINIT()
		{
			Random cRnd = new Random();

			_index = (uint)cRnd.Next(0, WELL512_TB_NUM);
		}

		/// <summary>
		/// WELL512
		/// </summary>
		/// <returns></returns>
		public static UInt32 WELLRNG512()
		{
			UInt32 ui32Temp1 = 0, ui32Temp2 = 0, ui32Temp3 = 0;
			ui32Temp1 = _state[_index];
			ui32Temp2 = _state[(_index + 13) & 0xf];
			ui32Temp3 = ui32Temp1 ^ ui32Temp2 ^ (ui32Temp1 << 16) ^ (ui32Temp2 << 15);
			ui32Temp2 = _state[(_index + 9) & 0xf];
			ui32Temp2 ^= (ui32Temp2 >> 11);
			ui32Temp1 = _state[_index] = ui32Temp3 ^ ui32Temp2;
			UInt32 ui32Temp4 = ui32Temp1 ^ ((ui32Temp1 << 5) & 0xda442d20);
			_index = (_index + 15) & 15;
			ui32Temp1 = _state[_index];
			_state[_index] = ui32Temp1 ^ ui32Temp3 ^ ui32Temp4 ^ (ui32Temp1 << 2) ^ (ui32Temp3 << 18) ^ (ui32Temp2 << 28);

			return _state[_index];
		}

		private const int WELL512_TB_NUM = 16;
	}

	/// <summary>
	/// module for notify.
	/// the module implemented by user application calls this module when falsification happened.
	/// </summary>
	internal static class NotifyEvent
	{
		public static bool bEnable = false;

		/// <summary>
		/// falsification detection callback.
		/// </summary>
		public delegate void CallbackFalsificationNotify();

		/// <summary>
		/// notify delegator.
		/// </summary>
		public static event CallbackFalsificationNotify CallbackFalsificationNotifyHandler = null;

		/// <summary>
		/// If falsificationed happened, notify occurs.
		/// </summary>
		public static void NotifyFalsification()
		{
			if (CallbackFalsificationNotifyHandler != null)
			{
				CallbackFalsificationNotifyHandler();
			}
		}

		/// <summary>
		/// if you want to use NotifyEvent, use this.
		/// </summary>
		/// <param name="callback"></param>
		public static void SetCallback(CallbackFalsificationNotify callback)
		{
			bEnable = true;
			CallbackFalsificationNotifyHandler = callback;
		}
	}

	/************************************************************************
	 * Note:
	 * It is the base class for CSecureVar class.
	 * It manages storage memory of CSecureVar.
	 *************************************************************************/
	public class CSecureVarBase
	{
		private const int VALUE_STRG_COUNT = 20;

		/// <summary>
		/// xor key applied to each byte of the stored value.
		/// </summary>
		protected byte[] m_abyDataXorKey;

		/// <summary>
		/// integrity check value storage.
		/// </summary>
		protected byte[] m_acVerifyStorage;

		/// <summary>
		/// xor key for the integrity check value.
		/// </summary>
		protected byte m_byVerifXorKey;

		/// <summary>
		/// index of the storage holding the current value.
		/// </summary>
		protected int m_nActiveIndex;

		/// <summary>
		/// this index is used as a type of stored value.
		/// </summary>
		public int m_nDataType;

		/// <summary>
		/// storage index used before the last change.
		/// </summary>
		protected int m_nOldIndex;

		/// <summary>
		/// type size for store data type. up to 8. it is same with size of 64bits.
		/// </summary>
		protected int m_nTypeSize;

		/// <summary>
		/// value storage contains variable and garbage.
		/// </summary>
		protected DATA_STRG[] m_pstStrg;

		protected WellRng m_WellRng;

		public CSecureVarBase()
		{

		}

		protected bool AllocMem()
		{
			// memory allocation
			m_pstStrg = new DATA_STRG[VALUE_STRG_COUNT];
			for (int i = 0; i < VALUE_STRG_COUNT; ++i)
			{
				m_pstStrg[i].acStorage = new byte[8];
				m_pstStrg[i].acGarbage = new byte[8];
			}

			m_acVerifyStorage = new byte[8];

			return true;
		}

		protected int GetCurrentStrgIndex()
		{
			if (true == m_pstStrg[m_nActiveIndex].bActive)
				return m_nActiveIndex;

			for (int i = 0; i < VALUE_STRG_COUNT; i++)
			{
				if (m_pstStrg[i].bActive)
					return i;
			}

			return 0;
		}

		protected int GetRandom(int nMin, int nMax)
		{
			// Well 512 random
			return (int)((WellRng.WELLRNG512() % (nMax - nMin + 1)) + nMin);
		}

		protected void GetStrgIndexToSave(out int nIndex, out int nOldIndex)
		{
			nIndex = 0;
			nOldIndex = 0;
			int nCurrIndex = this.GetCurrentStrgIndex();
			int i = 0, nRandomIdx = 0;

			while (++i <= 10)
			{
				nRandomIdx = GetRandom(0, VALUE_STRG_COUNT - 1);
				if (nRandomIdx != nCurrIndex && nRandomIdx != m_nOldIndex)
					break;
			}

			m_nOldIndex = nCurrIndex;
			nOldIndex = nCurrIndex;
			nIndex = nRandomIdx;
		}

		protected int GetTickTime()
		{
			return System.Environment.TickCount;
		}

		protected void GetValue(byte[] pBuff, int nBuffSize)
		{
			if (nBuffSize == 0 || (nBuffSize > 8 && m_nTypeSize > nBuffSize)) return;

			int nIndex = this.GetCurrentStrgIndex();

			if (NotifyEvent.bEnable == true && this.VerifyValue(nIndex) == false)
			{
				NotifyEvent.NotifyFalsification();
			}

			for (int i = 0; i < m_nTypeSize; ++i)
				pBuff[i] = (byte)(m_pstStrg[nIndex].acStorage[i] ^ m_abyDataXorKey[i]);

		}

		protected void Initialize(Type t)
		{
			WellRng.WELLINIT();
			if (t.Equals(typeof(bool)))
				m_nTypeSize = 1;
			else if (t.Equals(typeof(char)))
				m_nTypeSize = 2;
			else
				m_nTypeSize = Marshal.SizeOf(t);

			m_nActiveIndex = 0;
			m_nOldIndex = 0;
			m_abyDataXorKey = new byte[8];
			for (int i = 0; i < 8; i++)
				m_abyDataXorKey[i] = (byte)GetRandom(0, 0xff);

			m_byVerifXorKey = (byte)GetRandom(0, 0xff);

			AllocMem();

			SetMemInit(m_nTypeSize);
		}

		protected void SetIntegrityCheckValue(int nActiveIndex)
		{
			for (int i = 0; i < m_nTypeSize; ++i)
				m_acVerifyStorage[i] = (byte)(m_pstStrg[nActiveIndex].acStorage[i] ^ m_byVerifXorKey);
		}

		protected void SetMemInit(int nTypeSize)
		{
			if (m_pstStrg != null && nTypeSize <= 8)
			{
				for (int i = 0; i < VALUE_STRG_COUNT; i++)
				{
					for (int j = 0; j < nTypeSize; j++)
					{
						byte nVal = (byte)GetRandom(0, 0xff);
						m_pstStrg[i].acStorage[j] = nVal;
						m_pstStrg[i].acGarbage[j] = nVal;
					}

				}

				m_pstStrg[0].bActive = true;
				byte[] pZeroBuff = new byte[8];
				SetValue(pZeroBuff, 8);
			}
		}

		protected bool SetValue(byte[] pBuff, int nBuffSize)
		{
			if (nBuffSize == 0 || (nBuffSize > 8 && m_nTypeSize > nBuffSize)) return false;

			int nActiveIndex, nInactiveIndex;

			GetStrgIndexToSave(out nActiveIndex, out nInactiveIndex);

			// Step. 1. store
			for (int i = 0; i < m_nTypeSize; ++i)
				m_pstStrg[nActiveIndex].acStorage[i] = (byte)(pBuff[i] ^ m_abyDataXorKey[i]);

			m_nActiveIndex = nActiveIndex;
			m_pstStrg[nActiveIndex].bActive = true;

			if (nActiveIndex != nInactiveIndex)
			{
				Buffer.BlockCopy(m_pstStrg[nInactiveIndex].acGarbage, 0, m_pstStrg[nInactiveIndex].acStorage, 0, m_nTypeSize);

				m_pstStrg[nInactiveIndex].bActive = false;
			}

			SetIntegrityCheckValue(nActiveIndex);

			return true;
		}

		protected bool VerifyValue(int nActiveIndex)
		{
			for (int i = 0; i < m_nTypeSize; i++)
			{
				byte n;
				n = (byte)(m_pstStrg[nActiveIndex].acStorage[i] ^ m_byVerifXorKey);
				if (n != m_acVerifyStorage[i])
					return false;
			}

			return true;
		}
	};

	/********************************************************************************
	  * Note: This is SGuard container class.
	  * This supports generalized type that T & secured using SGuard.
	  ********************************************************************************/
	public class CSecureVar<T> : CSecureVarBase where T : IConvertible
	{
		
		public CSecureVar()
		{
			Initialize(typeof(T));
		}

		public CSecureVar(T value)
		{
			Initialize(typeof(T));
			this.Set(value);
		}

		public T ConvertBool(byte[] acBuff)
		{
			bool bRet = BitConverter.ToBoolean(acBuff, 0);
			return (T)Convert.ChangeType(bRet, typeof(T));
		}

		public T ConvertDouble(byte[] acBuff)
		{
			double dRet = BitConverter.ToDouble(acBuff, 0);
			return (T)Convert.ChangeType(dRet, typeof(T));
		}

		public T ConvertFloat(byte[] acBuff)
		{
			float fRet = BitConverter.ToSingle(acBuff, 0);
			return (T)Convert.ChangeType(fRet, typeof(T));
		}

		public T ConvertInt16(byte[] acBuff)
		{
			Int16 nRet = BitConverter.ToInt16(acBuff, 0);
			if (typeof(T).Equals(typeof(UInt16)) || typeof(T).Equals(typeof(Char)))
				return (T)Convert.ChangeType((UInt16)nRet, typeof(T));
			if (typeof(T).Equals(typeof(SByte)))
				return (T)Convert.ChangeType((SByte)nRet, typeof(T));
			return (T)Convert.ChangeType(nRet, typeof(T));
		}

		public T ConvertInt32(byte[] acBuff)
		{
			Int32 nRet = BitConverter.ToInt32(acBuff, 0);
			if (typeof(T).Equals(typeof(UInt32)))
				return (T)Convert.ChangeType((UInt32)nRet, typeof(T));
			return (T)Convert.ChangeType(nRet, typeof(T));
		}

		public T ConvertInt64(byte[] acBuff)
		{
			Int64 nRet = BitConverter.ToInt64(acBuff, 0);
			return (T)Convert.ChangeType(nRet, typeof(T));
		}

		/// <summary>
		/// get protected value.
		/// </summary>
		/// <returns></returns>
		public T Get()
		{
			byte[] acBuff = new byte[8];

			this.GetValue(acBuff, acBuff.Length);

			switch (m_nTypeSize)
			{
				case 1:
					if (typeof(T).Equals(typeof(bool)))
						return ConvertBool(acBuff);
					else
						return ConvertInt16(acBuff);
				case 2:
					return ConvertInt16(acBuff);
				case 4:
					if (typeof(T).Equals(typeof(float)))
						return ConvertFloat(acBuff);
					else
						return ConvertInt32(acBuff);
				case 8:
					if (typeof(T).Equals(typeof(double)))
						return ConvertDouble(acBuff);
					else
						return ConvertInt64(acBuff);
				default:
					return ConvertInt64(acBuff);
			}
		}

		/// <summary>
		/// set protected value.
		/// </summary>
		/// <returns>
		/// false if the value could not be stored, otherwise true.
		/// </returns>
		public bool Set(T value)
		{
			if (m_nTypeSize > 8)
			{
				return false;
			}

			byte[] acBuff;
			if (typeof(T).Equals(typeof(float)))
			{
				acBuff = BitConverter.GetBytes(Convert.ToSingle(value));
			}
			else if (typeof(T).Equals(typeof(double)))
			{
				acBuff = BitConverter.GetBytes(Convert.ToDouble(value));
			}
			else
			{
				acBuff = BitConverter.GetBytes(Convert.ToInt64(value));
			}

			return this.SetValue(acBuff, acBuff.Length);
		}
	};
} // end of namespace SGuard
