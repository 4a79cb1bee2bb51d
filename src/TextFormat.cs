/*
 * Serializable text format options stored as a byte, starting at none.
 */
namespace OBTAVEL{
	[System.Serializable]
	public enum TextFormat : byte{ none, json, xml, Obsolete }
}
