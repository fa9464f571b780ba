//********************************************************************
// One storage slot of a CSecureVar: the encoded value bytes, garbage
// bytes written beside them, and whether this slot is the live one.
//********************************************************************
namespace SGuard
{
	public struct DATA_STRG
	{
		public byte[] acStorage;
		public byte[] acGarbage;
		public bool bActive;
	}
}
